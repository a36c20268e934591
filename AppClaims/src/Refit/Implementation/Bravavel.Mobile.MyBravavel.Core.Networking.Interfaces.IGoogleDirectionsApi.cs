/*
 * Asks a directions service for route information through Refit. It boxes four coordinates and an
 * API key, resolves the request function by name and types, and runs it against Client. No
 * CancellationToken is taken, so a call ends only on completion, failure or the HttpClient's own
 * timeout.
 */
#pragma warning disable

namespace Refit.Implementation
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading.Tasks;
    using Refit;
    #nullable disable

    internal static partial class GeneratedAppClaims
    {
        /// <summary>
        /// Private nested class, reachable only through IGoogleDirectionsApi or
        /// IExternalApiInterface.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIGoogleDirectionsApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IGoogleDirectionsApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IExternalApiInterface
        {
            /// <summary>
            /// Set once in the constructor and used by the single operation.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIGoogleDirectionsApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.RouteResponse> GetDistanceInfoAsync(double statLatitude, double startLongitude, double endLatitude, double endLongitude, string apiKey)
            {
                // The order is start latitude, start longitude, end latitude, end longitude, then
                // apiKey. All four coordinates are double, so a swap inside this array still
                // matches the lookup but sends wrong values. The parameter name statLatitude is
                // used as it stands.
                var arguments = new object[] { statLatitude, startLongitude, endLatitude, endLongitude, apiKey };
                // The type list ends with typeof(string) for the key rather than a
                // CancellationToken.
                return (Task<global::App.Claims.RouteResponse>)requestBuilder.BuildRestResultFuncForMethod("GetDistanceInfoAsync", new Type[] { typeof(double), typeof(double), typeof(double), typeof(double), typeof(string) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.RouteResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IGoogleDirectionsApi.GetDistanceInfoAsync(double statLatitude, double startLongitude, double endLatitude, double endLongitude, string apiKey)
            {
                // Interface copy; the same five types must appear in the same order.
                var arguments = new object[] { statLatitude, startLongitude, endLatitude, endLongitude, apiKey };
                return (Task<global::App.Claims.RouteResponse>)requestBuilder.BuildRestResultFuncForMethod("GetDistanceInfoAsync", new Type[] { typeof(double), typeof(double), typeof(double), typeof(double), typeof(string) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
