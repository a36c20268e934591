using System;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;

namespace App.Claims
{
    /// <summary>
    /// AttachmentPicker.
    /// </summary>
    /// <typeparam name="TIcon">Icon.</typeparam>
#pragma warning disable SA1402 // File may only contain a single type
    public abstract class AttachmentPicker<TIcon> : FileNameResolver, IIconFileSource<TIcon>, IFileSource
#pragma warning restore SA1402 // File may only contain a single type
    {
        /// <summary>
        /// Optional; when null, Icon returns the type's default value.
        /// </summary>
        private readonly Func<TIcon> iconSelector;
        private readonly AttachmentSourceType attachmentSourceType;

        private string prompt;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentPicker{TIcon}" /> class.
        /// </summary>
        /// <param name="fileServiceLazy">File service - lazy initialized.</param>
        /// <param name="iconSelector">Icon - selector function.</param>
        /// <param name="attachmentSourceType">The type of source selection for attachment.</param>
        protected AttachmentPicker(
            Lazy<IFileSystem> fileServiceLazy,
            Func<TIcon> iconSelector,
            AttachmentSourceType attachmentSourceType)
            : base(fileServiceLazy)
        {
            this.iconSelector = iconSelector;
            // The default prompt comes from app resources and can be replaced through the Prompt
            // property.
            this.prompt = AppResources.OshcClaimScreenSelectFileButtonText;
            // These are the allowed file types offered by the picker. "all" is listed alongside
            // the specific extensions.
            this.GeneratedNames = new string[] { "all", "png", "jpg", "bmp", "pdf" };
            // The source type is fixed for the picker's lifetime and exposed to subclasses through
            // SourceType.
            this.attachmentSourceType = attachmentSourceType;
        }

        /// <summary>
        /// Gets attachmentSourceType.
        /// </summary>
        protected AttachmentSourceType SourceType => this.attachmentSourceType;

        /// <summary>
        /// Gets or sets user prompt.
        /// </summary>
        public string Prompt { get => this.prompt; set => this.prompt = value; }

        /// <summary>
        /// Gets icon.
        /// </summary>
        public TIcon Icon => this.iconSelector != null ? this.iconSelector() : default(TIcon);
    }
}
