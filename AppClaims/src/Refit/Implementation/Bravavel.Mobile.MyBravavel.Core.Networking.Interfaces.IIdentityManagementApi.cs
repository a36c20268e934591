/*
 * Carries identity calls through Refit: logout, session creation, web sign-on and loyalty tokens,
 * membership lists, and a start and complete pair for access verification. Each call boxes its
 * arguments, resolves the request function on requestBuilder by method name and parameter types,
 * and runs it against Client. InitiateAccessVerificationAsync returns an
 * AccessVerificationSession, and CompleteAccessVerificationAsync takes a string sessionId. The
 * class keeps nothing between those two calls, so the caller carries any value across. Most
 * operations have both a public and an explicit interface body; CreateTokenIdHintAsync has only
 * the public one.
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
        /// Private nested class, reachable only through IIdentityManagementApi or
        /// IBffApiClientInterface from outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIIdentityManagementApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IIdentityManagementApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor and used by every identity call to find its request
            /// function.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIIdentityManagementApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            /// <summary>
            /// All identity calls go out through this client.
            /// </summary>
            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task LogoutAsync(CancellationToken token)
            {
                // LogoutAsync returns a plain Task, so the caller sees only completion or failure.
                var arguments = new object[] { token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("LogoutAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IIdentityManagementApi.LogoutAsync(CancellationToken token)
            {
                // Interface copy of the logout call.
                var arguments = new object[] { token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("LogoutAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.MembershipResponse> CreateSessionAsync(global::App.Claims.ClientInfo request, Guid sessionId, CancellationToken token)
            {
                // CreateSessionAsync boxes a Guid sessionId after the ClientInfo request. This
                // Guid differs from the string sessionId that CompleteAccessVerificationAsync
                // takes.
                var arguments = new object[] { request, sessionId, token };
                return (Task<global::App.Claims.MembershipResponse>)requestBuilder.BuildRestResultFuncForMethod("CreateSessionAsync", new Type[] { typeof(global::App.Claims.ClientInfo), typeof(Guid), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.MembershipResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IIdentityManagementApi.CreateSessionAsync(global::App.Claims.ClientInfo request, Guid sessionId, CancellationToken token)
            {
                // Interface copy; typeof(Guid) must stay in the middle of the type list.
                var arguments = new object[] { request, sessionId, token };
                return (Task<global::App.Claims.MembershipResponse>)requestBuilder.BuildRestResultFuncForMethod("CreateSessionAsync", new Type[] { typeof(global::App.Claims.ClientInfo), typeof(Guid), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetWebSsoTokenAsync(global::App.Claims.MembershipIdentity request, CancellationToken token)
            {
                // Token results are strings, so the body text is returned as is.
                var arguments = new object[] { request, token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetWebSsoTokenAsync", new Type[] { typeof(global::App.Claims.MembershipIdentity), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IIdentityManagementApi.GetWebSsoTokenAsync(global::App.Claims.MembershipIdentity request, CancellationToken token)
            {
                // Interface copy of the web sign-on token call.
                var arguments = new object[] { request, token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetWebSsoTokenAsync", new Type[] { typeof(global::App.Claims.MembershipIdentity), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.MembershipRecord[]> GetMembershipsAsync(CancellationToken token)
            {
                // Only the token is sent, and the result is MembershipRecord[].
                var arguments = new object[] { token };
                return (Task<global::App.Claims.MembershipRecord[]>)requestBuilder.BuildRestResultFuncForMethod("GetMembershipsAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.MembershipRecord[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IIdentityManagementApi.GetMembershipsAsync(CancellationToken token)
            {
                // Interface copy of the membership list call.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.MembershipRecord[]>)requestBuilder.BuildRestResultFuncForMethod("GetMembershipsAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.AccessVerificationSession> InitiateAccessVerificationAsync(string returnUrl, CancellationToken token)
            {
                // returnUrl is passed here as a plain string with no checks; Refit handles any
                // encoding when it builds the request.
                var arguments = new object[] { returnUrl, token };
                return (Task<global::App.Claims.AccessVerificationSession>)requestBuilder.BuildRestResultFuncForMethod("InitiateAccessVerificationAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.AccessVerificationSession> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IIdentityManagementApi.InitiateAccessVerificationAsync(string returnUrl, CancellationToken token)
            {
                // Interface copy of the verification start.
                var arguments = new object[] { returnUrl, token };
                return (Task<global::App.Claims.AccessVerificationSession>)requestBuilder.BuildRestResultFuncForMethod("InitiateAccessVerificationAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.User.AccessVerificationStatus> CompleteAccessVerificationAsync(string sessionId, CancellationToken token)
            {
                // The result type comes from the Models.User namespace rather than App.Claims, and
                // the cast must use that full name.
                var arguments = new object[] { sessionId, token };
                return (Task<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.User.AccessVerificationStatus>)requestBuilder.BuildRestResultFuncForMethod("CompleteAccessVerificationAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.User.AccessVerificationStatus> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IIdentityManagementApi.CompleteAccessVerificationAsync(string sessionId, CancellationToken token)
            {
                // Interface copy of the verification completion.
                var arguments = new object[] { sessionId, token };
                return (Task<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.User.AccessVerificationStatus>)requestBuilder.BuildRestResultFuncForMethod("CompleteAccessVerificationAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> GetLoyaltyReferenceTokenAsync(CancellationToken token)
            {
                // Takes only the token and returns the body as a string.
                var arguments = new object[] { token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetLoyaltyReferenceTokenAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IIdentityManagementApi.GetLoyaltyReferenceTokenAsync(CancellationToken token)
            {
                // Interface copy of the loyalty token call.
                var arguments = new object[] { token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetLoyaltyReferenceTokenAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<string> CreateTokenIdHintAsync(CancellationToken token)
            {
                // This is the only operation here without a second, explicit interface body, so
                // there is just one copy of it to change.
                var arguments = new object[] { token };
                // The name key is CreateTokenIdHintAsync with only CancellationToken in the type
                // list, and the string result is the body text.
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("CreateTokenIdHintAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
