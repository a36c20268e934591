/*
 * Leaves image inspection and resizing to subclasses and supplies file helpers that act only when
 * the source path exists. Each helper checks Exists first and returns silently when the file is
 * missing, so callers need no existence checks of their own. The file system is resolved on the
 * first helper call.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    ///     Base class for image processing with file helpers.
    /// </summary>
    public abstract class ImageFileService : IImageProcessor
    {
        private readonly Lazy<IFileSystem> fileSystem;

        public ImageFileService(Lazy<IFileSystem> fileSystem)
        {
            this.fileSystem = fileSystem;
        }

        public abstract void GetImageAttributes(string path, out int width, out int height, out int orientation);

        public abstract Task<string> ResizeImageAsync(string path, int maxSize);

        public abstract Task<string> ResizeImageAsync(string path, int maxWidth, int maxHeight);

        public abstract bool IsValidImage(string path);

        protected void CopyFileIfExists(string sourcePath, string destinationPath)
        {
            // A missing source is not an error: the copy is skipped and the destination is left as
            // it was.
            if (!this.fileSystem.Value.Exists(sourcePath))
            {
                return;
            }

            this.fileSystem.Value.Copy(sourcePath, destinationPath);
        }

        protected void MoveFileIfExists(string sourcePath, string destinationPath)
        {
            // As with copying, a missing source leaves both paths untouched.
            if (!this.fileSystem.Value.Exists(sourcePath))
            {
                return;
            }

            this.fileSystem.Value.Move(sourcePath, destinationPath);
        }

        protected void DeleteFileIfExists(string path)
        {
            if (!this.fileSystem.Value.Exists(path))
            {
                return;
            }

            this.fileSystem.Value.Delete(path);
        }
    }
}
