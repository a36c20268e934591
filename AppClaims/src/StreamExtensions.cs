/*
 * Detects a stream's file type and returns a string from it, and saves streams into the documents
 * folder. SaveToDocumentsAsync checks the target with GetPathInsideFolder, creates the folder,
 * copies the stream from its start and returns the path, size and given name.
 */
#pragma warning disable SA1629 // Tracked tech Debt

namespace App.Claims
{
    using System;
    using System.IO;
    using System.Threading.Tasks;

    /// <summary>
    /// The stream extensions.
    /// </summary>
    static partial class StreamExtensions
    {
        /// <summary>
        /// Open stream and return as a string.
        /// </summary>
        /// <param name="stream">The stream to open.</param>
        /// <returns>The mime type.</returns>
        public static string ReadAsString(this Stream stream)
        {
            string mimeType = string.Empty;
            StoredFileData fileInfo = null;

            // Any exception during detection is swallowed, so an undetectable stream gives an
            // empty string instead of an error.
            try
            {
                FileTypeDetector fileTypeDetector = new FileTypeDetector();
                fileInfo = fileTypeDetector.GetFileType(stream);
            }
            catch
            {
                fileInfo = null;
            }

            if (fileInfo != null)
            {
                // The returned string is the detected info's FullPath.
                mimeType = fileInfo.FullPath;
            }

            return mimeType;
        }

        /// <summary>
        /// Save stream to a file.
        /// </summary>
        /// <param name="stream">The file to save in binary format.</param>
        /// <param name="name">Name stored with the saved file.</param>
        /// <param name="fileName">File name for downloaded file.</param>
        /// <returns>Attachment file object.</returns>
        public static async Task<AttachmentFileInfo> SaveToDocumentsAsync(this Stream stream, string name, string fileName)
        {
            string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "");
            string localPath;

            // The name is checked before the folder or file is created, so a rejected name creates
            // nothing.
            localPath = GetPathInsideFolder(path, fileName);
            System.IO.Directory.CreateDirectory(path);

            var file = System.IO.File.Create(localPath);

            using (file)
            {
                if (stream.CanSeek)
                {
                    // Seekable streams are rewound so the whole content is copied. Other streams
                    // copy from their current position.
                    stream.Seek(0, SeekOrigin.Begin);
                }

                await stream.CopyToAsync(file);
            }

            // This runs after the using block closes the file, so Length counts every written
            // byte.
            var fi = new FileInfo(localPath);

            return new AttachmentFileInfo
            {
                Path = localPath,
                Size = fi.Length,
                Name = name,
            };
        }

        private static string GetPathInsideFolder(string folder, string fileName)
        {
            string baseFolder = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, fileName));
            // The appended separator keeps a sibling such as /docsx from matching /docs.
            string basePrefix = System.IO.Path.EndsInDirectorySeparator(baseFolder)
                ? baseFolder
                : baseFolder + System.IO.Path.DirectorySeparatorChar;

            // For example, folder /docs and name ../x resolve to /x, which lacks /docs/ and
            // throws. A rooted name replaces the folder in Path.Combine and is rejected too.
            if (!fullPath.StartsWith(basePrefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("The file name must refer to a location inside the documents folder.", nameof(fileName));
            }

            return fullPath;
        }
    }
}
