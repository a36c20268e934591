/*
 * Detects the stored file type of a stream by forwarding to GetFileType.
 */
namespace App.Claims
{
    using System.IO;

    internal sealed partial class FileTypeDetector
    {
        public StoredFileData Detect(Stream stream) => this.GetFileType(stream);
    }
}
