/*
 * Declares a file picker that can be limited to allowed types, and a disposable internal cache
 * keyed by a generic content value.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IFilePicker
    {
        Task<FileMetadata> PickFileAsync();

        Task<FileMetadata> PickFileAsync(string[] allowedTypes);
    }

    internal interface IFileCache<TContent>
        : IDisposable
    {
        Task<Stream> RequestFileAsync(TContent content);

        /// <summary>
        /// Callback form of RequestFileAsync, in which both callbacks receive the content back so
        /// one handler can serve many requests.
        /// </summary>
        void RequestFile(
            TContent content,
            Action<TContent, Stream> onSuccess,
            Action<TContent, Exception> onError);

        Task RemoveFileAsync(TContent content, bool deleteFile = false);

        Task ClearAsync(bool deleteFiles = false);

        Task FlushAsync();
    }
}
