using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using Microsoft.Maui.Storage;

namespace App.Claims
{
    /// <summary>
    /// CameraAttachmentOption.
    /// </summary>
    /// <typeparam name="TIcon">TIcon.</typeparam>
    public abstract class CameraAttachmentOption<TIcon> : AttachmentOptionBase, IIconFileSource<TIcon>, IFileSource
    {
        private readonly Func<TIcon> icon;

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraAttachmentOption{TIcon}"/> class.
        /// </summary>
        /// <param name="icon">Icon.</param>
        /// <param name="applicationStorage">ApplicationStorage.</param>
        /// <param name="fileStorage">FileStorage.</param>
        /// <param name="attachmentSourceType">AttachmentSourceType.</param>
        public CameraAttachmentOption(Func<TIcon> icon, Lazy<IAppPaths> applicationStorage, Lazy<IFileSystem> fileStorage, AttachmentSourceType attachmentSourceType)
            : base(applicationStorage, fileStorage, attachmentSourceType)
        {
            this.icon = icon;
            // The prompt defaults to the camera button text and can be replaced through the
            // setter.
            this.Prompt = Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OshcClaimScreenUseCameraButtonText;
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
    }
}
