/*
 * Looks up ancillary provider types, a single provider by number, and providers by name and
 * postcode through Refit. Each call boxes its arguments, resolves the request function on
 * requestBuilder by method name and parameter types, runs it on Client and casts the result to the
 * declared task type.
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
        /// Private nested class, reachable only through IProviderApi or IBffApiClientInterface from
        /// outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIProviderApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProviderApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor and shared by all three lookups.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIProviderApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.CatalogItem[]> GetAncillaryProviderTypes(CancellationToken token)
            {
                // GetAncillaryProviderTypes has no Async suffix, and the name key must match that
                // spelling exactly.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.CatalogItem[]>)requestBuilder.BuildRestResultFuncForMethod("GetAncillaryProviderTypes", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CatalogItem[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProviderApi.GetAncillaryProviderTypes(CancellationToken token)
            {
                // Interface copy of the provider type lookup.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.CatalogItem[]>)requestBuilder.BuildRestResultFuncForMethod("GetAncillaryProviderTypes", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.HealthProvider> GetProviderByIdAsync(string providerNumber, CancellationToken token)
            {
                // providerNumber is a string, passed as given, and the result is a single
                // HealthProvider.
                var arguments = new object[] { providerNumber, token };
                return (Task<global::App.Claims.HealthProvider>)requestBuilder.BuildRestResultFuncForMethod("GetProviderByIdAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.HealthProvider> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProviderApi.GetProviderByIdAsync(string providerNumber, CancellationToken token)
            {
                // Interface copy of the single provider lookup.
                var arguments = new object[] { providerNumber, token };
                return (Task<global::App.Claims.HealthProvider>)requestBuilder.BuildRestResultFuncForMethod("GetProviderByIdAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.HealthProvider[]> GetProvidersByNameAsync(string name, string postcode, long modality, CancellationToken token)
            {
                // Name and postcode are both typeof(string), so swapping them in this array still
                // matches the lookup but sends each in the other's place. modality is a long here.
                var arguments = new object[] { name, postcode, modality, token };
                return (Task<global::App.Claims.HealthProvider[]>)requestBuilder.BuildRestResultFuncForMethod("GetProvidersByNameAsync", new Type[] { typeof(string), typeof(string), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.HealthProvider[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProviderApi.GetProvidersByNameAsync(string name, string postcode, long modality, CancellationToken token)
            {
                // Interface copy of the name search.
                var arguments = new object[] { name, postcode, modality, token };
                return (Task<global::App.Claims.HealthProvider[]>)requestBuilder.BuildRestResultFuncForMethod("GetProvidersByNameAsync", new Type[] { typeof(string), typeof(string), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
