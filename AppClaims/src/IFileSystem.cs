/*
 * File operations on string paths, with a stream-based write and read and a lookup for the files
 * folder.
 */
using System.IO;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IFileSystem
    {
        bool Exists(string path);

        void Create(string path);

        void Delete(string path);

        void Copy(string sourcePath, string destinationPath);

        void Move(string sourcePath, string destinationPath);

        /// <summary>
        /// Rename takes only a new name, while Move takes a full destination path.
        /// </summary>
        void Rename(string path, string newName);

        Task WriteFileAsync(Stream stream, string path);

        long GetFileSize(string path);

        Stream GetFileContentStream(string path);

        string GetFilesFolderPath();
    }
}
