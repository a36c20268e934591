/*
 * Reads the last image id and deletes an image's file by id when needed.
 */
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IImageFileCache
    {
        Task<int> GetLastImageIdAsync();

        void DeleteFileIfNecessary(int imageId);
    }
}
