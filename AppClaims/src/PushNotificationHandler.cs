/*
 * Records push-notification receipt and open events for the signed-in membership. Each event is
 * posted as a status record through the push notification API and then logged as an analytics
 * event. Events arrive either directly through LogToStatusHubAsync, which wraps a PushPayload into
 * an EntryPair, or as queued background or foreground jobs whose JSON ProcessJob deserializes into
 * an EntryPair. Both paths meet in LogToStatusHub, which needs a membership id and suffix and
 * reads the install tag and session identifier before posting. Each service is held in a Lazy and
 * is resolved only when its Value is first read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.PushNotifications;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// The PushNotificationHandler class.
    /// </summary>
    internal sealed class PushNotificationHandler : IStatusHubLogger, IBackgroundJobHandler
    {
        /// <summary>
        /// Serves both as the preference key the install tag is read from and as that value's key
        /// in the status record's Data dictionary.
        /// </summary>
        private const string AppInstallTag = "appInstallTag";
        private const string Platform = "platform";

        /// <summary>
        /// The OnDevice pair fills the status Action and the ByUser pair fills StatusDetail;
        /// LogToStatusHub picks one of each depending on whether the event is an open or a receipt.
        /// </summary>
        private const string NotificationReceivedOnDevice = "NotificationReceivedOnDevice";
        private const string NotificationReceivedByUser = "NotificationReceivedByUser";
        private const string NotificationOpenedOnDevice = "NotificationOpenedOnDevice";
        private const string NotificationOpenedByUser = "NotificationOpenedByUser";

        /// <summary>
        /// The AppInstallTagService
        /// </summary>
        private readonly Lazy<FallbackStoreFactory> appInstallTagService;

        /// <summary>
        /// The PushNotificationApi
        /// </summary>
        private readonly Lazy<IPushNotificationApi> pushNotificationApi;

        /// <summary>
        /// The MembershipService
        /// </summary>
        private readonly Lazy<IMembershipSession> membershipService;

        /// <summary>
        /// The DeviceService
        /// </summary>
        private readonly Lazy<IDeviceService> deviceService;

        /// <summary>
        /// The AppInfoService
        /// </summary>
        private readonly Lazy<ISessionService> appInfoService;

        /// <summary>
        /// The SessionManager
        /// </summary>
        private readonly Lazy<IAnalyticsService> sessionManager;

        /// <summary>
        /// The AppExceptionLoggerService
        /// </summary>
        private readonly Lazy<IExceptionLogger> appExceptionLoggerService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PushNotificationHandler"/> class.
        /// </summary>
        /// <param name="appInstallTagService">The appInstallTagService<see cref="Lazy{FallbackStoreFactory}"/></param>
        /// <param name="pushNotificationApi">The pushNotificationApi<see cref="Lazy{IPushNotificationApi}"/></param>
        /// <param name="membershipService">The membershipService<see cref="Lazy{IMembershipSession}"/></param>
        /// <param name="deviceService">The deviceService<see cref="Lazy{IDeviceService}"/></param>
        /// <param name="appInfoService">The appInfoService<see cref="Lazy{ISessionService}"/></param>
        /// <param name="sessionManager">The sessionManager<see cref="Lazy{IAnalyticsService}"/></param>
        /// <param name="appExceptionLoggerService">The appExceptionLoggerService<see cref="Lazy{IExceptionLogger}"/></param>
        public PushNotificationHandler(
            Lazy<FallbackStoreFactory> appInstallTagService,
            Lazy<IPushNotificationApi> pushNotificationApi,
            Lazy<IMembershipSession> membershipService,
            Lazy<IDeviceService> deviceService,
            Lazy<ISessionService> appInfoService,
            Lazy<IAnalyticsService> sessionManager,
            Lazy<IExceptionLogger> appExceptionLoggerService)
        {
            // Only the Lazy wrappers are stored here, so constructing the handler creates none of
            // the services.
            this.appInstallTagService = appInstallTagService;
            this.pushNotificationApi = pushNotificationApi;
            this.membershipService = membershipService;
            this.deviceService = deviceService;
            this.appInfoService = appInfoService;
            this.sessionManager = sessionManager;
            this.appExceptionLoggerService = appExceptionLoggerService;
        }

        /// <inheritdoc/>
        public Type ContainerLookup => typeof(IStatusHubLogger);

        /// <inheritdoc/>
        public Task LogToStatusHubAsync(PushPayload request, bool isReceived, CancellationToken cancellationToken, DateTime? createdDateUtc = default)
        {
            // Only second is set. LogToStatusHub reads its Name as the message correlation id, its
            // Path as the category tag and its Timestamp as the created date, so a missing
            // createdDateUtc is fixed to the current UTC time here.
            var pushNotification = new EntryPair
            {
                second = new PathEntry(
                    request.CorrelationId,
                    request.CategoryTag,
                    createdDateUtc ?? DateTime.UtcNow),
            };
            // Callers pass true for a message received (PushMessagingService) and false for a
            // notification the member opened (MainActivity, HostActivity).
            return this.LogToStatusHub(pushNotification, !isReceived, cancellationToken);
        }

        /// <inheritdoc/>
        public Task OnBackgroundProcessJobAsync(Guid id, string json, CancellationToken cancellationToken)
        {
            // Queued jobs always reach LogToStatusHub with isOpened true, so they are reported as
            // opened notifications.
            return this.ProcessJob(json, cancellationToken);
        }

        /// <inheritdoc/>
        public Task<JobErrorAction> OnBackgroundProcessJobErrorAsync(string json, CancellationToken cancellationToken)
        {
            // Background and foreground job errors share the same decision in ValidateJob.
            return this.ValidateJob(json);
        }

        /// <inheritdoc/>
        public Task OnForegroundProcessJobAsync(Guid id, string json, CancellationToken cancellationToken)
        {
            return this.ProcessJob(json, cancellationToken);
        }

        /// <inheritdoc/>
        public Task<JobErrorAction> OnForegroundProcessJobErrorAsync(string json, CancellationToken cancellationToken)
        {
            return this.ValidateJob(json);
        }

        /// <summary>
        /// The ValidateJob.
        /// </summary>
        /// <param name="json">The json<see cref="string"/>.</param>
        /// <returns>The <see cref="Task{JobErrorAction}"/>.</returns>
        private Task<JobErrorAction> ValidateJob(string json)
        {
            // A null or empty payload asks the job runner to retry the job.
            if (string.IsNullOrEmpty(json))
            {
                return Task.FromResult(JobErrorAction.Retry);
            }

            var request = JsonConvert.DeserializeObject<EntryPair>(json);
            // A payload that parses to an EntryPair is discarded. The JSON literal null
            // deserializes to null and is retried.
            return Task.FromResult(request == null ? JobErrorAction.Retry : JobErrorAction.Discard);
        }

        /// <summary>
        /// The ProcessJob.
        /// </summary>
        /// <param name="json">The json<see cref="string"/>.</param>
        /// <param name="cancellationToken">The cancellationToken<see cref="CancellationToken"/>.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        private Task ProcessJob(string json, CancellationToken cancellationToken)
        {
            // Empty payloads and payloads that deserialize to null complete without logging
            // anything.
            if (string.IsNullOrEmpty(json))
            {
                return Task.CompletedTask;
            }

            var request = JsonConvert.DeserializeObject<EntryPair>(json);

            return request == null
                ? Task.CompletedTask
                : this.LogToStatusHub(request, true, cancellationToken);
        }

        /// <summary>
        /// The LogPushNotificationDataAsync.
        /// </summary>
        /// <param name="pushNotificationRequest">The pushNotificationRequest<see cref="EntryPair"/>.</param>
        /// <param name="isOpened">The isOpened<see cref="bool"/>.</param>
        /// <returns>A <see cref="Task"/>.</returns>
        private async Task LogPushNotificationDataAsync(EntryPair pushNotificationRequest, bool isOpened)
        {
            // The install tag is read from the store again here rather than passed in from
            // LogToStatusHub.
            var installId = await ((IPreferenceStore)this.appInstallTagService.Value).GetStringAsync(AppInstallTag).ConfigureAwait(false);

            // Missing entry data becomes empty strings, so the analytics event always carries
            // these three values keyed by StringTable entries.
            var customData = new List<KeyValuePair<string, string>>
            {
                new (StringTable.Text002, installId),
                new (StringTable.Text359, pushNotificationRequest?.second?.Name ?? string.Empty),
                new (StringTable.Text011, pushNotificationRequest?.second?.Path ?? string.Empty),
            };
            // Only the event name depends on isOpened; the remaining arguments are fixed.
            this.sessionManager.Value.LogEvent(isOpened ? StringTable.Text357 : StringTable.Text358, customData, false, false, null);
        }

        /// <summary>
        /// The LogToStatusHub.
        /// </summary>
        /// <param name="pushNotificationRequest">The pushNotificationRequest<see cref="EntryPair"/>.</param>
        /// <param name="isOpened">The isOpened<see cref="bool"/>.</param>
        /// <param name="cancellationToken">The cancellationToken<see cref="CancellationToken"/>.</param>
        /// <returns>A<see cref="Task"/>.</returns>
        private async Task LogToStatusHub(EntryPair pushNotificationRequest, bool isOpened, CancellationToken cancellationToken)
        {
            // Both values are nullable. If either is missing, or the request is null, the event is
            // dropped silently before the try block, so nothing is reported to the exception
            // logger.
            var membershipId = this.membershipService.Value.Membership.MembershipId;
            var suffix = this.membershipService.Value.Membership.LoggedInPerson.Suffix;

            if (!membershipId.HasValue || !suffix.HasValue || pushNotificationRequest == null)
            {
                return;
            }

            try
            {
                var appInfo = await this.appInfoService.Value.GetSessionAsync(false).ConfigureAwait(false);
                // Cancellation is checked only here, after the session lookup. The resulting
                // OperationCanceledException is swallowed by the catch below without logging.
                cancellationToken.ThrowIfCancellationRequested();

                // Example: LogToStatusHubAsync with isReceived true gives isOpened false, so
                // Action is NotificationReceivedOnDevice and StatusDetail is
                // NotificationReceivedByUser.
                var action = isOpened ? NotificationOpenedOnDevice : NotificationReceivedOnDevice;
                var logMessage = isOpened ? NotificationOpenedByUser : NotificationReceivedByUser;
                // A session without an Identifier yields an empty correlation id instead of
                // failing.
                var correlationId = appInfo?.Identifier != null ? appInfo.Identifier.Value.ToString() : string.Empty;
                var pushNotificationCorrelationId = pushNotificationRequest.second?.Name;
                var messageCategoryTag = pushNotificationRequest.second?.Path;
                var installId = await ((IPreferenceStore)this.appInstallTagService.Value).GetStringAsync(AppInstallTag).ConfigureAwait(false);
                var customData = new Dictionary<string, string>
                {
                    { AppInstallTag, installId },
                    { Platform, this.deviceService.Value.Platform.ToString() },
                };
                // An entry without a timestamp, such as a queued job, is stamped with the time of
                // processing.
                var createDate = pushNotificationRequest.second?.Timestamp ?? DateTime.UtcNow;

                var status = new OperationResult2
                {
                    CorrelationId = correlationId,
                    MessageCorrelationId = pushNotificationCorrelationId,
                    Action = action,
                    MessageCategoryTag = messageCategoryTag,
                    Result = Result.OK.ToString(),
                    StatusDetail = logMessage,
                    CreatedDate = createDate,
                    Description = string.Empty,
                    Data = customData,
                };

                // The update is sent with CancellationToken.None, so the caller's token cannot
                // stop it once it has started.
                await this.pushNotificationApi.Value.UpdateStatusHubAsync(membershipId.GetValueOrDefault(), suffix.GetValueOrDefault(), status, CancellationToken.None).ConfigureAwait(false);

                // This runs only after the status update completes. If the update throws, the
                // analytics event is skipped and control goes to the catch.
                await this.LogPushNotificationDataAsync(pushNotificationRequest, isOpened).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception ex)
            {
                // Any other failure, whether from the session lookup, store read, API call or
                // analytics, is reported as handled and not rethrown. The returned task therefore
                // completes normally for direct callers and the job runner alike.
                await this.appExceptionLoggerService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
        }
    }
}
