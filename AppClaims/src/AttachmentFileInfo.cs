using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;

namespace App.Claims
{
    /// <summary>
    /// AttachmentFileInfo.
    /// </summary>
    public sealed partial class AttachmentFileInfo
    {
        /// <summary>
        /// Gets or sets a value for Size.
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets a value for Path.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets a value for Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value for SourceType.
        /// </summary>
        public AttachmentSourceType SourceType { get; set; }
    }
}
