/*
 * Turns a content value of the generic type into a Stream, asynchronously and with cancellation.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal interface IFileDownloader<TContent>
    {
        Task<Stream> DownloadAsync(TContent content, CancellationToken cancellationToken);
    }
}
