using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents the claim queue service.
    /// </summary>
    public sealed class ClaimQueue : IClaimQueue
    {
        /// <summary>
        /// Both dependencies are Lazy, so neither the store nor the session is built until the
        /// first queue call that uses it.
        /// </summary>
        private readonly Lazy<IRetryQueue<QueuedClaim>> _queueStore;
        private readonly Lazy<IMembershipSession> _securityClaimsProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimQueue"/> class.
        /// </summary>
        /// <param name="queueStore">The queue store.</param>
        /// <param name="securityClaimsProvider">The security claims provider.</param>
        public ClaimQueue(
            Lazy<IRetryQueue<QueuedClaim>> queueStore,
            Lazy<IMembershipSession> securityClaimsProvider)
        {
            _queueStore = queueStore;
            _securityClaimsProvider = securityClaimsProvider;
        }

        /// <inheritdoc/>
        public async Task<QueuedClaim> PopAsync(bool excludeCancelled = false)
        {
            // The default path pops straight from the retry queue with no cancellation filtering.
            if (!excludeCancelled)
            {
                return await _queueStore.Value.PopAsync();
            }

            // Skipping cancelled claims depends on the store also implementing IAsyncStack; the
            // parameterless PopAsync on that interface is the path taken when excludeCancelled is
            // set.
            var isQueueTypePersistedQueueService = _queueStore.Value as IAsyncStack<QueuedClaim>;

            // When the store does not implement IAsyncStack, excludeCancelled has no effect and
            // the claim at the front is popped whether or not it is cancelled.
            if (isQueueTypePersistedQueueService is null)
            {
                return await _queueStore.Value.PopAsync();
            }

            return await isQueueTypePersistedQueueService.PopAsync();
        }

        /// <inheritdoc/>
        public async Task RemoveAsync(QueuedClaim queuedClaim)
        {
            await _queueStore.Value.RemoveItemAsync(queuedClaim);
        }

        /// <inheritdoc/>
        public async Task<QueuedClaim> PeekAsync()
        {
            return await _queueStore.Value.PeekAsync();
        }

        /// <inheritdoc/>
        public async Task<Guid> PushAsync(QueuedClaim queuedClaim)
        {
            var queuedPushResult = await _queueStore.Value.PushAsync(queuedClaim);
            // The caller gets the Id of the stored entry, which is a separate value from the
            // claim's RequestId.
            return queuedPushResult.Id;
        }

        /// <inheritdoc/>
        public async Task<Guid> PushAsync(ModalityBase baseClaimRequest)
        {
            // The membership ID and suffix are read from the session at push time, so the queued
            // claim keeps the member who was signed in when it was queued.
            var result = await PushAsync(new QueuedClaim()
            {
                RequestId = baseClaimRequest.RequestId,
                ClaimFlowType = GetClaimFlowType(baseClaimRequest),
                BaseClaimRequest = baseClaimRequest,
                AdditionalClaimDetailsDto = ClaimSubmissionPayload.FromClaimRequest(baseClaimRequest),
                MembershipId = _securityClaimsProvider.Value.MembershipId,
                Suffix = _securityClaimsProvider.Value.Suffix,
            });
            return result;
        }

        /// <summary>
        /// Order matters: each request type is tested before the types listed after it, so if one
        /// request class derives from another, its more specific check has to stay above the
        /// other's. For example, a RetailClaimRequestWithReceipts that is also a RetailClaimRequest
        /// maps to RetailStandard only because it is tested first.
        /// </summary>
        private ClaimFlowType GetClaimFlowType(ModalityBase request)
        {
            if (request is ReceiptClaimRequest)
            {
                return ClaimFlowType.Pharmacy;
            }

            if (request is GenericClaimRequest)
            {
                return ClaimFlowType.Generic;
            }

            if (request is UpfrontPaymentClaimRequest)
            {
                return ClaimFlowType.RetailOrthodontic;
            }

            if (request is RetailClaimRequestWithReceipts)
            {
                return ClaimFlowType.RetailStandard;
            }

            if (request is RetailClaimRequest)
            {
                return ClaimFlowType.RetailNoReceipts;
            }

            if (request is OshcClaimRequest)
            {
                return ClaimFlowType.OshcOther;
            }

            // Any request that matches none of the checks above, null included, falls through to
            // OshcMedicalProvider rather than failing.
            return ClaimFlowType.OshcMedicalProvider;
        }

        /// <summary>
        /// Class that represents a queued claim.
        /// </summary>
        [JsonConverter(typeof(QueuedClaimConverter))]
        public class QueuedClaim : EntityBase<QueuedClaim>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="QueuedClaim"/> class.
            /// </summary>
            public QueuedClaim()
            {
                // Every new instance, including the one built in PushAsync, gets a fresh random
                // Id, so two pushes of the same request make two separate entries.
                Id = Guid.NewGuid();
            }

            /// <summary>
            /// Gets or sets the claim request identifier(Custom one for file uploads).
            /// </summary>
            public Guid RequestId { get; set; }

            /// <summary>
            /// Gets or sets additional claim details dto.
            /// </summary>
            public ClaimSubmissionPayload AdditionalClaimDetailsDto { get; set; }

            /// <summary>
            /// Gets or sets the base claim request.
            /// </summary>
            public ModalityBase BaseClaimRequest { get; set; }

            /// <summary>
            /// Gets or sets the membership ID.
            /// </summary>
            public long? MembershipId { get; set; }

            /// <summary>
            /// Gets or sets the suffix.
            /// </summary>
            public int? Suffix { get; set; }

            /// <summary>
            /// Gets or sets the claim flow type.
            /// </summary>
            public ClaimFlowType ClaimFlowType { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the submission has been cancelled.
            /// </summary>
            public bool IsCancelled { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the local cancel notification has been shown.
            /// </summary>
            public bool IsLocalNotificationShown { get; set; }

            /// <summary>
            /// Gets or sets the retry interval count.
            /// </summary>
            public int RetryIntervalCount { get; set; }

            /// <summary>
            /// Gets or sets the retry exceeded date.
            /// </summary>
            public DateTime RetryExceededDate { get; set; }
        }
    }
}
