/*
 * Reads membership data through Refit, including a snapshot, last bank details, the digital card,
 * home page messages, a pass stream and serials, and the enrolment year. It also sends a
 * claims-data opt-out. Most calls take (long memberNumber, int suffix, CancellationToken) and
 * differ only in the name used for the lookup and the result type in the cast.
 * OptOutOfUsingClaimsDataAsync takes two longs instead. Each call boxes its arguments, resolves
 * the request function on requestBuilder and runs it on Client, and no state is kept between
 * calls.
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
        /// Private nested class, reachable only through IMembershipApi or IBffApiClientInterface
        /// from outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIMembershipApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Set once in the constructor and shared by all membership calls.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            public BravavelMobileMyBravavelCoreNetworkingInterfacesIMembershipApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.MembershipInfo> GetMembershipSnapshotAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Most methods here share one type list, so the name string alone picks the
                // interface method. A copied name would send another request and then fail the
                // cast wherever the result types differ.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.MembershipInfo>)requestBuilder.BuildRestResultFuncForMethod("GetMembershipSnapshotAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.MembershipInfo> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi.GetMembershipSnapshotAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the snapshot call.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.MembershipInfo>)requestBuilder.BuildRestResultFuncForMethod("GetMembershipSnapshotAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.BankAccountDetails> LastAncillaryClaimBankAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Returns BankAccountDetails and sends only memberNumber and suffix.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.BankAccountDetails>)requestBuilder.BuildRestResultFuncForMethod("LastAncillaryClaimBankAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.BankAccountDetails> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi.LastAncillaryClaimBankAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the bank details call.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.BankAccountDetails>)requestBuilder.BuildRestResultFuncForMethod("LastAncillaryClaimBankAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CardDetails2> GetDigitalCardAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Returns a CardDetails2 for the same member and suffix pair.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.CardDetails2>)requestBuilder.BuildRestResultFuncForMethod("GetDigitalCardAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CardDetails2> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi.GetDigitalCardAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the digital card call.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.CardDetails2>)requestBuilder.BuildRestResultFuncForMethod("GetDigitalCardAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.MembershipNotice[]> GetHomePageMessagesAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Returns an array of MembershipNotice for the member and suffix.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.MembershipNotice[]>)requestBuilder.BuildRestResultFuncForMethod("GetHomePageMessagesAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.MembershipNotice[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi.GetHomePageMessagesAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the home page messages call.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.MembershipNotice[]>)requestBuilder.BuildRestResultFuncForMethod("GetHomePageMessagesAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::System.IO.Stream> GetDigitalPassAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Returns the body as a Stream, which the caller owns and should dispose once it
                // has been read.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::System.IO.Stream>)requestBuilder.BuildRestResultFuncForMethod("GetDigitalPassAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::System.IO.Stream> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi.GetDigitalPassAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the pass download; the stream it returns is likewise the
                // caller's to dispose.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::System.IO.Stream>)requestBuilder.BuildRestResultFuncForMethod("GetDigitalPassAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.SerialRecord[]> GetPassSerialNumbersAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Returns SerialRecord[] for the same member and suffix pair.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.SerialRecord[]>)requestBuilder.BuildRestResultFuncForMethod("GetPassSerialNumbersAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.SerialRecord[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi.GetPassSerialNumbersAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the serial number lookup.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.SerialRecord[]>)requestBuilder.BuildRestResultFuncForMethod("GetPassSerialNumbersAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<int?> GetEnrolmentYearAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Task<int?> must be cast with the nullable type, because Task<int> is a different
                // type and the cast would throw.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<int?>)requestBuilder.BuildRestResultFuncForMethod("GetEnrolmentYearAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<int?> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi.GetEnrolmentYearAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the enrolment year lookup, also cast to Task<int?>.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<int?>)requestBuilder.BuildRestResultFuncForMethod("GetEnrolmentYearAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task OptOutOfUsingClaimsDataAsync(long membershipNumber, long personId, CancellationToken token)
            {
                // This is the one call here taking membershipNumber and personId, two longs,
                // instead of memberNumber and suffix. It returns a plain Task, so success or
                // failure is all the caller sees.
                var arguments = new object[] { membershipNumber, personId, token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("OptOutOfUsingClaimsDataAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IMembershipApi.OptOutOfUsingClaimsDataAsync(long membershipNumber, long personId, CancellationToken token)
            {
                // Interface copy with the (long, long, CancellationToken) type list.
                var arguments = new object[] { membershipNumber, personId, token };
                return (Task)requestBuilder.BuildRestResultFuncForMethod("OptOutOfUsingClaimsDataAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
