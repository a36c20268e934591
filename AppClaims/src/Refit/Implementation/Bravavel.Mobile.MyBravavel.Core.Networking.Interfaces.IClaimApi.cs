/*
 * Turns calls on the claims interface into HTTP requests through Refit. Every method boxes its
 * parameters into an object array in declaration order and asks requestBuilder for the request
 * function matching its name and exact parameter types. It runs that function against Client and
 * casts the object result to the task the interface declares. Reads such as entitlements,
 * modalities, history, limits and statistics share that single path with writes such as claim
 * posts with receipt files and receipt uploads. Overloaded names such as GetClaimHistoryAsync and
 * GetLimitsAsync are told apart only by the type list, and every operation has a public body and
 * an identical explicit interface body.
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
        /// Implements IClaimApi together with IBffApiClientInterface, whereas the Azure and Google
        /// clients implement IExternalApiInterface instead. Being private, it is only reachable
        /// through those interfaces from outside GeneratedAppClaims.
        /// </summary>
        [Bravavel.Mobile.MyBravavel.CoreRefitInternalGenerated.Preserve]
        [ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        private class BravavelMobileMyBravavelCoreNetworkingInterfacesIClaimApi : global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi, global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IBffApiClientInterface
        {
            /// <summary>
            /// Every method uses this builder to turn a name and type list into a request function.
            /// It is never reassigned after construction.
            /// </summary>
            private readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// Neither input is checked; both are stored exactly as given.
            /// </summary>
            public BravavelMobileMyBravavelCoreNetworkingInterfacesIClaimApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                this.requestBuilder = requestBuilder;
                Client = client;
            }

            /// <summary>
            /// Every request function runs against this client, so its base address and default
            /// headers shape each claims call.
            /// </summary>
            public HttpClient Client { get; }
            /// <inheritdoc />
            public Task<global::App.Claims.MemberDetails> GetEntitlementsForOpticalAsync(CancellationToken token)
            {
                // The token is the only argument, so no member number or person id is sent from
                // here.
                var arguments = new object[] { token };
                // The cast type must stay MemberDetails, the type the interface declares. Task<T>
                // types with a different T do not convert, so any other T throws
                // InvalidCastException.
                return (Task<global::App.Claims.MemberDetails>)requestBuilder.BuildRestResultFuncForMethod("GetEntitlementsForOpticalAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.MemberDetails> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetEntitlementsForOpticalAsync(CancellationToken token)
            {
                // Interface copy; its body must stay identical to the public one above.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.MemberDetails>)requestBuilder.BuildRestResultFuncForMethod("GetEntitlementsForOpticalAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimForm[]> GetModalitiesAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.CustomerClassification customerClassification, global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ProductType productType, CancellationToken token)
            {
                // A customer classification and a product type come before the token. Their
                // declared types go into the type list as written, since the lookup compares exact
                // types rather than values.
                var arguments = new object[] { customerClassification, productType, token };
                // The result is an array of ClaimForm rather than a single object, so the cast
                // names ClaimForm[].
                return (Task<global::App.Claims.ClaimForm[]>)requestBuilder.BuildRestResultFuncForMethod("GetModalitiesAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.CustomerClassification), typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ProductType), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimForm[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetModalitiesAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.CustomerClassification customerClassification, global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ProductType productType, CancellationToken token)
            {
                // Interface copy of the modality lookup, with the same three types in the same
                // order.
                var arguments = new object[] { customerClassification, productType, token };
                return (Task<global::App.Claims.ClaimForm[]>)requestBuilder.BuildRestResultFuncForMethod("GetModalitiesAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.CustomerClassification), typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ProductType), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.DentalProcedure[]> GetTreatmentItemsAsync(string providerNumber, CancellationToken token)
            {
                // providerNumber is a string, not a number, so values with leading zeros or
                // letters pass through unchanged.
                var arguments = new object[] { providerNumber, token };
                return (Task<global::App.Claims.DentalProcedure[]>)requestBuilder.BuildRestResultFuncForMethod("GetTreatmentItemsAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.DentalProcedure[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetTreatmentItemsAsync(string providerNumber, CancellationToken token)
            {
                // Same lookup as the public GetTreatmentItemsAsync; both copies must change
                // together.
                var arguments = new object[] { providerNumber, token };
                return (Task<global::App.Claims.DentalProcedure[]>)requestBuilder.BuildRestResultFuncForMethod("GetTreatmentItemsAsync", new Type[] { typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.HealthProvider[]> GetPastProvidersUsedByMemberAsync(long memberNumber, int suffix, long modalityId, CancellationToken token)
            {
                // The integer widths are mixed: memberNumber and modalityId are long, while suffix
                // is int, and the type list repeats that pattern exactly. GetClaimItemAsync below
                // takes its modalityId as an int instead, so a value moved between the two calls
                // must fit in an int there.
                var arguments = new object[] { memberNumber, suffix, modalityId, token };
                return (Task<global::App.Claims.HealthProvider[]>)requestBuilder.BuildRestResultFuncForMethod("GetPastProvidersUsedByMemberAsync", new Type[] { typeof(long), typeof(int), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.HealthProvider[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetPastProvidersUsedByMemberAsync(long memberNumber, int suffix, long modalityId, CancellationToken token)
            {
                // Interface copy of the past-provider lookup; its type list must match the public
                // one entry for entry.
                var arguments = new object[] { memberNumber, suffix, modalityId, token };
                return (Task<global::App.Claims.HealthProvider[]>)requestBuilder.BuildRestResultFuncForMethod("GetPastProvidersUsedByMemberAsync", new Type[] { typeof(long), typeof(int), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ApiEnvelope> GetClaimItemAsync(int modalityId, string providerNumber, string itemCode, string dateOfService, CancellationToken token)
            {
                // dateOfService travels as a string, so its format is whatever the caller builds;
                // nothing here parses or checks it. modalityId is an int in this call, unlike the
                // long used by GetPastProvidersUsedByMemberAsync.
                var arguments = new object[] { modalityId, providerNumber, itemCode, dateOfService, token };
                return (Task<global::App.Claims.ApiEnvelope>)requestBuilder.BuildRestResultFuncForMethod("GetClaimItemAsync", new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ApiEnvelope> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetClaimItemAsync(int modalityId, string providerNumber, string itemCode, string dateOfService, CancellationToken token)
            {
                // Interface copy of the claim item lookup, returning the same ApiEnvelope type.
                var arguments = new object[] { modalityId, providerNumber, itemCode, dateOfService, token };
                return (Task<global::App.Claims.ApiEnvelope>)requestBuilder.BuildRestResultFuncForMethod("GetClaimItemAsync", new Type[] { typeof(int), typeof(string), typeof(string), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimHeader> GetClaimDetailAsync(long memberNumber, long personId, string claimNumber, CancellationToken token)
            {
                // claimNumber is a string in this lookup, while UploadReceiptsAsync takes
                // claimNumber as a long. A caller moving a claim number between the two calls must
                // convert it.
                var arguments = new object[] { memberNumber, personId, claimNumber, token };
                return (Task<global::App.Claims.ClaimHeader>)requestBuilder.BuildRestResultFuncForMethod("GetClaimDetailAsync", new Type[] { typeof(long), typeof(long), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimHeader> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetClaimDetailAsync(long memberNumber, long personId, string claimNumber, CancellationToken token)
            {
                // Interface copy of the claim detail lookup, with memberNumber and personId both
                // long.
                var arguments = new object[] { memberNumber, personId, claimNumber, token };
                return (Task<global::App.Claims.ClaimHeader>)requestBuilder.BuildRestResultFuncForMethod("GetClaimDetailAsync", new Type[] { typeof(long), typeof(long), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimHeader[]> GetClaimHistoryAsync(long memberNumber, long personId, CancellationToken token)
            {
                // First of two GetClaimHistoryAsync overloads. With only memberNumber, personId
                // and the token, its type list (long, long, CancellationToken) is what selects
                // this overload over the date-range one.
                var arguments = new object[] { memberNumber, personId, token };
                return (Task<global::App.Claims.ClaimHeader[]>)requestBuilder.BuildRestResultFuncForMethod("GetClaimHistoryAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimHeader[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetClaimHistoryAsync(long memberNumber, long personId, CancellationToken token)
            {
                // Interface copy of the unbounded history overload. Its type list must match the
                // public body exactly, or the two copies would reach different interface methods.
                var arguments = new object[] { memberNumber, personId, token };
                return (Task<global::App.Claims.ClaimHeader[]>)requestBuilder.BuildRestResultFuncForMethod("GetClaimHistoryAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimHeader[]> GetClaimHistoryAsync(long memberNumber, long personId, DateTime from, DateTime to, CancellationToken token)
            {
                // Date-range overload: from and to are boxed DateTime values whose order must
                // match the two typeof(DateTime) entries and the interface parameters. Because
                // both are DateTime, swapping them in this array still matches the lookup but
                // sends each in the other's place. Nothing here checks that from is earlier than
                // to.
                var arguments = new object[] { memberNumber, personId, from, to, token };
                return (Task<global::App.Claims.ClaimHeader[]>)requestBuilder.BuildRestResultFuncForMethod("GetClaimHistoryAsync", new Type[] { typeof(long), typeof(long), typeof(DateTime), typeof(DateTime), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimHeader[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetClaimHistoryAsync(long memberNumber, long personId, DateTime from, DateTime to, CancellationToken token)
            {
                // Interface copy of the date-range overload; both typeof(DateTime) entries stay in
                // the same order as the public body.
                var arguments = new object[] { memberNumber, personId, from, to, token };
                return (Task<global::App.Claims.ClaimHeader[]>)requestBuilder.BuildRestResultFuncForMethod("GetClaimHistoryAsync", new Type[] { typeof(long), typeof(long), typeof(DateTime), typeof(DateTime), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PersonDetails[]> GetPeopleByClaimsAuthorityAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // This shares its (long, int, CancellationToken) signature and PersonDetails[]
                // result with GetPeopleByOnlineAuthorityAsync below. Only the name string
                // separates the two lookups, so a name copied by mistake would send the other
                // request without any error.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.PersonDetails[]>)requestBuilder.BuildRestResultFuncForMethod("GetPeopleByClaimsAuthorityAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PersonDetails[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetPeopleByClaimsAuthorityAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the claims authority lookup.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.PersonDetails[]>)requestBuilder.BuildRestResultFuncForMethod("GetPeopleByClaimsAuthorityAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.PersonDetails[]> GetPeopleByOnlineAuthorityAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Same shape as the claims authority call, sent to a different interface method
                // because of its name key.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.PersonDetails[]>)requestBuilder.BuildRestResultFuncForMethod("GetPeopleByOnlineAuthorityAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.PersonDetails[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetPeopleByOnlineAuthorityAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the online authority lookup; the name string is the only part
                // that differs from the claims authority copy.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.PersonDetails[]>)requestBuilder.BuildRestResultFuncForMethod("GetPeopleByOnlineAuthorityAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimSummary> GetClaimsStatisticsAsync(long memberNumber, long personId, CancellationToken token)
            {
                // Statistics take personId as a long alongside memberNumber, rather than a suffix,
                // so the type list is (long, long, CancellationToken) and the result is
                // ClaimSummary.
                var arguments = new object[] { memberNumber, personId, token };
                return (Task<global::App.Claims.ClaimSummary>)requestBuilder.BuildRestResultFuncForMethod("GetClaimsStatisticsAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimSummary> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetClaimsStatisticsAsync(long memberNumber, long personId, CancellationToken token)
            {
                // Interface copy of the statistics call.
                var arguments = new object[] { memberNumber, personId, token };
                return (Task<global::App.Claims.ClaimSummary>)requestBuilder.BuildRestResultFuncForMethod("GetClaimsStatisticsAsync", new Type[] { typeof(long), typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.CoPaymentSummary> RequestCoPaymentAsync(long memberNumber, CancellationToken token)
            {
                // Sends only memberNumber and the token, with no suffix or person id, and reads
                // back a CoPaymentSummary.
                var arguments = new object[] { memberNumber, token };
                return (Task<global::App.Claims.CoPaymentSummary>)requestBuilder.BuildRestResultFuncForMethod("RequestCoPaymentAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.CoPaymentSummary> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.RequestCoPaymentAsync(long memberNumber, CancellationToken token)
            {
                // Interface copy of the co-payment request.
                var arguments = new object[] { memberNumber, token };
                return (Task<global::App.Claims.CoPaymentSummary>)requestBuilder.BuildRestResultFuncForMethod("RequestCoPaymentAsync", new Type[] { typeof(long), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimTier2Set> GetLimitsAsync(long memberNumber, int suffix, DateTime effectiveDate, CancellationToken token)
            {
                // First GetLimitsAsync overload, taking memberNumber, suffix and an effectiveDate
                // DateTime. Having no bool in the type list is what selects this overload.
                var arguments = new object[] { memberNumber, suffix, effectiveDate, token };
                return (Task<global::App.Claims.ClaimTier2Set>)requestBuilder.BuildRestResultFuncForMethod("GetLimitsAsync", new Type[] { typeof(long), typeof(int), typeof(DateTime), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimTier2Set> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetLimitsAsync(long memberNumber, int suffix, DateTime effectiveDate, CancellationToken token)
            {
                // Interface copy of the three-value limits overload.
                var arguments = new object[] { memberNumber, suffix, effectiveDate, token };
                return (Task<global::App.Claims.ClaimTier2Set>)requestBuilder.BuildRestResultFuncForMethod("GetLimitsAsync", new Type[] { typeof(long), typeof(int), typeof(DateTime), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimTier2Set> GetLimitsAsync(long memberNumber, int suffix, DateTime effectiveDate, bool includeMetadata, CancellationToken token)
            {
                // The second GetLimitsAsync overload adds includeMetadata. The extra typeof(bool)
                // is the only thing that sends this call to the four-value interface method
                // instead of the three-value one.
                var arguments = new object[] { memberNumber, suffix, effectiveDate, includeMetadata, token };
                return (Task<global::App.Claims.ClaimTier2Set>)requestBuilder.BuildRestResultFuncForMethod("GetLimitsAsync", new Type[] { typeof(long), typeof(int), typeof(DateTime), typeof(bool), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimTier2Set> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetLimitsAsync(long memberNumber, int suffix, DateTime effectiveDate, bool includeMetadata, CancellationToken token)
            {
                // Interface copy of the overload with includeMetadata. Dropping the bool from the
                // type list would select the other overload while leaving an extra argument in the
                // array.
                var arguments = new object[] { memberNumber, suffix, effectiveDate, includeMetadata, token };
                return (Task<global::App.Claims.ClaimTier2Set>)requestBuilder.BuildRestResultFuncForMethod("GetLimitsAsync", new Type[] { typeof(long), typeof(int), typeof(DateTime), typeof(bool), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ServiceBenefits> GetEntitlementsAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Unlike GetEntitlementsForOpticalAsync, this call sends memberNumber and suffix
                // and yields ServiceBenefits.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.ServiceBenefits>)requestBuilder.BuildRestResultFuncForMethod("GetEntitlementsAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ServiceBenefits> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetEntitlementsAsync(long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of the entitlements lookup.
                var arguments = new object[] { memberNumber, suffix, token };
                return (Task<global::App.Claims.ServiceBenefits>)requestBuilder.BuildRestResultFuncForMethod("GetEntitlementsAsync", new Type[] { typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimBenefit[]> GetLimitsMetadataAsync(CancellationToken token)
            {
                // Takes only the token and yields an array of ClaimBenefit.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.ClaimBenefit[]>)requestBuilder.BuildRestResultFuncForMethod("GetLimitsMetadataAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimBenefit[]> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetLimitsMetadataAsync(CancellationToken token)
            {
                // Interface copy of the limits metadata call.
                var arguments = new object[] { token };
                return (Task<global::App.Claims.ClaimBenefit[]>)requestBuilder.BuildRestResultFuncForMethod("GetLimitsMetadataAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimTransaction> GetDigitalCardClaimsAsync(long memberNumber, DateTime claimDateTime, string cardNumber, CancellationToken token)
            {
                // claimDateTime is a DateTime and cardNumber is a string. The array order is
                // member number, date, card number, matching the type list position by position.
                var arguments = new object[] { memberNumber, claimDateTime, cardNumber, token };
                return (Task<global::App.Claims.ClaimTransaction>)requestBuilder.BuildRestResultFuncForMethod("GetDigitalCardClaimsAsync", new Type[] { typeof(long), typeof(DateTime), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimTransaction> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.GetDigitalCardClaimsAsync(long memberNumber, DateTime claimDateTime, string cardNumber, CancellationToken token)
            {
                // Interface copy of the digital card claims lookup, returning ClaimTransaction.
                var arguments = new object[] { memberNumber, claimDateTime, cardNumber, token };
                return (Task<global::App.Claims.ClaimTransaction>)requestBuilder.BuildRestResultFuncForMethod("GetDigitalCardClaimsAsync", new Type[] { typeof(long), typeof(DateTime), typeof(string), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimEnvelope> PostClaimAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequest claimRequest, long memberNumber, int suffix, CancellationToken token)
            {
                // The RetailClaimRequest object comes first, followed by memberNumber and suffix.
                // The request object is boxed as given, with no null check, and the interface
                // declaration governs how it is written into the request.
                var arguments = new object[] { claimRequest, memberNumber, suffix, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostClaimAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequest), typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimEnvelope> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.PostClaimAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequest claimRequest, long memberNumber, int suffix, CancellationToken token)
            {
                // Interface copy of PostClaimAsync; the RetailClaimRequest type must stay first in
                // both type lists.
                var arguments = new object[] { claimRequest, memberNumber, suffix, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostClaimAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequest), typeof(long), typeof(int), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimEnvelope> PostClaimWithReceiptsAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts claimRequest, long memberNumber, int suffix, FileInfoPart[] postedFiles, CancellationToken token)
            {
                // Adds postedFiles as FileInfoPart[], Refit's file part type. Each part points at
                // a file on disk that is read while the request is built and sent, so the files
                // must still be readable until the returned task completes.
                var arguments = new object[] { claimRequest, memberNumber, suffix, postedFiles, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostClaimWithReceiptsAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts), typeof(long), typeof(int), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimEnvelope> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.PostClaimWithReceiptsAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts claimRequest, long memberNumber, int suffix, FileInfoPart[] postedFiles, CancellationToken token)
            {
                // Interface copy of the receipt claim post, with the same five types.
                var arguments = new object[] { claimRequest, memberNumber, suffix, postedFiles, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostClaimWithReceiptsAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts), typeof(long), typeof(int), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimEnvelope> PostOrthodonticClaimWithReceiptsAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts request, long memberNumber, int suffix, FileInfoPart[] postedFiles, CancellationToken token)
            {
                // Uses the same argument shape and types as PostClaimWithReceiptsAsync, including
                // RetailClaimRequestWithReceipts. Only the name string sends it to the orthodontic
                // interface method.
                var arguments = new object[] { request, memberNumber, suffix, postedFiles, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostOrthodonticClaimWithReceiptsAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts), typeof(long), typeof(int), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimEnvelope> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.PostOrthodonticClaimWithReceiptsAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts request, long memberNumber, int suffix, FileInfoPart[] postedFiles, CancellationToken token)
            {
                // Interface copy of the orthodontic post.
                var arguments = new object[] { request, memberNumber, suffix, postedFiles, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostOrthodonticClaimWithReceiptsAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts), typeof(long), typeof(int), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimEnvelope> PostMedicalDoctorClaimAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.MedicalDoctorClaimRequest request, long memberNumber, int suffix, FileInfoPart[] receiptImages, CancellationToken token)
            {
                // Sends a MedicalDoctorClaimRequest plus receiptImages as FileInfoPart[]. The type
                // list must name MedicalDoctorClaimRequest exactly as declared, because the lookup
                // compares parameter types.
                var arguments = new object[] { request, memberNumber, suffix, receiptImages, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostMedicalDoctorClaimAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.MedicalDoctorClaimRequest), typeof(long), typeof(int), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimEnvelope> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.PostMedicalDoctorClaimAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.MedicalDoctorClaimRequest request, long memberNumber, int suffix, FileInfoPart[] receiptImages, CancellationToken token)
            {
                // Interface copy of the medical doctor post.
                var arguments = new object[] { request, memberNumber, suffix, receiptImages, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostMedicalDoctorClaimAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.MedicalDoctorClaimRequest), typeof(long), typeof(int), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.ClaimEnvelope> PostGenericClaimAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimRequest request, long memberNumber, int suffix, FileInfoPart[] receiptImages, CancellationToken token)
            {
                // GenericClaimRequest sits in the same position as the medical doctor request,
                // with the same receipt array. Only the request type and the method name differ.
                var arguments = new object[] { request, memberNumber, suffix, receiptImages, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostGenericClaimAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimRequest), typeof(long), typeof(int), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.ClaimEnvelope> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.PostGenericClaimAsync(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimRequest request, long memberNumber, int suffix, FileInfoPart[] receiptImages, CancellationToken token)
            {
                // Interface copy of the generic claim post.
                var arguments = new object[] { request, memberNumber, suffix, receiptImages, token };
                return (Task<global::App.Claims.ClaimEnvelope>)requestBuilder.BuildRestResultFuncForMethod("PostGenericClaimAsync", new Type[] { typeof(global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimRequest), typeof(long), typeof(int), typeof(FileInfoPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<global::App.Claims.UploadStatusReport> UploadReceiptsAsync(long memberNumber, int suffix, long claimNumber, StreamPart[] receiptImages, CancellationToken token)
            {
                // Receipts here are StreamPart[] rather than FileInfoPart[], so each part wraps a
                // stream the caller opened. Those streams must stay open and readable until the
                // returned task completes. claimNumber is a long in this call.
                var arguments = new object[] { memberNumber, suffix, claimNumber, receiptImages, token };
                return (Task<global::App.Claims.UploadStatusReport>)requestBuilder.BuildRestResultFuncForMethod("UploadReceiptsAsync", new Type[] { typeof(long), typeof(int), typeof(long), typeof(StreamPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<global::App.Claims.UploadStatusReport> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.UploadReceiptsAsync(long memberNumber, int suffix, long claimNumber, StreamPart[] receiptImages, CancellationToken token)
            {
                // Interface copy of the upload; StreamPart[] must appear in both type lists.
                var arguments = new object[] { memberNumber, suffix, claimNumber, receiptImages, token };
                return (Task<global::App.Claims.UploadStatusReport>)requestBuilder.BuildRestResultFuncForMethod("UploadReceiptsAsync", new Type[] { typeof(long), typeof(int), typeof(long), typeof(StreamPart[]), typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            public Task<bool> CheckUploadAvailabilityAsync(CancellationToken token)
            {
                // Takes only the token and yields a plain bool. The cast must therefore be to
                // Task<bool>; Task<bool?> is an unrelated type and would throw.
                var arguments = new object[] { token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("CheckUploadAvailabilityAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }

            /// <inheritdoc />
            Task<bool> global::Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi.CheckUploadAvailabilityAsync(CancellationToken token)
            {
                // Interface copy of the availability check.
                var arguments = new object[] { token };
                return (Task<bool>)requestBuilder.BuildRestResultFuncForMethod("CheckUploadAvailabilityAsync", new Type[] { typeof(CancellationToken) })(Client, arguments);
            }
        }
    }
}
#pragma warning restore
