using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;

namespace App.Claims
{
    /// <summary>
    /// The other version's scrambled names of the file's size, path, name and source (in the order
    /// they are declared).
    /// </summary>
    public sealed partial class AttachmentFileInfo
    {
        public long djejebuptnee => this.Size;

        public string djejebuptnef => this.Path;

        public string djejebuptneg => this.Name;

        public AttachmentSourceType djejebuptneh => this.SourceType;
    }
}
