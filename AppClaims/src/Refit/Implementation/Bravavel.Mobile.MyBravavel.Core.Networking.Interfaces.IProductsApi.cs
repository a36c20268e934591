/*
 * Asks whether a product option counts as a complex extras product, through Refit. The call boxes
 * its membership id, suffix, option id and token, resolves the request function on requestBuilder
 * by name and types, runs it on Client, and casts the result to a nullable bool task.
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
        /// Private nested class, reachable only through IProductsApi or IBffApiClientInterface.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIProductsApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProductsApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor for the single operation.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIProductsApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<bool?> IsComplexExtrasProductByAncillaryprodoptidAsync(long membershipId, int suffix, string ancillaryProdOptId, CancellationToken token)
            {
                // membershipId is a long, suffix an int and ancillaryProdOptId a string, and the
                // type list mirrors those three in the same order.
                var arguments = new object[] { membershipId, suffix, ancillaryProdOptId, token };
                // The result is bool?, and the nullable task type must match the declaration or
                // the cast throws.
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("IsComplexExtrasProductByAncillaryprodoptidAsync", new Type[] { typeof(long), typeof(int), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool?> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProductsApi.IsComplexExtrasProductByAncillaryprodoptidAsync(long membershipId, int suffix, string ancillaryProdOptId, CancellationToken token)
            {
                // Interface copy; its type list and cast must stay identical to the public body.
                var arguments = new object[] { membershipId, suffix, ancillaryProdOptId, token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("IsComplexExtrasProductByAncillaryprodoptidAsync", new Type[] { typeof(long), typeof(int), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
