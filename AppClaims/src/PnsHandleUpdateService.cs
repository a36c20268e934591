/*
 * Writes the push-notification handle hash and installations tag into app storage at most once per
 * calendar day, and falls back to a queued background job when that write does not succeed.
 * RefreshDateAsync checks three conditions: page content exists, a handle is present in the secure
 * store, and the last update day is earlier than today. It then reads the hash and tag from the
 * secure store and passes a LogEntry to an unawaited task. That task calls
 * RefreshLastUpdateDateAndPnsHandleInStorageAsync; on false it saves the entry under a fixed key
 * and queues a job, unless a matching job is already queued. The job handlers reread that key and
 * retry the same storage step, while the stored tag string and last-updated date feed the daily
 * check.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Storage;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Service for handling the PNS handle update.
    /// </summary>
    internal sealed class PnsHandleUpdateService : PageLoaderBase, IDateRefresher, IBackgroundJobHandler
    {
        /// <summary>
        /// Storage key holding the pending update that the background job reads back.
        /// </summary>
        private const string PnsHandleUpdateDateDataKey = "PushNotificationsService.PnsHandleUpdateDateDataKey";
        /// <summary>
        /// Always cast to IPreferenceStore; it supplies the hash and tag that RefreshDateAsync
        /// copies into app storage.
        /// </summary>
        private readonly Lazy<FallbackStoreFactory> persistenceServiceSecure;
        private readonly Lazy<IExceptionLogger> loggingService;
        private readonly Lazy<IPushNotificationApi> pushNotificationNetworkService;
        private readonly Lazy<IMembershipSession> userService;
        private readonly Lazy<IPersistentQueue> jobQueue;
        private readonly Lazy<IStorageService> appPersistenceService;

        public PnsHandleUpdateService(
            Lazy<FallbackStoreFactory> persistenceServiceSecure,
            Lazy<IExceptionLogger> loggingService,
            Lazy<IPushNotificationApi> pushNotificationNetworkService,
            Lazy<IMembershipSession> userService,
            Lazy<IPersistentQueue> jobQueue,
            Lazy<IStorageService> appPersistenceService)
           : base(appPersistenceService)
        {
            this.persistenceServiceSecure = persistenceServiceSecure;
            this.loggingService = loggingService;
            this.pushNotificationNetworkService = pushNotificationNetworkService;
            this.userService = userService;
            this.jobQueue = jobQueue;
            this.appPersistenceService = appPersistenceService;
        }

        /// <summary>
        /// Gets the type used for the container lookup.
        /// </summary>
        public Type ContainerLookup => typeof(IDateRefresher);

        /// <summary>
        /// Refreshes the date to update to the PNS handle. 
        /// </summary>
        public async Task RefreshDateAsync()
        {
            try
            {
                // One timestamp serves both the daily check and the entry's Timestamp, so the
                // stored date matches the day that was tested.
                DateTime todayDate = DateTime.UtcNow;
                bool hasPageContent = await this.HasPageContentAsync().ConfigureAwait(false);
                bool isRegistered = await this.IsPnsHandleRegisteredAsync().ConfigureAwait(false);
                bool isAlreadyUpdated = await this.IsAlreadyUpdatedAsync(todayDate).ConfigureAwait(false);

                // For example, if the stored last-updated date falls on today's day,
                // IsAlreadyUpdatedAsync returns true and nothing is written or queued.
                if (!hasPageContent || !isRegistered || isAlreadyUpdated)
                {
                    return;
                }

                var pnsHandleHash = await ((IPreferenceStore)this.persistenceServiceSecure.Value).GetStringAsync(PersistedData.PushNotificationsTagPnsHandleHash).ConfigureAwait(false);
                var installationsTag = await ((IPreferenceStore)this.persistenceServiceSecure.Value).GetStringAsync(PersistedData.PushNotificationsTagMobileAppInstallations).ConfigureAwait(false);

                // Both values are required because they become the two fields of the stored tag.
                if (string.IsNullOrWhiteSpace(pnsHandleHash) || string.IsNullOrWhiteSpace(installationsTag))
                {
                    return;
                }

                var update = new LogEntry
                {
                    Source = installationsTag,
                    Message = pnsHandleHash,
                    Timestamp = todayDate,
                };

                // The task is not awaited, so RefreshDateAsync can return before storage is
                // touched; failures inside go to ObserveExceptions with the logger, not to the
                // catch below.
                TaskExtensions.ObserveExceptions(
                    Task.Run(async () =>
                    {
                        // True means the tag was already stored or has just been written, so no
                        // retry is needed.
                        if (await this.RefreshLastUpdateDateAndPnsHandleInStorageAsync(update).ConfigureAwait(false))
                        {
                            return;
                        }

                        // Keep the pending update so that the background job can retry it.
                        await this.appPersistenceService.Value.SaveStringAsync(PnsHandleUpdateDateDataKey, update.ToString()).ConfigureAwait(false);

                        // Any queued job whose alias deserializes to an EntryPair with Normal
                        // priority counts, so another job is not added while one is waiting.
                        bool isQueued = await this.jobQueue.Value.ContainsAsync(job =>
                        {
                            var entry = JsonConvert.DeserializeObject<EntryPair>(job.Alias);
                            return entry != null && entry.first == NotificationPriority.Normal;
                        }).ConfigureAwait(false);

                        if (isQueued)
                        {
                            return;
                        }

                        await this.jobQueue.Value.QueueAsync(this, JsonConvert.SerializeObject(new EntryPair { first = NotificationPriority.Normal })).ConfigureAwait(false);
                    }),
                    this.loggingService);
            }
            catch (Exception exception)
            {
                // Covers the awaited checks and secure-store reads only, since the Task.Run body
                // runs outside this try.
                await this.loggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }
        }

        public async Task OnForegroundProcessJobAsync(Guid jobId, string serviceName, CancellationToken cancellationToken)
        {
            // The boolean result is discarded, so a false outcome does not itself fail the job.
            await this.ExecuteContinouslyAsync().ConfigureAwait(false);
        }

        public Task<JobErrorAction> OnForegroundProcessJobErrorAsync(string serviceName, CancellationToken cancellationToken)
        {
            // Every error asks the queue to retry; the background handler does the same.
            return Task.FromResult(JobErrorAction.Retry);
        }

        public async Task OnBackgroundProcessJobAsync(Guid jobId, string serviceName, CancellationToken cancellationToken)
        {
            await this.ExecuteContinouslyAsync().ConfigureAwait(false);
        }

        public Task<JobErrorAction> OnBackgroundProcessJobErrorAsync(string serviceName, CancellationToken cancellationToken)
        {
            return Task.FromResult(JobErrorAction.Retry);
        }

        /// <summary>
        /// Shared by both job handlers: it loads the saved entry and reruns the storage refresh,
        /// doing nothing when the key is empty or deserializes to null.
        /// </summary>
        private async Task ExecuteContinouslyAsync()
        {
            var pnsHandleUpdateJson = await this.appPersistenceService.Value.GetStringAsync(PnsHandleUpdateDateDataKey).ConfigureAwait(false);

            if (string.IsNullOrWhiteSpace(pnsHandleUpdateJson))
            {
                return;
            }

            var pnsHandleUpdate = JsonConvert.DeserializeObject<LogEntry>(pnsHandleUpdateJson);
            if (pnsHandleUpdate is null)
            {
                return;
            }

            await this.RefreshLastUpdateDateAndPnsHandleInStorageAsync(pnsHandleUpdate).ConfigureAwait(false);
        }

        /// <summary>
        /// Refresh the date and handle in the storage.
        /// </summary>
        /// <param name="pnsHandleUpdateModel">Push notification handle update data model</param>
        /// <returns>True if the handle is stored, otherwise false.</returns>
        private async Task<bool> RefreshLastUpdateDateAndPnsHandleInStorageAsync(LogEntry pnsHandleUpdateModel)
        {
            try
            {
                // Refresh handle and date
                PushRegistration pnsTag = new PushRegistration
                {
                    MobileAppInstallationsTag = pnsHandleUpdateModel.Source,
                    PnsHandleHash = pnsHandleUpdateModel.Message,
                };

                // Serialized before UpdatedDate is assigned, so both the match below and the
                // appended text ignore the entry's timestamp.
                var pnsTagJson = JsonConvert.SerializeObject(pnsTag);
                var storePnsTag = await this.appPersistenceService.Value.GetStringAsync(PersistedData.PushNotificationsTagPnsHandleHash).ConfigureAwait(false);
                // The stored value is a run of concatenated JSON objects, so a substring match
                // finds any earlier identical tag. If the store holds tags A then B and the new
                // tag equals B, this returns true without rewriting the date.
                if (!string.IsNullOrWhiteSpace(storePnsTag) && storePnsTag.Contains(pnsTagJson))
                {
                    return true;
                }

                // Set only on the object here; it reaches storage through SaveDateTimeAsync below.
                pnsTag.UpdatedDate = pnsHandleUpdateModel.Timestamp;

                long? membershipId = this.userService.Value.MembershipId;
                int? suffix = this.userService.Value.Suffix;
                // Without both membership id and suffix the method reports false, which in
                // RefreshDateAsync leads to saving the entry and queuing a job.
                if (!membershipId.HasValue || !suffix.HasValue)
                {
                    return false;
                }

                // If PNS tag having update from before, add the old data in file as well.
                var fileContent = storePnsTag + pnsTagJson;
                // Appends to the previous text rather than replacing it; when nothing was stored,
                // the concatenation is just the new JSON.
                await this.appPersistenceService.Value.SaveStringAsync(PersistedData.PushNotificationsTagPnsHandleHash, fileContent).ConfigureAwait(false);
                await this.appPersistenceService.Value.SaveDateTimeAsync(PersistedData.PushNotificationsTagLastUpdatedDate, pnsTag.UpdatedDate).ConfigureAwait(false);
                return true;
            }
            catch (Exception exception)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }

            // Reached only after a logged exception, so the caller treats it like any other
            // failure and takes the retry path.
            return false;
        }

        /// <summary>
        /// Method to check if PNS handle is registered.
        /// </summary>
        /// <returns>True if a PNS handle is stored.</returns>
        private async Task<bool> IsPnsHandleRegisteredAsync()
        {
            var pnsTagJson = await ((IPreferenceStore)this.persistenceServiceSecure.Value).GetStringAsync(PersistedData.PushNotificationsTagPnsHandleHash).ConfigureAwait(false);
            // Only the presence of a non-blank value is checked, not its content.
            return !string.IsNullOrWhiteSpace(pnsTagJson);
        }

        /// <summary>
        /// Checks whether the previous updated date is not before the given date.
        /// </summary>
        /// <param name="updateDate">today's device date.</param>
        /// <returns>True if the update was already done on or after the given day.</returns>
        private async Task<bool> IsAlreadyUpdatedAsync(DateTime updateDate)
        {
            var previousUpdateDate = await this.appPersistenceService.Value.GetDateTimeAsync(PersistedData.PushNotificationsTagLastUpdatedDate).ConfigureAwait(false);
            if (previousUpdateDate.HasValue)
            {
                // Rebuilding from year, month and day drops the time, so the comparison is by day.
                // For example, a previous update at 23:50 and a current time of 00:10 the next day
                // gives false, and the update proceeds.
                var previousYearMonthDayDate = new DateTime(previousUpdateDate.Value.Year, previousUpdateDate.Value.Month, previousUpdateDate.Value.Day);
                var currentYearMonthDayDate = new DateTime(updateDate.Year, updateDate.Month, updateDate.Day);

                return previousYearMonthDayDate >= currentYearMonthDayDate;
            }

            // With no stored date this returns false, so the first run always continues past this
            // check.
            return false;
        }
    }
}
