/*
 * Checks service liveness and fetches configuration, server time, digital card status and metadata
 * through Refit. Each call boxes its arguments, resolves the request function on requestBuilder by
 * method name and parameter types, runs it against Client and casts the result. Most calls take
 * only a token, so the name key and the cast type are what make them differ. Several results are
 * nullable value types, and the casts must keep that nullability.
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
        /// Private nested class, reachable only through ISystemApi or IBffApiClientInterface from
        /// outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesISystemApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor and used by every system call.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesISystemApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            /// <summary>
            /// All system calls go out through this client.
            /// </summary>
            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task IsAliveAsync(CancellationToken token)
            {
                // This takes a token, unlike the push client's IsAliveAsync, which takes none.
                var arguments = new object[] { token };
                // The name key is IsAliveAsync with a single CancellationToken type. A plain Task
                // result means only completion or failure reaches the caller.
                return (Task)requestBuilder.BuildRestResultFuncForMethod("IsAliveAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi.IsAliveAsync(CancellationToken token)
            {
                // Interface copy of the liveness check.
                var arguments = new object[] { token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("IsAliveAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CardConfiguration> GetConfigurationAsync(string version, string platform, CancellationToken token)
            {
                // version and platform are both strings, so swapping them in the array would still
                // match the lookup. The call returns CardConfiguration.
                var arguments = new object[] { version, platform, token };
                return (Task<global::App.Claims.CardConfiguration>)requestBuilder.BuildRestResultFuncForMethod("GetConfigurationAsync", new Type[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CardConfiguration> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi.GetConfigurationAsync(string version, string platform, CancellationToken token)
            {
                // Interface copy of the configuration call.
                var arguments = new object[] { version, platform, token };
                return (Task<global::App.Claims.CardConfiguration>)requestBuilder.BuildRestResultFuncForMethod("GetConfigurationAsync", new Type[] { typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<DateTime?> GetServerDateTimeAsync(CancellationToken token)
            {
                // The result is DateTime?, and the nullable task type must be kept in the cast.
                var arguments = new object[] { token };
                return (Task<DateTime?>)requestBuilder.BuildRestResultFuncForMethod("GetServerDateTimeAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<DateTime?> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi.GetServerDateTimeAsync(CancellationToken token)
            {
                // Interface copy of the server time call.
                var arguments = new object[] { token };
                return (Task<DateTime?>)requestBuilder.BuildRestResultFuncForMethod("GetServerDateTimeAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool?> IsDigitalCardsAliveAsync(CancellationToken token)
            {
                // The digital cards check returns bool?, cast with the nullable type.
                var arguments = new object[] { token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("IsDigitalCardsAliveAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool?> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi.IsDigitalCardsAliveAsync(CancellationToken token)
            {
                // Interface copy of the digital cards check.
                var arguments = new object[] { token };
                return (Task<bool?>)requestBuilder.BuildRestResultFuncForMethod("IsDigitalCardsAliveAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CodeSet[]> GetCommsPrefMetadataAsync(CancellationToken token)
            {
                // Returns CodeSet[] from the token alone.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.CodeSet[]>)requestBuilder.BuildRestResultFuncForMethod("GetCommsPrefMetadataAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CodeSet[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi.GetCommsPrefMetadataAsync(CancellationToken token)
            {
                // Interface copy of the preference metadata call.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.CodeSet[]>)requestBuilder.BuildRestResultFuncForMethod("GetCommsPrefMetadataAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PinningConfiguration> GetSystemMetadataAsync(CancellationToken token)
            {
                // Returns PinningConfiguration, and the cast follows that declared type rather
                // than the method name.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.PinningConfiguration>)requestBuilder.BuildRestResultFuncForMethod("GetSystemMetadataAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PinningConfiguration> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ISystemApi.GetSystemMetadataAsync(CancellationToken token)
            {
                // Interface copy of the system metadata call.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.PinningConfiguration>)requestBuilder.BuildRestResultFuncForMethod("GetSystemMetadataAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
