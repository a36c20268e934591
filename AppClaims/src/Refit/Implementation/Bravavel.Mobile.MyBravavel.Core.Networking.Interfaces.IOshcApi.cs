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
        /// Client for IOshcApi, marked with IBffApiClientInterface.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIOshcApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IOshcApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// The shared request builder.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// The dependencies are stored unchecked.
            /// </summary>
            public BravavelMobileMyBravavelCoreNetworkingInterfacesIOshcApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                // The field is readonly, so this is its only assignment. A null builder is not
                // caught here: the method bodies dereference it and throw NullReferenceException
                // on the first call.
                this.requestBuilder = requestBuilder;
                // Client has no setter, so it is fixed for the object's lifetime. Each call hands
                // it unchanged to the builder's delegate as the first argument, with the argument
                // array second.
                Client = client;
            }

            /// <summary>
            /// Requests go through this HttpClient.
            /// </summary>
            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.ClaimResponse> PostOshcClaimAsync(long memberNumber, int suffix, global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc.OshcClaimRequest request, FileInfoPart[] receiptImage, CancellationToken token)
            {
                // The identifiers come before the request body here, the reverse of the claim
                // posts in IClaimApi.
                var arguments = new object[] { memberNumber, suffix, request, receiptImage, token };
                // The Type array must follow that order: long, int, OshcClaimRequest,
                // FileInfoPart[].
                return (Task<global::App.Claims.ClaimResponse>)requestBuilder.BuildRestResultFuncForMethod("PostOshcClaimAsync", new Type[] { typeof(long), typeof(int), typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc.OshcClaimRequest), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimResponse> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IOshcApi.PostOshcClaimAsync(long memberNumber, int suffix, global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc.OshcClaimRequest request, FileInfoPart[] receiptImage, CancellationToken token)
            {
                // The explicit implementation mirrors the public one.
                var arguments = new object[] { memberNumber, suffix, request, receiptImage, token };
                // A fresh delegate is requested and invoked on every call. receiptImage goes into
                // the array as a single element, so index 3 holds the whole FileInfoPart array,
                // matching the fourth Type entry. If the delegate returns anything other than Task
                // of ClaimResponse, the cast throws InvalidCastException right here, before the
                // caller can await.
                return (Task<global::App.Claims.ClaimResponse>)requestBuilder.BuildRestResultFuncForMethod("PostOshcClaimAsync", new Type[] { typeof(long), typeof(int), typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc.OshcClaimRequest), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
