/*
 * Starts a file download through Refit and hands back the response body as a Stream. The single
 * operation boxes its request and token, resolves the request function by name and parameter
 * types, and runs it against Client.
 */
#pragma warning disable

namespace Refit.Implementation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Refit;
    #nullable disable

    internal static partial class GeneratedAppClaims
    {
        /// <summary>
        /// Implements only IDocumentDownloadApi, whereas every other client in this set also
        /// implements IBffApiClientInterface or IExternalApiInterface.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIDocumentDownloadApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IDocumentDownloadApi
        {
            /// <summary>
            /// Set once in the constructor; a null builder surfaces as a NullReferenceException on
            /// the first download.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIDocumentDownloadApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::System.IO.Stream> InitiateFileDownloadAsync(global::App.Claims.DocumentDownloadRequest request, CancellationToken token)
            {
                var arguments = new object[] { request, token };
                // The caller receives the content stream and is responsible for disposing it.
                return (Task<global::System.IO.Stream>)requestBuilder.BuildRestResultFuncForMethod("InitiateFileDownloadAsync", new Type[] { typeof(global::App.Claims.DocumentDownloadRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::System.IO.Stream> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IDocumentDownloadApi.InitiateFileDownloadAsync(global::App.Claims.DocumentDownloadRequest request, CancellationToken token)
            {
                // Interface copy; it returns the same stream type and must stay in step with the
                // public body.
                var arguments = new object[] { request, token };
                return (Task<global::System.IO.Stream>)requestBuilder.BuildRestResultFuncForMethod("InitiateFileDownloadAsync", new Type[] { typeof(global::App.Claims.DocumentDownloadRequest), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
