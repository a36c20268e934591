/*
 * Downloads a stream for an identifier of type T, with cancellation support.
 */
namespace App.Claims
{
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    internal interface IRemoteSource<T>
    {
        Task<Stream> DownloadAsync(T identifier, CancellationToken cancellationToken);
    }
}
