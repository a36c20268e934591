/*
 * Drains a queue of pending claims, submitting each to the claim or OSHC API chosen by its flow
 * type and deciding from the response type whether to drop it, notify, or push it back for a later
 * retry. ProcessJobAsync pops claims one by one, bumps each claim's attempt counter and hands it
 * to ProcessClaimAsync. That method checks expiry, attempt limits and cancellation before calling
 * SubmitClaimAsync. Every outcome sends a ContextualRequest through the messenger and most log an
 * analytics event. When a run ends, the finished job is swapped for a freshly queued one while
 * claims remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using CommunityToolkit.Mvvm.Messaging;
namespace App.Claims
{
    /// <summary>
    /// The claim submission background process job.
    /// </summary>
    internal sealed class QueuedClaimJobProcessor : ClaimPushJob, IBackgroundJobHandler
    {
        /// <summary>
        /// Analytics message logged when a claim first passes the attempt limit in
        /// SetExcessAttemptCheckAsync.
        /// </summary>
        private const string FailedSubmissionToastMessage = "Status changed to 'Failed to submit' as the claim exceeded maximum attempts";
        /// <summary>
        /// Analytics message logged when the submission returns neither a ClaimEnvelope nor a
        /// ClaimResponse and the claim is retried.
        /// </summary>
        private const string InvalidClaimResponse = "Claim submission failed because of incorrect response";
        /// <summary>
        /// Queue of the claims themselves: popped, peeked, removed and pushed back by every path in
        /// this class.
        /// </summary>
        private readonly Lazy<IClaimQueue> claimSubmissionBackgroundJobRepository;
        /// <summary>
        /// Job-level queue, used only in RemoveClaimByIdAsync to drop the finished job and enqueue
        /// this handler again.
        /// </summary>
        private readonly Lazy<IPersistentQueue> claimSubmissionBackgroundJobLifetimeManager;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<IOshcApi> oshcApi;
        private readonly Lazy<IAnalyticsService> firebaseService;
        private readonly Lazy<IClaimCache> apiCacheService;
        private readonly Lazy<IExtrasUsageService> extrasUsageService;
        private readonly Lazy<IExceptionLogger> loggingService;
        private readonly Lazy<ILocalNotifier> notificationService;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueuedClaimJobProcessor"/> class.
        /// </summary>
        /// <param name="claimSubmissionBackgroundJobRepository">Input for claimSubmissionBackgroundJobRepository Lazy instance.</param>
        /// <param name="claimSubmissionBackgroundJobLifetimeManager">Input for claimSubmissionBackgroundJobLifetimeManager Lazy instance.</param>
        /// <param name="claimApi">Input for claimApi Lazy instance.</param>
        /// <param name="oshcApi">Input for oshcApi Lazy instance.</param>
        /// <param name="notificationService">Input for notificationService Lazy instance.</param>
        /// <param name="firebaseService">Input for firebaseService Lazy instance.</param>
        /// <param name="loggingService">Input for loggingService Lazy instance.</param>
        /// <param name="extrasUsageService">Input for extrasUsageService Lazy instance.</param>
        /// <param name="apiCacheService">Input for apiCacheService Lazy instance.</param>
        /// <param name="messenger">Input for messenger Lazy instance.</param>
        public QueuedClaimJobProcessor(Lazy<IClaimQueue> claimSubmissionBackgroundJobRepository, Lazy<IPersistentQueue> claimSubmissionBackgroundJobLifetimeManager, Lazy<IClaimApi> claimApi, Lazy<IOshcApi> oshcApi, Lazy<ILocalNotifier> notificationService, Lazy<IAnalyticsService> firebaseService, Lazy<IExceptionLogger> loggingService, Lazy<IExtrasUsageService> extrasUsageService, Lazy<IClaimCache> apiCacheService, Lazy<IMessenger> messenger)
        {
            // Each dependency is Lazy, so nothing is resolved until its Value is first read during
            // processing.
            this.claimSubmissionBackgroundJobRepository = claimSubmissionBackgroundJobRepository;
            this.claimSubmissionBackgroundJobLifetimeManager = claimSubmissionBackgroundJobLifetimeManager;
            this.claimApi = claimApi;
            this.oshcApi = oshcApi;
            this.firebaseService = firebaseService;
            this.apiCacheService = apiCacheService;
            this.extrasUsageService = extrasUsageService;
            this.loggingService = loggingService;
            this.notificationService = notificationService;
            this.messenger = messenger;
        }

        /// <inheritdoc />
        public Type ContainerLookup => typeof(ClaimPushJob);

        /// <inheritdoc />
        public Task OnBackgroundProcessJobAsync(Guid groupId, string jobId, CancellationToken token)
        {
            // Background and foreground runs share one path and differ only in the flag passed
            // through to PopAsync.
            return ProcessJobAsync(groupId, jobId, token);
        }

        /// <inheritdoc />
        public Task OnForegroundProcessJobAsync(Guid groupId, string jobId, CancellationToken token)
        {
            return ProcessJobAsync(groupId, jobId, token, true);
        }

        /// <inheritdoc />
        public Task<JobErrorAction> OnBackgroundProcessJobErrorAsync(string jobId, CancellationToken token)
        {
            // Every error hook in this class returns Discard, so a failed job is not kept; claims
            // needing another try are re-pushed onto the claim queue instead.
            return Task.FromResult(JobErrorAction.Discard);
        }

        /// <inheritdoc />
        public Task<JobErrorAction> OnForegroundProcessJobErrorAsync(string jobId, CancellationToken token)
        {
            return Task.FromResult(JobErrorAction.Discard);
        }

        /// <summary>
        /// Loops until PopAsync returns null, so a single job run may submit many claims in
        /// sequence.
        /// </summary>
        private async Task ProcessJobAsync(Guid groupId, string jobId, CancellationToken token, bool isForegroudJob = false)
        {
            ClaimQueue.QueuedClaim claim = null;
            var statusText = string.Empty;
            try
            {
                try
                {
                    claim = await claimSubmissionBackgroundJobRepository.Value.PopAsync(isForegroudJob).ConfigureAwait(false);
                    while (claim != null)
                    {
                        // The counter is raised before any checks, so a new claim at 0 is seen as
                        // 1 by IsFirstAttempt, and the 169th pop is the first to exceed the limit
                        // of 168.
                        claim.RetryIntervalCount++;
                        statusText = GetStatusText(claim);
                        await ProcessClaimAsync(claim, statusText, token).ConfigureAwait(false);
                        // Clearing the reference means a failure in the following PopAsync does
                        // not reschedule a claim that was already handled.
                        claim = null;
                        claim = await claimSubmissionBackgroundJobRepository.Value.PopAsync(isForegroudJob).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    // A claim is set only if the failure happened while a popped claim was
                    // processed. The claim being processed is pushed back for a retry, and the
                    // claims screen is told to refresh.
                    if (claim != null)
                    {
                        // Rethrown after handling, so the caller still sees the failure; the
                        // finally block runs either way.
                        await ScheduleRetry(claim).ConfigureAwait(false);
                        if (!string.IsNullOrEmpty(claim.BaseClaimRequest?.ModalityTitle))
                        {
                            SaveAnalyticsAfterClaimSubmission(claim.BaseClaimRequest.ModalityTitle, statusText, ex.Message);
                        }

                        await loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                        messenger.Value.Send(new ContextualRequest(this, null, null));
                    }

                    throw;
                }
            }
            finally
            {
                // Receives the job's group id. It runs on success and on failure, so the job is
                // re-queued whenever claims are still waiting.
                await RemoveClaimByIdAsync(groupId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Checks run in a fixed order: an expired give-up window removes the claim, too many
        /// attempts marks it failed, and a cancelled claim is skipped. Only a claim that passes all
        /// three is submitted.
        /// </summary>
        private async Task ProcessClaimAsync(ClaimQueue.QueuedClaim claim, string statusText, CancellationToken token)
        {
            // Remove the claim if it's past its max retry
            if (claim.RetryExceededDate != DateTime.MinValue && claim.RetryExceededDate <
                DateTime.UtcNow.AddHours(-504))
            {
                // 504 hours is 21 days. A claim whose RetryExceededDate was stamped more than 21
                // days ago is dropped for good. MinValue means the limit was never reached, so
                // such claims skip this check.
                await claimSubmissionBackgroundJobRepository.Value.RemoveAsync(claim).ConfigureAwait(false);

                // Need to send a message to re-arrange UI for list of claims
                messenger.Value.Send(new ContextualRequest(this, null, null));

                return;
            }

            // For example, with RetryIntervalCount at 169 the claim is not submitted.
            // SetExcessAttemptCheckAsync stamps it once, and later pops only return here until the
            // 21-day removal above applies.
            if (claim.RetryIntervalCount > 168)
            {
                await SetExcessAttemptCheckAsync(claim).ConfigureAwait(false);
                return;
            }

            if (claim.IsCancelled)
            {
                // A cancelled claim returns without a submission, analytics or a UI message.
                return;
            }

            IRequestTracked claimResponse = await SubmitClaimAsync(claim, token);

            // ClaimEnvelope is treated as the success shape. The claim leaves the queue before
            // anything else, so a later failure in this block cannot cause it to be submitted
            // again.
            if (claimResponse is ClaimEnvelope retailSuccessClaimResponse)
            {
                try
                {
                    await claimSubmissionBackgroundJobRepository.Value.RemoveAsync(claim).ConfigureAwait(false);
                    claimResponse.RequestId = claim.RequestId;
                    // A missing status passes null as the result, leaving HandleClaimResultAsync
                    // to decide whether any title and message exist.
                    await HandleClaimResultAsync(claim, retailSuccessClaimResponse.RawClaimResponseStatus?.ClaimResult).ConfigureAwait(false);

                    messenger.Value.Send(new ContextualRequest(this, retailSuccessClaimResponse.RawClaimResponseBody, claimResponse));
                    if (!string.IsNullOrEmpty(claim.BaseClaimRequest?.ModalityTitle))
                    {
                        SaveAnalyticsAfterClaimSubmission(claim.BaseClaimRequest.ModalityTitle, retailSuccessClaimResponse.RawClaimResponseStatus?.ClaimResult.ToString());
                    }

                    // The usage invalidation and the cache update both read the same response body
                    // and are awaited together.
                    await Task.WhenAll(DeleteLocalClaimResponseAttachments(retailSuccessClaimResponse.RawClaimResponseBody), DeleteLocalClaimResponseBody(retailSuccessClaimResponse.RawClaimResponseBody)).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // Failures after removal are only logged and swallowed, so the outer loop
                    // moves on to the next claim instead of retrying this one.
                    await loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                }
            }
            else if (claimResponse is ClaimResponse retailFailureClaimResponse)
            {
                try
                {
                    await claimSubmissionBackgroundJobRepository.Value.RemoveAsync(claim).ConfigureAwait(false);
                    claimResponse.RequestId = claim.RequestId;
                    messenger.Value.Send(new ContextualRequest(this, null, retailFailureClaimResponse));

                    if (!string.IsNullOrEmpty(claim.BaseClaimRequest?.ModalityTitle))
                    {
                        SaveAnalyticsAfterClaimSubmission(claim.BaseClaimRequest.ModalityTitle, retailFailureClaimResponse.MemberEmailResponse.Status.ToString());
                    }
                }
                catch (Exception ex)
                {
                    await loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                }
            }
            else
            {
                // Reached when the response is null or of another type, including unknown flow
                // types and a null OSHC reply. The claim is pushed back to try again on a later
                // run.
                await ScheduleRetry(claim).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(claim.BaseClaimRequest?.ModalityTitle))
                {
                    SaveAnalyticsAfterClaimSubmission(claim.BaseClaimRequest.ModalityTitle, statusText, InvalidClaimResponse);
                }

                messenger.Value.Send(new ContextualRequest(this, null, null));
            }
        }

        private async Task HandleClaimResultAsync(ClaimQueue.QueuedClaim claim, ClaimResult claimResult)
        {
            // Any claim result without both a title and a message ends here, with no notification
            // and no analytics.
            ClaimErrorMessages.GetErrorMessages(claimResult, out string title, out string message);
            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(message))
            {
                return;
            }

            // No local notification on the first attempt; from the second pop onward a result with
            // error text is also published as a notification.
            if (!IsFirstAttempt(claim))
            {
                await notificationService.Value.PublishLocalNotificationAsync(message, title).ConfigureAwait(false);
            }

            if (!string.IsNullOrEmpty(claim.BaseClaimRequest?.ModalityTitle))
            {
                SaveAnalyticsAfterClaimSubmission(claim.BaseClaimRequest.ModalityTitle, message);
            }
        }

        private bool IsFirstAttempt(ClaimQueue.QueuedClaim claim)
        {
            // True only when this pop is the claim's first, because ProcessJobAsync raises the
            // counter before processing.
            return claim.RetryIntervalCount == 1;
        }

        private async Task RemoveClaimByIdAsync(Guid claimId)
        {
            // If the claim queue is empty, the job is left in place and nothing new is queued.
            var nextClaim = await claimSubmissionBackgroundJobRepository.Value.PeekAsync().ConfigureAwait(false);
            if (nextClaim == null)
            {
                return;
            }

            // Removing before queueing replaces the finished job with one new job for this
            // handler.
            await claimSubmissionBackgroundJobLifetimeManager.Value.RemoveAsync(claimId).ConfigureAwait(false);
            await claimSubmissionBackgroundJobLifetimeManager.Value.QueueAsync(this, null).ConfigureAwait(false);
        }

        private async Task ScheduleRetry(ClaimQueue.QueuedClaim claim)
        {
            // Remove then push stores the claim again with the updated fields below.
            await claimSubmissionBackgroundJobRepository.Value.RemoveAsync(claim).ConfigureAwait(false);
            // DeletedAt is set one hour (3600 seconds) ahead at each retry.
            claim.DeletedAt = DateTime.UtcNow.AddSeconds(3600);
            claim.ModifiedAt = DateTime.UtcNow;
            await claimSubmissionBackgroundJobRepository.Value.PushAsync(claim).ConfigureAwait(false);
        }

        private async Task SetExcessAttemptCheckAsync(ClaimQueue.QueuedClaim claim)
        {
            // Guarantees the failure stamp, notification and analytics happen at most once per
            // claim, and never for a cancelled claim.
            if (claim.IsLocalNotificationShown || claim.IsCancelled)
            {
                return;
            }

            // This timestamp starts the 21-day window checked at the top of ProcessClaimAsync.
            claim.RetryExceededDate = DateTime.UtcNow;
            claim.IsLocalNotificationShown = true;
            // The claim is re-pushed with its flags, so later runs see IsLocalNotificationShown
            // and skip this block.
            await ScheduleRetry(claim).ConfigureAwait(false);
            await notificationService.Value.PublishFailedLocalNotificationAsync(claim.Id).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(claim.BaseClaimRequest?.ModalityTitle))
            {
                SaveAnalyticsAfterClaimSubmission(claim.BaseClaimRequest.ModalityTitle, FailedSubmissionToastMessage);
            }

            messenger.Value.Send(new ContextualRequest(this, null, null));
        }

        private async Task<IRequestTracked> SubmitClaimAsync(ClaimQueue.QueuedClaim claim, CancellationToken token)
        {
            IRequestTracked claimResponse = null;

            // Each case casts BaseClaimRequest to the request type its API expects. A mismatched
            // type throws here, reaching the catch in ProcessJobAsync, which schedules a retry.
            switch (claim.ClaimFlowType)
            {
                case ClaimFlowType.Generic:
                {
                    var request = (GenericClaimRequest)claim.BaseClaimRequest;
                    // A missing membership id or suffix is sent as its type's default value rather
                    // than stopping the call.
                    var response = await claimApi.Value.PostGenericClaimAsync(
                        request,
                        claim.MembershipId.GetValueOrDefault(),
                        claim.Suffix.GetValueOrDefault(),
                        claim.AdditionalClaimDetailsDto.ToFileParts(),
                        token).ConfigureAwait(false);

                    claimResponse = response;
                    break;
                }
                case ClaimFlowType.OshcMedicalProvider:
                {
                    var response = await claimApi.Value.PostMedicalDoctorClaimAsync(
                        (MedicalDoctorClaimRequest)claim.BaseClaimRequest,
                        claim.MembershipId.GetValueOrDefault(),
                        claim.Suffix.GetValueOrDefault(),
                        claim.AdditionalClaimDetailsDto.ToFileParts(),
                        token).ConfigureAwait(false);

                    claimResponse = response;
                    break;
                }
                case ClaimFlowType.OshcOther:
                {
                    var request = (OshcClaimRequest)claim.BaseClaimRequest;
                    var response = await oshcApi.Value.PostOshcClaimAsync(claim.MembershipId.GetValueOrDefault(), claim.Suffix.GetValueOrDefault(), request, claim.AdditionalClaimDetailsDto.ToFileParts(), token).ConfigureAwait(false);
                    // A null OSHC reply leaves claimResponse null, which ProcessClaimAsync treats
                    // as a reply to retry.
                    if (response != null)
                    {
                        claimResponse = response;
                    }

                    break;
                }

                // Standard retail, dental and pharmacy claims share one receipt-upload endpoint.
                case ClaimFlowType.RetailStandard:
                case ClaimFlowType.RetailDental:
                case ClaimFlowType.Pharmacy:
                {
                    var response = await claimApi.Value.PostClaimWithReceiptsAsync(
                        (RetailClaimRequestWithReceipts)claim.BaseClaimRequest,
                        claim.MembershipId.GetValueOrDefault(),
                        claim.Suffix.GetValueOrDefault(),
                        claim.AdditionalClaimDetailsDto.ToFileParts(),
                        token).ConfigureAwait(false);
                    claimResponse = response;
                    break;
                }

                case ClaimFlowType.RetailOrthodontic:
                {
                    var response = await claimApi.Value.PostOrthodonticClaimWithReceiptsAsync(
                        (RetailClaimRequestWithReceipts)claim.BaseClaimRequest,
                        claim.MembershipId.GetValueOrDefault(),
                        claim.Suffix.GetValueOrDefault(),
                        claim.AdditionalClaimDetailsDto.ToFileParts(),
                        token).ConfigureAwait(false);

                    claimResponse = response;
                    break;
                }

                case ClaimFlowType.RetailNoReceipts:
                {
                    // The only flow sent without file parts.
                    var response = await claimApi.Value.PostClaimAsync(
                        (RetailClaimRequest)claim.BaseClaimRequest,
                            claim.MembershipId.GetValueOrDefault(),
                            claim.Suffix.GetValueOrDefault(),
                            token).ConfigureAwait(false);
                    claimResponse = response;
                    break;
                }

                default:
                {
                    // An unlisted flow type returns null, so the claim goes down the retry path.
                    break;
                }
            }

            return claimResponse;
        }

        private void SaveAnalyticsAfterClaimSubmission(string modalityTitle, string result, string message = null)
        {
            // The list starts from the membership category items, then gets the modality title and
            // result.
            List<KeyValuePair<string, string>> postAnalyticsItems = firebaseService.Value.MembershipCategoryData();
            postAnalyticsItems.Add(new KeyValuePair<string, string>(StringTable.Text021, modalityTitle));
            postAnalyticsItems.Add(new KeyValuePair<string, string>(StringTable.Text085, result));
            // The event name depends on whether a message is given. With a message, a third item
            // is added and the second event name is used.
            if (string.IsNullOrEmpty(message))
            {
                firebaseService.Value.LogEvent(StringTable.Text139, postAnalyticsItems, false, false);
            }
            else
            {
                postAnalyticsItems.Add(new KeyValuePair<string, string>(StringTable.Text014, message));
                firebaseService.Value.LogEvent(StringTable.Text140, postAnalyticsItems, false, false);
            }
        }

        /// <inheritdoc />
        public Task<JobErrorAction> ResolveJobErrorAsync(string jobId, CancellationToken token)
        {
            return Task.FromResult(JobErrorAction.Discard);
        }

        private async Task DeleteLocalClaimResponseAttachments(ClaimHeader claimResponse)
        {
            if (claimResponse?.Items == null)
            {
                return;
            }

            // Collects each distinct Suffix from the response items; only these are passed for
            // invalidation.
            var distinctLast7DigitsClaimIdResponse = claimResponse.Items.Select(item => item.Suffix).Distinct();

            if (distinctLast7DigitsClaimIdResponse == null || !distinctLast7DigitsClaimIdResponse.Any())
            {
                // No items or no suffixes means there is nothing to invalidate.
                return;
            }

            await extrasUsageService.Value.InvalidateAsync(distinctLast7DigitsClaimIdResponse).ConfigureAwait(false);
        }

        private async Task DeleteLocalClaimResponseBody(ClaimHeader claimResponse)
        {
            if (claimResponse == null)
            {
                return;
            }

            // Merges the returned claim header into the claim cache; a null body skips this.
            await apiCacheService.Value.UpdateCacheWithCombinedClaimAsync(claimResponse).ConfigureAwait(false);
        }

        private string GetStatusText(ClaimQueue.QueuedClaim claim)
        {
            // A cancelled claim maps to the Completed stage, whose text is the cancelled string.
            switch (GetClaimStage(claim))
            {
                case ClaimStage.Submitted:
                    return AppResources.ClaimSubmitting;
                case ClaimStage.Failed:
                    return AppResources.ClaimFailed;
                case ClaimStage.Completed:
                    return AppResources.ClaimCancelled;
                default:
                    return string.Empty;
            }
        }

        private ClaimStage GetClaimStage(ClaimQueue.QueuedClaim claim)
        {
            // For example, a claim at 170 attempts that is not cancelled is Failed; at 168 or
            // below it is Submitted. Cancellation overrides both.
            var stage = claim.RetryIntervalCount > 168 ? ClaimStage.Failed : ClaimStage.Submitted;
            if (!claim.IsCancelled)
            {
                return stage;
            }

            return ClaimStage.Completed;
        }
    }
}
