/*
 * Requests a feedback token through Refit. The SurveyRequest and token are boxed, the request
 * function for GetTokenAsync is resolved on requestBuilder by name and types, and it runs against
 * Client, yielding the response body as a string.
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
        /// Private nested class, reachable only through IFeedbackApi or IBffApiClientInterface.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIFeedbackApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IFeedbackApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIFeedbackApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<string> GetTokenAsync(global::App.Claims.SurveyRequest surveyType, CancellationToken token)
            {
                // The parameter is named surveyType but holds a SurveyRequest object, which is
                // passed as given, null included.
                var arguments = new object[] { surveyType, token };
                // A Task<string> result is the body text itself, not a deserialised object.
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetTokenAsync", new Type[] { typeof(global::App.Claims.SurveyRequest), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<string> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IFeedbackApi.GetTokenAsync(global::App.Claims.SurveyRequest surveyType, CancellationToken token)
            {
                // Interface copy of GetTokenAsync.
                var arguments = new object[] { surveyType, token };
                return (Task<string>)requestBuilder.BuildRestResultFuncForMethod("GetTokenAsync", new Type[] { typeof(global::App.Claims.SurveyRequest), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
