/*
 * Records push-notification delivery and open events that arrive as background jobs. Job payloads
 * are JSON JobMessage strings. Background runs count as received and foreground runs as opened,
 * and both go through one private method that posts a status entry to the push notification API
 * and then logs an analytics event. A public overload builds the same JobMessage from notification
 * data, so callers can log directly. The error callbacks choose retry or discard using a failure
 * counter shared by every job on the handler instance, and two small helper types check for a
 * stored token and serialize a record to JSON.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.PushNotifications;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Newtonsoft.Json;

namespace App.Claims
{
    using System.Threading;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;

    /// <summary>
    /// Only a protected constructor exists, so only a derived type can build it. The key store is
    /// resolved when IsStoredValuePresentAsync first runs, not at construction.
    /// </summary>
    internal class StoredValueChecker
    {
        private readonly Lazy<ISecureKeyStore> secureKeyStoreLazy;

        protected StoredValueChecker(
            Lazy<ISecureKeyStore> secureKeyStoreLazy)
        {
            this.secureKeyStoreLazy = secureKeyStoreLazy;
        }

        protected async Task<bool> IsStoredValuePresentAsync()
        {
            // The token is read under a fixed key. Null and empty both count as absent, so the
            // result is true only for a non-empty token.
            var userAccessToken =
                await this.secureKeyStoreLazy.Value.GetStringAsync(SecureKeyStoreConstants.MedicalHistoryAccessTokenKey);

            return !string.IsNullOrEmpty(userAccessToken);
        }
    }

    internal sealed class DiagnosticRecord
    {
        public string CorrelationId { get; set; }

        public string CategoryTag { get; set; }

        public string Action { get; set; }

        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Serializes every public property with Newtonsoft defaults, so CreatedAt is written in
        /// ISO 8601 form and null strings appear as null.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    internal sealed class PushJobHandler : JobHandlerBase, IBackgroundJobHandler
    {
        private const string StatusHubAppInstallTag = "appInstallTag";
        private const string StatusHubPlatform = "platform";

        private const string BackgroundNotificationReceivedSource = "NotificationReceivedOnDevice";
        private const string BackgroundNotificationReceivedGarvaRelSdk = "NotificationReceivedByUser";

        private const string ForegroundNotificationReceivedSource = "NotificationOpenedOnDevice";
        private const string ForegroundNotificationReceivedGarvaRelSdk = "NotificationOpenedByUser";

        private const string GarvaRelAppTag = "garvaRel";

        /// <summary>
        /// Shared by every job this instance handles rather than kept per job. Only
        /// CheckFallbackRetryAsync changes it, and only upward.
        /// </summary>
        private int failingRetriesCount;

        private readonly Lazy<IAppLifetimeSharedKeystore> appLifetimeSharedKeystore;
        private readonly Lazy<IPushNotificationApi> pushNotificationApi;
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
        private readonly Lazy<ILogoutService> logoutService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<ILoggingService> loggingService;

        /// <summary>
        /// Only the lazy wrappers are stored here. No dependency is resolved until a job first uses
        /// it.
        /// </summary>
        public PushJobHandler(
            Lazy<IAppLifetimeSharedKeystore> appLifetimeSharedKeystore,
            Lazy<IPushNotificationApi> pushNotificationApi,
            Lazy<MembershipService> membershipService,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<ILogoutService> logoutService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ILoggingService> loggingService)
        {
            this.appLifetimeSharedKeystore = appLifetimeSharedKeystore;
            this.pushNotificationApi = pushNotificationApi;
            this.membershipService = membershipService;
            this.deviceCapabilities = deviceCapabilities;
            this.logoutService = logoutService;
            this.analyticsTracker = analyticsTracker;
            this.loggingService = loggingService;
        }

        public Type ContainerLookup => typeof(JobHandlerBase);

        /// <summary>
        /// Wraps the id and tag in a JobMessage and takes the current UTC time when none is given.
        /// The private overload then sees the same shape as a deserialized job.
        /// </summary>
        public Task LogToStatusHubAsync(PushNotificationData messageStatus, bool isDataMessage, CancellationToken cancellationToken, DateTime? handledTime = null)
        {
            var job = new JobMessage
            {
                Details = new JobMessageDetails(
                    messageStatus.CorrelationId,
                    messageStatus.CategoryTag,
                    handledTime ?? DateTime.UtcNow),
            };

            return this.LogToStatusHubAsync(job, isDataMessage, cancellationToken);
        }

        /// <summary>
        /// Background runs pass isDataMessage true and are logged as received. The foreground
        /// callback passes false and is logged as opened.
        /// </summary>
        public Task OnBackgroundProcessJobAsync(Guid jobId, string innerWorkData, CancellationToken cancellationToken)
        {
            return this.ProcessInnerWorkDataAsync(innerWorkData, isDataMessage: true, cancellationToken);
        }

        public Task<JobErrorAction> OnBackgroundProcessJobErrorAsync(string innerWorkData, CancellationToken cancellationToken)
        {
            return this.CheckFallbackRetryAsync(innerWorkData);
        }

        public Task OnForegroundProcessJobAsync(Guid jobId, string innerWorkData, CancellationToken cancellationToken)
        {
            return this.ProcessInnerWorkDataAsync(innerWorkData, isDataMessage: false, cancellationToken);
        }

        public Task<JobErrorAction> OnForegroundProcessJobErrorAsync(string innerWorkData, CancellationToken cancellationToken)
        {
            return this.CheckFallbackRetryAsync(innerWorkData);
        }

        /// <summary>
        /// Empty payloads and JSON that deserializes to null retry without touching the counter.
        /// Otherwise counts 0 to 9 retry and add one, so the tenth failure still retries and the
        /// eleventh and every later one returns Discard. Malformed JSON makes DeserializeObject
        /// throw from this method itself, because it is not async.
        /// </summary>
        private Task<JobErrorAction> CheckFallbackRetryAsync(string innerWorkData)
        {
            if (string.IsNullOrEmpty(innerWorkData))
            {
                return Task.FromResult(JobErrorAction.Retry);
            }

            var deserializedJob = JsonConvert.DeserializeObject<JobMessage>(innerWorkData);
            if (deserializedJob == null)
            {
                return Task.FromResult(JobErrorAction.Retry);
            }

            if (this.failingRetriesCount >= 10)
            {
                return Task.FromResult(JobErrorAction.Discard);
            }

            this.failingRetriesCount++;
            return Task.FromResult(JobErrorAction.Retry);
        }

        /// <summary>
        /// Has the same early exits as the error path, but here they end as completed tasks. A
        /// valid JobMessage goes on to the private overload.
        /// </summary>
        private Task ProcessInnerWorkDataAsync(string innerWorkData, bool isDataMessage, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(innerWorkData))
            {
                return Task.CompletedTask;
            }

            var job = JsonConvert.DeserializeObject<JobMessage>(innerWorkData);
            if (job == null)
            {
                return Task.CompletedTask;
            }

            return this.LogToStatusHubAsync(job, isDataMessage, cancellationToken);
        }

        private async Task LogToStatusHubAsync(JobMessage message, bool isDataMessage, CancellationToken cancellationToken)
        {
            try
            {
                // Both ids are unwrapped with .Value in the API call, so they must be present.
                // Without them, or without a message, nothing is sent and no analytics event is
                // logged.
                if (this.membershipService.Value.Membership.MembershipId == null
                    || this.membershipService.Value.Membership.LoggedInPerson.Suffix == null
                    || message == null)
                {
                    return;
                }

                // Cancellation is checked only here, before any work. The API call below passes
                // CancellationToken.None, so after this point the token cannot cut the update
                // short.
                cancellationToken.ThrowIfCancellationRequested();

                var sourceEvent = isDataMessage
                    ? PushJobHandler.BackgroundNotificationReceivedSource
                    : PushJobHandler.ForegroundNotificationReceivedSource;

                var statusDetail = isDataMessage
                    ? PushJobHandler.BackgroundNotificationReceivedGarvaRelSdk
                    : PushJobHandler.ForegroundNotificationReceivedGarvaRelSdk;

                var messageId = message.Details?.CorrelationId;
                var messageCategoryTag = message.Details?.CategoryTag;

                // Fetched on every call. A missing value still goes into the dictionary, because
                // Dictionary allows null values.
                var appInstallTag = await this.appLifetimeSharedKeystore.Value.GetStringAsync(
                        StatusHubDataIdentifier.AppInstallTag)
                    .ConfigureAwait(false);

                var data = new Dictionary<string, string>
                {
                    { StatusHubDataIdentifier.AppInstallTag, appInstallTag },
                    { StatusHubPlatform, this.deviceCapabilities.Value.Platform.ToString() },
                };

                // A job processed later keeps the time stored in its payload. Only a payload
                // without one gets the current UTC time.
                var handledTime = message.Details?.HandledTime ?? DateTime.UtcNow;

                var messageStatus = new ServiceResponse
                {
                    MessageCorrelationId = messageId,
                    Action = sourceEvent,
                    MessageCategoryTag = messageCategoryTag,
                    Result = Result.OK.ToString(),
                    StatusDetail = statusDetail,
                    CreatedDateTime = handledTime,
                    MobileAppName = PushJobHandler.GarvaRelAppTag,
                    Description = string.Empty,
                    Data = data,
                };

                await this.pushNotificationApi.Value.UpdateStatusHubAsync(this.membershipService.Value.Membership.MembershipId.Value, this.membershipService.Value.Membership.LoggedInPerson.Suffix.Value, messageStatus, CancellationToken.None)
                    .ConfigureAwait(false);

                // Runs only after the status update completes. If the update throws, control jumps
                // to the general catch and no analytics event is recorded.
                await this.RecordLogEvent(message, isDataMessage).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // Do nothing
            }
            catch (Exception e)
            {
                // Other failures are logged and swallowed, so the task returned to the job
                // callbacks completes without a fault.
                await this.loggingService.Value.LogHandledExceptionAsync(e).ConfigureAwait(false);
            }
        }

        private Task RecordLogEvent(
            JobMessage jobParameters,
            bool isFromBackground)
        {
            // A missing message or tag becomes an empty string, so the analytics values are never
            // null.
            var messageCategoryTag = jobParameters?.Details?.CategoryTag ?? string.Empty;

            // Example: tag "garvaRel" maps to the shared GarvaRelAppPlacement value, tag "claims"
            // passes through as "claims", and a missing tag gives an empty placement.
            var placement = messageCategoryTag == PushJobHandler.GarvaRelAppTag
                ? AnalyticsEvents.GarvaRelAppPlacement
                : messageCategoryTag;

            var notificationTagData = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AnalyticsEvents.MessageIdKey, jobParameters?.Details?.CorrelationId ?? string.Empty),
                new KeyValuePair<string, string>(AnalyticsEvents.PlacementKey, placement),
            };

            // isFromBackground receives isDataMessage, so background runs log
            // PushNotificationReceived and foreground runs log PushNotificationOpened.
            this.analyticsTracker.Value.LogEvent(
                isFromBackground
                    ? AnalyticsEvents.PushNotificationReceived
                    : AnalyticsEvents.PushNotificationOpened,
                notificationTagData,
                false,
                false,
                null);

            // The tracker call is synchronous, so the task is already complete when it is
            // returned.
            return Task.CompletedTask;
        }
    }
}
