/*
 * Fetches statement documents, document types and document download tokens through Refit. Each
 * call boxes its arguments, resolves the matching request function on requestBuilder by name and
 * parameter types, and runs it against Client. The two GetDocumentsAsync overloads share a name
 * and are told apart only by whether typeof(int) for documentTypeId appears in the type list.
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
        /// Private nested class, reachable only through IDocumentApi or IBffApiClientInterface from
        /// outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIDocumentApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IDocumentApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor and used by every call to find its request function.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIDocumentApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.StatementDocument[]> GetDocumentsAsync(long memberNumber, long personId, CancellationToken token)
            {
                // Unfiltered overload, sending the member number, person id and token only.
                var arguments = new object[] { memberNumber, personId, token };
                return (Task<global::App.Claims.StatementDocument[]>)requestBuilder.BuildRestResultFuncForMethod("GetDocumentsAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.StatementDocument[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IDocumentApi.GetDocumentsAsync(long memberNumber, long personId, CancellationToken token)
            {
                // Interface copy of the unfiltered overload; it must keep the three-entry type
                // list.
                var arguments = new object[] { memberNumber, personId, token };
                return (Task<global::App.Claims.StatementDocument[]>)requestBuilder.BuildRestResultFuncForMethod("GetDocumentsAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.StatementDocument[]> GetDocumentsAsync(long memberNumber, long personId, int documentTypeId, CancellationToken token)
            {
                // Filtered overload: documentTypeId is an int placed third. The added typeof(int)
                // is what selects this interface method; without it the lookup would pick the
                // unfiltered overload and receive a mismatched argument array.
                var arguments = new object[] { memberNumber, personId, documentTypeId, token };
                return (Task<global::App.Claims.StatementDocument[]>)requestBuilder.BuildRestResultFuncForMethod("GetDocumentsAsync", new Type[] { typeof(long), typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.StatementDocument[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IDocumentApi.GetDocumentsAsync(long memberNumber, long personId, int documentTypeId, CancellationToken token)
            {
                // Interface copy of the filtered overload.
                var arguments = new object[] { memberNumber, personId, documentTypeId, token };
                return (Task<global::App.Claims.StatementDocument[]>)requestBuilder.BuildRestResultFuncForMethod("GetDocumentsAsync", new Type[] { typeof(long), typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ReferenceCode[]> GetDocumentTypesAsync(CancellationToken token)
            {
                // Takes only the token and yields ReferenceCode[].
                var arguments = new object[] { token };
                return (Task<global::App.Claims.ReferenceCode[]>)requestBuilder.BuildRestResultFuncForMethod("GetDocumentTypesAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ReferenceCode[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IDocumentApi.GetDocumentTypesAsync(CancellationToken token)
            {
                var arguments = new object[] { token };
                return (Task<global::App.Claims.ReferenceCode[]>)requestBuilder.BuildRestResultFuncForMethod("GetDocumentTypesAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GenerateDocumentDownloadTokenAsync(global::App.Claims.DocumentLookup request, CancellationToken token)
            {
                // With a string result, Refit hands back the response body as text rather than
                // deserialising it into an object.
                var arguments = new object[] { request, token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GenerateDocumentDownloadTokenAsync", new Type[] { typeof(global::App.Claims.DocumentLookup), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IDocumentApi.GenerateDocumentDownloadTokenAsync(global::App.Claims.DocumentLookup request, CancellationToken token)
            {
                // Interface copy of the download token request.
                var arguments = new object[] { request, token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GenerateDocumentDownloadTokenAsync", new Type[] { typeof(global::App.Claims.DocumentLookup), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
