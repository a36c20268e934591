using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Image cache lookups. DeleteFileIfNecessary is synchronous and decides for itself whether the
    /// file is removed.
    /// </summary>
    public interface IImageCache
    {
        /// <summary>
        /// Gets the identifier of the last image.
        /// </summary>
        /// <returns>An awaitable task returning the image identifier.</returns>
        Task<int> GetLastImageIdAsync();

        /// <summary>
        /// Deletes the image file if necessary.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        void DeleteFileIfNecessary(int imageId);
    }
}
