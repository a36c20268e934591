/*
 * Sends pharmacy search and suggestion requests through Refit by passing a request object and a
 * token to the request builder. Both operations follow one path: pack the arguments, look up the
 * function by method name and parameter types, run it against Client, and cast its object result
 * to the declared task type.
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
        /// Outside GeneratedAppClaims this class is reachable only through its interfaces, so the
        /// explicit implementations are the ones callers actually hit.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIAzurePharmacySearchApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzurePharmacySearchApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IExternalApiInterface
        {
            /// <summary>
            /// Set once by the constructor; a null value only shows up as a NullReferenceException
            /// on the first call.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIAzurePharmacySearchApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.SearchResultResponse> GetSearchResultsAsync(global::App.Claims.SearchRequest request, CancellationToken token)
            {
                // The request object goes into the array as given. Nothing here checks it for null
                // before the request function receives it.
                var arguments = new object[] { request, token };
                // IFindProviderApi also has a method called GetSearchResultsAsync, but here the
                // type list names SearchRequest and the cast names SearchResultResponse, so the
                // two stay distinct.
                return (Task<global::App.Claims.SearchResultResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSearchResultsAsync", new Type[] { typeof(global::App.Claims.SearchRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.SearchResultResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzurePharmacySearchApi.GetSearchResultsAsync(global::App.Claims.SearchRequest request, CancellationToken token)
            {
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.SearchResultResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSearchResultsAsync", new Type[] { typeof(global::App.Claims.SearchRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.SuggestionResponse> GetSuggestionsResultsAsync(global::App.Claims.SuggestRequest request, CancellationToken token)
            {
                // The suggestion lookup takes a SuggestRequest and yields a SuggestionResponse.
                // The name key GetSuggestionsResultsAsync must be spelled exactly as the interface
                // declares it, or the lookup finds nothing.
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.SuggestionResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSuggestionsResultsAsync", new Type[] { typeof(global::App.Claims.SuggestRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.SuggestionResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IAzurePharmacySearchApi.GetSuggestionsResultsAsync(global::App.Claims.SuggestRequest request, CancellationToken token)
            {
                // Interface copy of the suggestion call; its body must stay identical to the
                // public one.
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.SuggestionResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSuggestionsResultsAsync", new Type[] { typeof(global::App.Claims.SuggestRequest), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
