using System;
using System.IO;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using Microsoft.Maui.Storage;

namespace App.Claims
{
    /// <summary>
    /// GalleryAttachmentOption.
    /// </summary>
    /// <typeparam name="TIcon">Icon.</typeparam>
    public abstract class GalleryAttachmentOption<TIcon> : AttachmentOptionBase, IIconFileSource<TIcon>, IFileSource
    {
        private readonly Lazy<IFileSystem> fileStorage;
        private readonly Lazy<IAppPaths> applicationStorage;
        private readonly Func<TIcon> icon;

        /// <summary>
        /// Initializes a new instance of the <see cref="GalleryAttachmentOption{TIcon}"/> class.
        /// </summary>
        /// <param name="icon">icon.</param>
        /// <param name="applicationStorage">ApplicationStorage.</param>
        /// <param name="fileStorage">FileStorage.</param>
        /// <param name="attachmentSourceType">AttachmentSourceType.</param>
        public GalleryAttachmentOption(Func<TIcon> icon, Lazy<IAppPaths> applicationStorage, Lazy<IFileSystem> fileStorage, AttachmentSourceType attachmentSourceType) :
            base(applicationStorage, fileStorage, attachmentSourceType)
        {
            // These fields duplicate the base class's private copies because the base does not
            // expose them to this class.
            this.applicationStorage = applicationStorage;
            this.fileStorage = fileStorage;
            this.icon = icon;
            // The prompt defaults to the gallery button text and can be replaced through the
            // setter.
            this.Prompt = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OshcClaimScreenUserGalleryButtonText;
        }

        /// <summary>
        /// Gets or sets a value for prompt.
        /// </summary>
        public string Prompt { get; set; }

        /// <summary>
        /// Gets a value indicating whether the option is enabled.
        /// </summary>
        public bool IsEnabled => true;

        /// <summary>
        /// Gets a value for drawable.
        /// </summary>
        public TIcon Icon { get => this.icon != null ? this.icon.Invoke() : default; }

        /// <summary>
        /// Gets the data of the attachment file.
        /// </summary>
        /// <returns>The attachment file data.</returns>
        public abstract Task<AttachmentFileInfo> GetFileDataAsync();

        /// <summary>
        /// Copies the chosen file into the temp folder.
        /// </summary>
        /// <param name="fileResult">fileResult.</param>
        /// <returns>The file in the temp folder, or the given file if one of that name is already there.</returns>
        protected async Task<FileResult> CacheFileAsync(FileResult fileResult)
        {
            // Only the file name is kept, so picks from different folders with the same name map
            // to one temp path.
            string filename = Path.GetFileName(fileResult.FullPath);
            string tempPath = this.applicationStorage.Value.MakeAbsolute(this.applicationStorage.Value.TempFolder);
            string path = Path.Combine(tempPath, filename);
            // When a file of that name is already in the temp folder, the original result is
            // returned and nothing is copied or deleted.
            if (this.fileStorage.Value.Exists(path))
            {
                return fileResult;
            }

            // The copy removes the source afterwards, so after this call the picked file exists
            // only at the temp path.
            await this.CopyFileAsync(fileResult.FullPath, path);
            // The returned result points at the temp copy, not at the file that was picked.
            return new FileResult(path);
        }

        /// <summary>
        /// Moves the file from one folder to another.
        /// </summary>
        /// <param name="source">Source path.</param>
        /// <param name="destination">Destination path.</param>
        /// <returns>Task.</returns>
        private async Task CopyFileAsync(string source, string destination)
        {
            // A missing source is skipped silently, so the caller still gets a result for a path
            // that may not exist.
            if (this.fileStorage.Value.Exists(source))
            {
                // The read stream is disposed before the delete below, so the source is not held
                // open while it is removed.
                using (var stream = this.fileStorage.Value.GetFileContentStream(source))
                {
                    await this.fileStorage.Value.WriteFileAsync(stream, destination);
                }

                // Delete the source file
                if (this.fileStorage.Value.Exists(source))
                {
                    // The source is deleted only after the write has completed; if the write
                    // throws, the source is kept.
                    this.fileStorage.Value.Delete(source);
                }
            }
        }
    }
}
