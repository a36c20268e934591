/*
 * Turns a picked FileResult into an AttachmentFileInfo: the name and absolute path come from the
 * app-path service, the size from the file system, and the source type is the one fixed at
 * construction. Subclasses call CreateFileInfo after obtaining a FileResult.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using Microsoft.Maui.Storage;

namespace App.Claims
{
    /// <summary>
    /// AttachmentOptionBase.
    /// </summary>
    public abstract class AttachmentOptionBase
    {
        /// <summary>
        /// Both dependencies are Lazy, so they are resolved on the first CreateFileInfo call that
        /// gets past the null check, not when the option is constructed.
        /// </summary>
        private readonly Lazy<IAppPaths> applicationStorage;
        private readonly Lazy<IFileSystem> fileStorage;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentOptionBase"/> class.
        /// </summary>
        /// <param name="applicationStorage">ApplicationStorage.</param>
        /// <param name="fileStorage">FileStorage.</param>
        /// <param name="attachmentSourceType">AttachmentSourceType.</param>
        protected AttachmentOptionBase(Lazy<IAppPaths> applicationStorage, Lazy<IFileSystem> fileStorage, AttachmentSourceType attachmentSourceType)
        {
            this.applicationStorage = applicationStorage;
            this.fileStorage = fileStorage;
            this.AttachmentSourceType = attachmentSourceType;
        }

        /// <summary>
        /// Set once in the constructor, so every info this instance builds carries the same source
        /// type.
        /// </summary>
        private AttachmentSourceType AttachmentSourceType { get; }

        /// <summary>
        /// Retrieves the attachment file info.
        /// </summary>
        /// <param name="fileResult">fileResult.</param>
        /// <returns>AttachmentFileInfo.</returns>
        protected AttachmentFileInfo CreateFileInfo(FileResult fileResult)
        {
            // A null result yields null instead of an exception, so callers must check for null.
            if (fileResult == null)
            {
                return null;
            }

            var filename = this.applicationStorage.Value.GetFileName(fileResult.FullPath);
            var path = this.applicationStorage.Value.MakeAbsolute(fileResult.FullPath);
            // The size is read from the absolute path computed just above, not from the raw
            // FullPath.
            var fileSize = this.fileStorage.Value.GetFileSize(path);
            return new AttachmentFileInfo()
            {
                Size = fileSize,
                Path = path,
                Name = filename,
                SourceType = this.AttachmentSourceType
            };
        }
    }
}
