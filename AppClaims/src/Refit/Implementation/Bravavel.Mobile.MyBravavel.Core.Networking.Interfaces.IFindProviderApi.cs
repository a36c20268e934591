/*
 * Looks up provider type codes and runs provider searches through Refit. Each call boxes its
 * arguments, resolves the request function on requestBuilder by method name and parameter types,
 * runs it on Client and casts the result. The two search calls take the same request type and
 * return the same FacilityResponse, so only their name keys separate them.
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
        /// Private nested class, reachable only through IFindProviderApi or IBffApiClientInterface
        /// from outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIFindProviderApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IFindProviderApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor and shared by all three operations.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIFindProviderApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.ProviderCategory2[]> GetTypeCodesAsync(CancellationToken token)
            {
                // Takes only the token and returns ProviderCategory2[].
                var arguments = new object[] { token };
                return (Task<global::App.Claims.ProviderCategory2[]>)requestBuilder.BuildRestResultFuncForMethod("GetTypeCodesAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ProviderCategory2[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IFindProviderApi.GetTypeCodesAsync(CancellationToken token)
            {
                // Interface copy of the type code lookup.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.ProviderCategory2[]>)requestBuilder.BuildRestResultFuncForMethod("GetTypeCodesAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.FacilityResponse> GetSearchResultsAsync(global::App.Claims.ProviderSearchRequest request, CancellationToken token)
            {
                // Both search methods take a ProviderSearchRequest and return FacilityResponse.
                // Only the method name string sends this call to GetSearchResultsAsync rather than
                // GetSearchResultsAtLocationAsync.
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.FacilityResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSearchResultsAsync", new Type[] { typeof(global::App.Claims.ProviderSearchRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.FacilityResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IFindProviderApi.GetSearchResultsAsync(global::App.Claims.ProviderSearchRequest request, CancellationToken token)
            {
                // Interface copy of the plain search.
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.FacilityResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSearchResultsAsync", new Type[] { typeof(global::App.Claims.ProviderSearchRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.FacilityResponse> GetSearchResultsAtLocationAsync(global::App.Claims.ProviderSearchRequest request, CancellationToken token)
            {
                // Location variant with arguments and a type list identical to the plain search.
                // Copying the wrong name string between them would send the other request without
                // any error.
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.FacilityResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSearchResultsAtLocationAsync", new Type[] { typeof(global::App.Claims.ProviderSearchRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.FacilityResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IFindProviderApi.GetSearchResultsAtLocationAsync(global::App.Claims.ProviderSearchRequest request, CancellationToken token)
            {
                // Interface copy of the location search.
                var arguments = new object[] { request, token };
                return (Task<global::App.Claims.FacilityResponse>)requestBuilder.BuildRestResultFuncForMethod("GetSearchResultsAtLocationAsync", new Type[] { typeof(global::App.Claims.ProviderSearchRequest), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
