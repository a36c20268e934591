/*
 * Fetches access tokens for a relying party through Refit, either for a named member and suffix or
 * with no identifiers at all. Each call boxes its arguments, resolves the request function on
 * requestBuilder by name and types, and runs it against Client. Both return the response body as a
 * string.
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
        /// Private nested class, reachable only through ILivePersonApi or IBffApiClientInterface.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesILivePersonApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ILivePersonApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor; both operations depend on it.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesILivePersonApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<string> GetAccessJWTForRelyingPartyByMembernumberAndSuffixAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // memberNumber comes first, then suffix, as long and int. This variant names the
                // member explicitly, while GetAccessJWTForRelyingPartyAsync sends only a token.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetAccessJWTForRelyingPartyByMembernumberAndSuffixAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ILivePersonApi.GetAccessJWTForRelyingPartyByMembernumberAndSuffixAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the member-specific token call.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetAccessJWTForRelyingPartyByMembernumberAndSuffixAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetAccessJWTForRelyingPartyAsync(CancellationToken token)
            {
                // No identifiers go into the arguments, and the string result is the body text.
                var arguments = new object[] { token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetAccessJWTForRelyingPartyAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.ILivePersonApi.GetAccessJWTForRelyingPartyAsync(CancellationToken token)
            {
                // Interface copy of the token call without identifiers.
                var arguments = new object[] { token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetAccessJWTForRelyingPartyAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
