using System;
using System.IO;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// FileNameResolver.
    /// </summary>
    public abstract class FileNameResolver
    {
        private readonly Lazy<IFileSystem> fileStorageProvider;
        private string[] generatedNames;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileNameResolver"/> class.
        /// </summary>
        /// <param name="fileStorage">FileStorage.</param>.
        protected FileNameResolver(Lazy<IFileSystem> fileStorage)
        {
            this.fileStorageProvider = fileStorage;
        }

        /// <summary>
        /// Gets or sets the generated names.
        /// </summary>
        protected string[] GeneratedNames { get => this.generatedNames; set => this.generatedNames = value; }

        /// <summary>
        /// Gets the data of the attachment file.
        /// </summary>
        /// <returns>The attachment file data.</returns>
        public abstract Task<AttachmentFileInfo> GetFileDataAsync();

        /// <summary>
        /// Generates a unique path for an attachment in a chosen Directory.
        /// </summary>
        /// <param name="directory">Directory to which path is to be generated.</param>
        /// <param name="fileResult">File to generate the path on.</param>
        /// <returns>New Path of the attachment.</returns>
        protected string ResolveUniqueFileName(string directory, FileMetadata fileResult)
        {
            // The extension is taken from the name only; when it has none, the file content is
            // inspected so the resolved name can still carry a type.
            string extension = Path.GetExtension(fileResult.Name);
            if (extension == string.Empty)
            {
                StoredFileData fileInspector = null;
                try
                {
                    // Any failure to open or inspect the file leaves the extension empty rather
                    // than failing name resolution.
                    FileTypeDetector inspector = new FileTypeDetector();
                    using var stream = this.fileStorageProvider.Value.GetFileContentStream(fileResult.Name);
                    fileInspector = inspector.GetFileType(stream);
                }
#pragma warning disable CA1031
                catch (Exception)
#pragma warning restore CA1031
                {
                    fileInspector = null;
                }

                if (fileInspector != null)
                {
                    // The detected type's FullPath is used as the extension text, so it is
                    // appended to the core name unchanged.
                    extension = fileInspector.FullPath;
                }
            }

            string coreName = Path.GetFileNameWithoutExtension(fileResult.Name);
            string filename = $"{coreName}{extension}";
            int counter = 1;

            // Appends an increasing counter until no file exists at the candidate path; for
            // "scan.jpg" with "scan.jpg" and "scan_1.jpg" present this returns "scan_2.jpg".
            while (this.fileStorageProvider.Value.Exists(Path.Combine(directory, filename)))
            {
                filename = $"{coreName}_{counter}{extension}";
                counter++;
            }

            // The check and the later write are separate steps, so the name is free only at the
            // moment of the check.
            return Path.Combine(directory, filename);
        }
    }
}
