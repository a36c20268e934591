/*
 * Reads image size and orientation through out parameters, checks whether an image is valid, and
 * resizes to width and height bounds or to a single size.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IImageProcessor
    {
        void GetImageAttributes(
            string path,
            out int width,
            out int height,
            out int orientation);

        Task<string> ResizeImageAsync(string path, int maxWidth, int maxHeight);

        Task<string> ResizeImageAsync(string path, int maxSize);

        bool IsValidImage(string path);
    }
}
