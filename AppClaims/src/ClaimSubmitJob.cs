/*
 * Drains a local queue of pending claims and posts each one to the claim or OSHC API, picking the
 * endpoint from the claim's flow type. ProcessJobAsync pops claims one at a time, raises each
 * claim's attempt count and passes it to SubmitClaimAsync. SubmitClaimAsync drops claims long past
 * their failure date, marks claims over the attempt limit as failed, and sends the rest. A
 * ClaimEnvelope or ClaimResponse reply removes the claim and broadcasts the result; any other
 * reply pushes the claim back with a retry time one hour ahead. Each run ends by queuing this job
 * again if claims remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;

namespace App.Claims
{
    internal sealed partial class ClaimSubmitJob : ClaimQueueItem, IBackgroundJobHandler
    {
        private const string MaxAttemptsExceededMessage = "Status changed to 'Failed to submit' as the claim exceeded maximum attempts";
        private const string IncorrectResponseMessage = "Claim submission failed because of incorrect response";
        /// <summary>
        /// Each dependency is wrapped in Lazy, so a service is resolved only when a step first
        /// reads its Value; a run that finds the queue empty touches only the upload queue.
        /// </summary>
        private readonly System.Lazy<IClaimUploadQueue> claimUploadQueue;
        private readonly System.Lazy<IJobQueue> jobQueue;
        private readonly System.Lazy<IClaimApi> claimApi;
        private readonly System.Lazy<IOshcApi> oshcApi;
        private readonly System.Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly System.Lazy<ILocalNotifier> notificationService;
        private readonly System.Lazy<ILoggingService> loggingService;
        private readonly System.Lazy<IExtrasUsageService> extrasUsageService;
        private readonly System.Lazy<IClaimsCache> claimsCache;
        private readonly System.Lazy<ISharedMessenger> messenger;
        public ClaimSubmitJob(System.Lazy<IClaimUploadQueue> claimUploadQueue, System.Lazy<IJobQueue> jobQueue, System.Lazy<IClaimApi> claimApi, System.Lazy<IOshcApi> oshcApi, System.Lazy<ILocalNotifier> notificationService, System.Lazy<IAnalyticsTracker> analyticsTracker, System.Lazy<ILoggingService> loggingService, System.Lazy<IExtrasUsageService> extrasUsageService, System.Lazy<IClaimsCache> claimsCache, System.Lazy<ISharedMessenger> messenger)
        {
            this.claimUploadQueue = claimUploadQueue;
            this.jobQueue = jobQueue;
            this.claimApi = claimApi;
            this.oshcApi = oshcApi;
            this.analyticsTracker = analyticsTracker;
            this.notificationService = notificationService;
            this.loggingService = loggingService;
            this.extrasUsageService = extrasUsageService;
            this.claimsCache = claimsCache;
            this.messenger = messenger;
        }

        /// <summary>
        /// Reports the base type ClaimQueueItem, not ClaimSubmitJob, as the lookup type.
        /// </summary>
        public Type ContainerLookup
        {
            get
            {
                return typeof(ClaimQueueItem);
            }
        }

        /// <summary>
        /// Background and foreground runs differ only in the flag passed on to PopAsync.
        /// </summary>
        public Task OnBackgroundProcessJobAsync(Guid requestId, string senderName, CancellationToken cancellationToken)
        {
            return this.ProcessJobAsync(requestId, senderName, cancellationToken, false);
        }

        public Task OnForegroundProcessJobAsync(Guid requestId, string senderName, CancellationToken cancellationToken)
        {
            return this.ProcessJobAsync(requestId, senderName, cancellationToken, true);
        }

        /// <summary>
        /// All three error callbacks return Permanent whatever the message; per-claim retries come
        /// from ScheduleRetryAsync pushing the claim back, not from this result.
        /// </summary>
        public Task<JobErrorKind> OnBackgroundProcessJobErrorAsync(string exceptionMessage, CancellationToken cancellationToken)
        {
            return Task.FromResult(JobErrorKind.Permanent);
        }

        public Task<JobErrorKind> OnForegroundProcessJobErrorAsync(string exceptionMessage, CancellationToken cancellationToken)
        {
            return Task.FromResult(JobErrorKind.Permanent);
        }

        private async Task ProcessJobAsync(Guid requestId, string senderName, CancellationToken cancellationToken, bool isForeground = false)
        {
            QueuedClaim2.QueuedClaim request = null;
            string status = string.Empty;

            try
            {
                request = await this.claimUploadQueue.Value.PopAsync(isForeground).ConfigureAwait(false);

                while (request != null)
                {
                    // The count is raised before SubmitClaimAsync, so the first pass sees 1
                    // (IsFirstAttempt) and the limit checks see the new value; a claim popped with
                    // 168 becomes 169 and reads as failed.
                    request.RetryIntervalCount++;
                    status = this.GetStatusText(request);

                    await this.SubmitClaimAsync(request, status, cancellationToken).ConfigureAwait(false);

                    // Clearing the reference before the next pop means a failing PopAsync leaves
                    // it null, so the catch block does not reschedule a claim that was already
                    // handled.
                    request = null;

                    request = await this.claimUploadQueue.Value.PopAsync(isForeground).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // If the failure happened in a pop, the first or a later one, request is null and
                // nothing is rescheduled. In every case the exception is rethrown, and the error
                // handlers report it as Permanent.
                if (request != null)
                {
                    // A claim whose submission threw is pushed back an hour ahead before the error
                    // is logged and rethrown.
                    await this.ScheduleRetryAsync(request).ConfigureAwait(false);

                    if (!string.IsNullOrEmpty(request.BaseClaimRequest?.ModalityTitle))
                    {
                        this.LogClaimEvent(request.BaseClaimRequest.ModalityTitle, status, ex.Message);
                    }

                    await this.loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);

                    // Retry and failure paths send OptionedMessage with null detail and null
                    // response; only the success paths carry reply data.
                    this.messenger.Value.Send(new OptionedMessage(this, null, null));
                }

                throw;
            }
            finally
            {
                // The finally block runs after the rethrow too, so leftover claims still get the
                // job queued again.
                await this.RequeueIfPendingAsync(requestId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Casts BaseClaimRequest to the type each endpoint takes, so a mismatched concrete type
        /// throws InvalidCastException into ProcessJobAsync's catch. A null MembershipId or Suffix
        /// is sent as 0. A flow type with no case leaves the response null, which SubmitClaimAsync
        /// treats as a bad reply and reschedules.
        /// </summary>
        private async Task<IRequestIdentified> SendClaimAsync(QueuedClaim2.QueuedClaim request, CancellationToken cancellationToken)
        {
            IRequestIdentified response = null;

            switch (request.ClaimFlowType)
            {
                case ClaimFlowType.Generic:
                    {
                        var model = (GenericClaimRequest)request.BaseClaimRequest;

                        // Every flow except RetailNoReceipts also sends AdditionalClaimDetailsDto
                        // serialized with ToJson.
                        response = await this.claimApi.Value.PostGenericClaimAsync(model, request.MembershipId ?? 0, request.Suffix ?? 0, request.AdditionalClaimDetailsDto.ToJson(), cancellationToken).ConfigureAwait(false);

                        break;
                    }

                case ClaimFlowType.OshcMedicalProvider:
                    {
                        response = await this.claimApi.Value.PostMedicalDoctorClaimAsync((MedicalDoctorClaimRequest)request.BaseClaimRequest, request.MembershipId ?? 0, request.Suffix ?? 0, request.AdditionalClaimDetailsDto.ToJson(), cancellationToken).ConfigureAwait(false);

                        break;
                    }

                case ClaimFlowType.OshcOther:
                    {
                        var model = (OshcClaimRequest)request.BaseClaimRequest;

                        response = await this.oshcApi.Value.PostOshcClaimAsync(request.MembershipId ?? 0, request.Suffix ?? 0, model, request.AdditionalClaimDetailsDto.ToJson(), cancellationToken).ConfigureAwait(false);

                        break;
                    }

                // These three retail flows share one endpoint; RetailOrthodontic uses the same
                // request type but its own endpoint.
                case ClaimFlowType.RetailStandard:
                case ClaimFlowType.RetailDental:
                case ClaimFlowType.Pharmacy:
                    {
                        response = await this.claimApi.Value.PostClaimWithReceiptsAsync((RetailClaimRequestWithReceipts)request.BaseClaimRequest, request.MembershipId ?? 0, request.Suffix ?? 0, request.AdditionalClaimDetailsDto.ToJson(), cancellationToken).ConfigureAwait(false);

                        break;
                    }

                case ClaimFlowType.RetailOrthodontic:
                    {
                        response = await this.claimApi.Value.PostOrthodonticClaimWithReceiptsAsync((RetailClaimRequestWithReceipts)request.BaseClaimRequest, request.MembershipId ?? 0, request.Suffix ?? 0, request.AdditionalClaimDetailsDto.ToJson(), cancellationToken).ConfigureAwait(false);

                        break;
                    }

                case ClaimFlowType.RetailNoReceipts:
                    {
                        response = await this.claimApi.Value.PostClaimAsync((RetailClaimRequest)request.BaseClaimRequest, request.MembershipId ?? 0, request.Suffix ?? 0, cancellationToken).ConfigureAwait(false);

                        break;
                    }
            }

            return response;
        }

        /// <summary>
        /// Starts from the membership category pairs and adds modality and status. A non-empty
        /// error message picks the ClaimSubmitFailed event and adds the message; otherwise
        /// ClaimSubmitted is logged.
        /// </summary>
        private void LogClaimEvent(string modalityTitle, string claimResult, string errorMessage = null)
        {
            var membershipCategoryData = this.analyticsTracker.Value.MembershipCategoryData();

            membershipCategoryData.Add(new KeyValuePair<string, string>(AnalyticsEvents.ClaimModality, modalityTitle));
            membershipCategoryData.Add(new KeyValuePair<string, string>(AnalyticsEvents.ClaimStatus, claimResult));

            if (string.IsNullOrEmpty(errorMessage))
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimSubmitted, membershipCategoryData, false, false, null);
            }
            else
            {
                membershipCategoryData.Add(new KeyValuePair<string, string>(AnalyticsEvents.ErrorMessage, errorMessage));
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimSubmitFailed, membershipCategoryData, false, false, null);
            }
        }

        public Task<JobErrorKind> HandleJobErrorAsync(string problemMessage, CancellationToken cancellationToken)
        {
            return Task.FromResult(JobErrorKind.Permanent);
        }

        /// <summary>
        /// A reply without a body leaves the claims cache unchanged.
        /// </summary>
        private async Task UpdateCombinedCacheAsync(ClaimHeader claimResponse)
        {
            if (claimResponse == null)
            {
                return;
            }

            await this.claimsCache.Value.UpdateCacheWithCombinedClaimAsync(claimResponse).ConfigureAwait(false);
        }

        /// <summary>
        /// Invalidates usage for each distinct suffix among the returned items; items with suffixes
        /// 1, 1 and 2 invalidate {1, 2}. No items, or an empty list, means no call.
        /// </summary>
        private async Task InvalidateUsageAsync(ClaimHeader claimResponse)
        {
            if (claimResponse?.Items == null)
            {
                return;
            }

            var suffixes = claimResponse.Items.Select(t => t.Suffix).Distinct();

            if (suffixes == null || !suffixes.Any())
            {
                return;
            }

            await this.extrasUsageService.Value.InvalidateAsync(suffixes).ConfigureAwait(false);
        }

        /// <summary>
        /// An empty queue ends here. Otherwise the current job entry is removed by requestId and
        /// this handler is queued again, so remaining claims get another run.
        /// </summary>
        private async Task RequeueIfPendingAsync(Guid requestId)
        {
            var peek = await this.claimUploadQueue.Value.PeekAsync().ConfigureAwait(false);

            if (peek == null)
            {
                return;
            }

            await this.jobQueue.Value.RemoveAsync(requestId).ConfigureAwait(false);

            await this.jobQueue.Value.QueueAsync(this, null).ConfigureAwait(false);
        }

        /// <summary>
        /// The claim is removed and pushed again so its queue entry carries the new dates; 3600
        /// seconds puts the next try one hour after now, both in UTC.
        /// </summary>
        private async Task ScheduleRetryAsync(QueuedClaim2.QueuedClaim request)
        {
            await this.claimUploadQueue.Value.RemoveAsync(request).ConfigureAwait(false);

            request.NextRetryDate = DateTime.UtcNow.AddSeconds(3600);
            request.LastAttemptDate = DateTime.UtcNow;

            await this.claimUploadQueue.Value.PushAsync(request).ConfigureAwait(false);
        }

        /// <summary>
        /// IsLocalNotificationShown makes the failure notification and analytics event happen once
        /// per claim, and cancelled claims skip them. Setting RetryExceededDate starts the 504-hour
        /// clock that SubmitClaimAsync uses to drop the claim, while ScheduleRetryAsync keeps it
        /// queued until then.
        /// </summary>
        private async Task MarkFailedAsync(QueuedClaim2.QueuedClaim request)
        {
            if (request.IsLocalNotificationShown || request.IsCancelled)
            {
                return;
            }

            request.RetryExceededDate = DateTime.UtcNow;
            request.IsLocalNotificationShown = true;

            await this.ScheduleRetryAsync(request).ConfigureAwait(false);

            await this.notificationService.Value.PublishFailedLocalNotificationAsync(request.RequestDateTimeOffset).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(request.BaseClaimRequest?.ModalityTitle))
            {
                this.LogClaimEvent(request.BaseClaimRequest.ModalityTitle, ResourceStrings.GetString(44172));
            }

            this.messenger.Value.Send(new OptionedMessage(this, null, null));
        }

        /// <summary>
        /// The checks run in order: drop expired failures, stop claims over the attempt limit, skip
        /// cancelled claims, then send.
        /// </summary>
        private async Task SubmitClaimAsync(QueuedClaim2.QueuedClaim request, string status, CancellationToken cancellationToken)
        {
            // MinValue means the claim was never marked failed. 504 hours is 21 days, so a claim
            // marked failed 22 days ago is removed with no further send.
            if (request.RetryExceededDate != DateTime.MinValue && request.RetryExceededDate < DateTime.UtcNow.AddHours(-504))
            {
                await this.claimUploadQueue.Value.RemoveAsync(request).ConfigureAwait(false);

                this.messenger.Value.Send(new OptionedMessage(this, null, null));
                return;
            }

            // 168 attempts an hour apart span about a week. After the first MarkFailedAsync call
            // the flag is set, so later calls return without rescheduling or notifying.
            if (request.RetryIntervalCount > 168)
            {
                await this.MarkFailedAsync(request).ConfigureAwait(false);
                return;
            }

            // A cancelled claim stays in the queue untouched and is not sent.
            if (request.IsCancelled)
            {
                return;
            }

            var response = await this.SendClaimAsync(request, cancellationToken);

            // The claim is removed before anything else, so a later exception in this block is
            // logged but does not bring the claim back for another try. Usage invalidation and
            // cache update run together at the end.
            if (response is ClaimEnvelope claimResponse)
            {
                try
                {
                    await this.claimUploadQueue.Value.RemoveAsync(request).ConfigureAwait(false);

                    response.RequestId = request.RequestId;

                    await this.NotifyClaimResultAsync(request, claimResponse.RawClaimResponseStatus?.ClaimResult).ConfigureAwait(false);

                    // Listeners get a ClaimDetail copied from the body when one exists, or null
                    // otherwise, plus the raw response.
                    this.messenger.Value.Send(new OptionedMessage(this, claimResponse.RawClaimResponseBody is { } body ? ClaimDetail.CopyFrom(body) : null, response));

                    if (!string.IsNullOrEmpty(request.BaseClaimRequest?.ModalityTitle))
                    {
                        this.LogClaimEvent(request.BaseClaimRequest.ModalityTitle, claimResponse.RawClaimResponseStatus?.ClaimResult.ToString());
                    }

                    await Task.WhenAll(
                        this.InvalidateUsageAsync(claimResponse.RawClaimResponseBody),
                        this.UpdateCombinedCacheAsync(claimResponse.RawClaimResponseBody)
                    ).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                }
            }
            else if (response is ClaimResponse oshcResponse)
            {
                try
                {
                    await this.claimUploadQueue.Value.RemoveAsync(request).ConfigureAwait(false);

                    response.RequestId = request.RequestId;

                    this.messenger.Value.Send(new OptionedMessage(this, null, oshcResponse));

                    if (!string.IsNullOrEmpty(request.BaseClaimRequest?.ModalityTitle))
                    {
                        this.LogClaimEvent(request.BaseClaimRequest.ModalityTitle, oshcResponse.MemberEmailResponse.Status.ToString());
                    }
                }
                catch (Exception ex)
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                }
            }
            else
            {
                // Any other reply, including null, retries in an hour and logs a failure with the
                // status text from GetStatusText.
                await this.ScheduleRetryAsync(request).ConfigureAwait(false);

                if (!string.IsNullOrEmpty(request.BaseClaimRequest?.ModalityTitle))
                {
                    this.LogClaimEvent(request.BaseClaimRequest.ModalityTitle, status, ResourceStrings.GetString(41133));
                }

                this.messenger.Value.Send(new OptionedMessage(this, null, null));
            }
        }

        /// <summary>
        /// True only on a claim's first pop, since ProcessJobAsync raises the count from 0 to 1
        /// before submitting.
        /// </summary>
        private bool IsFirstAttempt(QueuedClaim2.QueuedClaim request)
        {
            return request.RetryIntervalCount == 1;
        }

        /// <summary>
        /// Nothing happens when the result maps to an empty title or message. A first-attempt
        /// result is only logged; later attempts also publish a local notification.
        /// </summary>
        private async Task NotifyClaimResultAsync(QueuedClaim2.QueuedClaim request, ClaimResult claimResult)
        {
            ClaimErrorMessages.GetErrorMessages(claimResult, out var title, out var message);

            if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(message))
            {
                return;
            }

            if (!this.IsFirstAttempt(request))
            {
                await this.notificationService.Value.PublishLocalNotificationAsync(message, title).ConfigureAwait(false);
            }

            if (!string.IsNullOrEmpty(request.BaseClaimRequest?.ModalityTitle))
            {
                this.LogClaimEvent(request.BaseClaimRequest.ModalityTitle, message);
            }
        }

        /// <summary>
        /// Weekly maps to submitting, Monthly to failed and Yearly to cancelled; any other value
        /// returns the empty string.
        /// </summary>
        private string GetStatusText(QueuedClaim2.QueuedClaim request)
        {
            var claimStatus = string.Empty;

            switch (this.GetReminderInterval(request))
            {
                case ReminderInterval.Weekly:
                    {
                        claimStatus = AppResources.ClaimSubmitting;
                        break;
                    }

                case ReminderInterval.Monthly:
                    {
                        claimStatus = AppResources.ClaimFailed;
                        break;
                    }

                case ReminderInterval.Yearly:
                    {
                        claimStatus = AppResources.ClaimCancelled;
                        break;
                    }
            }

            return claimStatus;
        }

        /// <summary>
        /// Cancellation wins over the attempt count: a cancelled claim with count 200 gives Yearly,
        /// an uncancelled one Monthly, and 168 or fewer gives Weekly.
        /// </summary>
        private ReminderInterval GetReminderInterval(QueuedClaim2.QueuedClaim request)
        {
            var retryStatus = request.RetryIntervalCount > 168
                ? ReminderInterval.Monthly
                : ReminderInterval.Weekly;

            return request.IsCancelled
                ? ReminderInterval.Yearly
                : retryStatus;
        }
    }
}
