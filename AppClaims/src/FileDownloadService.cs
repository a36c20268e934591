namespace App.Claims
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// File download service.
    /// </summary>
    internal sealed class FileDownloadService : IDocumentDownloader
    {
        /// <summary>
        /// Compared by exact, case-sensitive key against the content header collection.
        /// </summary>
        private const string ContentType = "Content-Type";

        /// <summary>
        /// Only these hosts get a HEAD request for content type; the match is exact and
        /// case-sensitive, so subdomains are not included.
        /// </summary>
        private static readonly string[] useDocumentApiHosts = new[] { "api.al.ms", "widen.net" };

        /// <summary>
        /// One client is shared by every instance, so connections are reused rather than opened per
        /// download.
        /// </summary>
        private static IHttpClientWrapper sharedHttpClient;

        /// <summary>
        /// Created lazily on first use without locking; two threads racing here may each build a
        /// client, and only one is kept.
        /// </summary>
        private static IHttpClientWrapper HttpClient => sharedHttpClient ??= new SharedHttpClient();

        private readonly Lazy<IFileSystem> fileUtility;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadService"/> class.
        /// </summary>
        /// <param name="fileUtility"> Platform-specific file utility.</param>
        public FileDownloadService(Lazy<IFileSystem> fileUtility)
        {
            this.fileUtility = fileUtility;
        }

        /// <summary>
        /// HTTP client abstraction.
        /// </summary>
        public interface IHttpClientWrapper
        {
            /// <summary>
            /// Sends a request.
            /// </summary>
            /// <param name="request">Request.</param>
            /// <returns>Response.</returns>
            Task<HttpResponseMessage> SendAsync(HttpRequestMessage request);

            /// <summary>
            /// Gets a stream from the uri.
            /// </summary>
            /// <param name="uri">Uri.</param>
            /// <returns>Stream.</returns>
            Task<Stream> GetStreamAsync(Uri uri);
        }

        /// <inheritdoc />
        public Task<Stream> DownloadAsync(Uri uri)
        {
            return HttpClient.GetStreamAsync(uri);
        }

        /// <inheritdoc />
        public async Task DownloadAsync(Uri uri, string fileName)
        {
            // The downloaded stream is disposed only after the file write completes.
            using (var stream = await this.DownloadAsync(uri).ConfigureAwait(false))
            {
                await this.fileUtility.Value.WriteFileAsync(stream, fileName).ConfigureAwait(false);
            }
        }

        /// <inheritdoc />
        public async Task<string> GetContentTypeAsync(Uri uri)
        {
            // A null or non-listed host returns null at once, with no network call made.
            if (uri is null || !useDocumentApiHosts.Any(host => host.Equals(uri.Host)))
            {
                // Return null so that the content type is determined by the extension of the link.
                return null;
            }

            // Any exception, including a failed request, ends in a null result instead of an error
            // to the caller.
            try
            {
                var httpRequest = new HttpRequestMessage(HttpMethod.Head, uri);
                var response = await HttpClient.SendAsync(httpRequest);

                // When the header is absent, FirstOrDefault yields a default pair whose Value is
                // null, which the null check below handles.
                var contentType = response.Content.Headers.FirstOrDefault(kvp => kvp.Key == ContentType);
                if (contentType.Value is not null && contentType.Value.Any())
                {
                    return contentType.Value.FirstOrDefault();
                }
            }
            catch
            {
                /* Failure is OK and preferred, we just treate it as not having an explicitly defined content type per API */
            }

            return null;
        }

        private sealed class SharedHttpClient : System.Net.Http.HttpClient, IHttpClientWrapper
        {
            Task<HttpResponseMessage> IHttpClientWrapper.SendAsync(HttpRequestMessage request)
            {
                return this.SendAsync(request);
            }

            Task<Stream> IHttpClientWrapper.GetStreamAsync(Uri uri)
            {
                return this.GetStreamAsync(uri);
            }
        }
    }
}
