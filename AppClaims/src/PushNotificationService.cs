/*
 * Registers the device for push notifications in stages. A platform token or handle is hashed and
 * stored in preferences, and an installation ID is read or created. When page content exists and
 * the messaging feature is on, a registration record is saved to storage and a low-priority job is
 * queued once. When the persistent queue runs that job, the stored record becomes a device
 * request: it is skipped if an identical serialized request was already sent, and otherwise sent
 * to the push notification API, after which the sent requests, a deletion record and a date are
 * stored. Unregistering schedules a cleanup of stored deletion data and removes the stored handle
 * hash, and failures in the public entry points are logged rather than thrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Service to register or unregister the mobile device to receive push notifications.
    /// </summary>
    internal sealed class PushNotificationService : PageLoaderBase, IPushNotificationRegistration, IBackgroundJobHandler
    {
        /// <summary>
        /// Preference key under which RegisterPnsHandleAsync stores the SHA-256 Base64 hash of the
        /// handle and which UnregisterPnsHandleAsync deletes.
        /// </summary>
        private const string PnsHandleDataKey = "PushNotificationsService.PnsHandleData";
        /// <summary>
        /// Each semaphore starts with a count of one and is static, so it acts as an async mutex
        /// shared by every instance of the service. This one keeps UnregisterPnsHandleAsync and
        /// QueuePnsHandleRegistrationAsync from running at the same time.
        /// </summary>
        private static readonly SemaphoreSlim PnsHandleRegistrationSyncLock = new SemaphoreSlim(1);
        /// <summary>
        /// Serializes GetInstallationIdAsync so two concurrent callers cannot both find no ID and
        /// each create a different GUID.
        /// </summary>
        private static readonly SemaphoreSlim PnsHandleInstallationIdRegisterSyncLock = new SemaphoreSlim(1);
        /// <summary>
        /// Held by RegisterHandleIfNeededAsync while it validates input and builds the record; the
        /// detached Task.Run it starts runs outside this lock.
        /// </summary>
        private static readonly SemaphoreSlim RegisterPnsAndBackendSyncLock = new SemaphoreSlim(1);
        /// <summary>
        /// Each dependency is resolved only on first use through .Value; the preference factory is
        /// cast to IPreferenceStore wherever preferences are read or written.
        /// </summary>
        private readonly Lazy<FallbackStoreFactory> preferencesService;
        private readonly Lazy<IExceptionLogger> logger;
        private readonly Lazy<IPushNotificationApi> pushNotificationApi;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IDeviceService> device;
        private readonly Lazy<IPersistentQueue> persistentQueue;
        private readonly Lazy<IStorageService> storageService;
        private readonly Lazy<IMessagingService> messagingService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PushNotificationService"/> class.
        /// </summary>
        /// <param name="preferencesService">Handles storage and retrieval of preferences.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="pushNotificationApi">Push notification backend.</param>
        /// <param name="membershipSession">The membership session of the current user.</param>
        /// <param name="device">Handles native device functions of each platform.</param>
        /// <param name="persistentQueue">Handles queueing of background jobs.</param>
        /// <param name="storageService">Handles storage of registration data.</param>
        /// <param name="messagingService">The messaging service.</param>
        public PushNotificationService(
            Lazy<FallbackStoreFactory> preferencesService,
            Lazy<IExceptionLogger> logger,
            Lazy<IPushNotificationApi> pushNotificationApi,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IDeviceService> device,
            Lazy<IPersistentQueue> persistentQueue,
            Lazy<IStorageService> storageService,
            Lazy<IMessagingService> messagingService)
            : base(storageService)
        {
            this.preferencesService = preferencesService;
            this.logger = logger;
            this.pushNotificationApi = pushNotificationApi;
            this.membershipSession = membershipSession;
            this.device = device;
            this.persistentQueue = persistentQueue;
            this.storageService = storageService;
            this.messagingService = messagingService;
        }

        /// <summary>
        /// Gets mobile service container lookup.
        /// </summary>
        public Type ContainerLookup => typeof(IPushNotificationRegistration);

        /// <summary>
        /// Unregisters the PNS handle.
        /// </summary>
        /// <returns>Unregistered device.</returns>
        [SuppressMessage("csharpsquid", "S4457:Parameter validation in \"async\"/\"await\"using methods should be wrapped", Justification = "Allow parameter checks to execute immediate in async method")]
        public async Task UnregisterPnsHandleAsync()
        {
            try
            {
                await PnsHandleRegistrationSyncLock.WaitAsync().ConfigureAwait(false);
                // Cleanup only reads storage and starts a detached task, so this call can return
                // and the hash can be deleted before that task finishes.
                await this.ScheduleCleanupAsync().ConfigureAwait(false);
                await ((IPreferenceStore)this.preferencesService.Value).DeleteItemAsync(PnsHandleDataKey).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Errors from these steps are logged and swallowed, so callers do not see
                // unregistration fail.
                await this.logger.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
            finally
            {
                PnsHandleRegistrationSyncLock.Release();
            }
        }

        /// <summary>
        /// Registers the PNS handle with Apple.
        /// </summary>
        /// <param name="token">The unique value that contains the certificates and other information that the notification service uses to authenticate.</param>
        /// <param name="installationId">The installation ID.</param>
        /// <returns>Registered device.</returns>
        [SuppressMessage("csharpsquid", "S4457:Parameter validation in \"async\"/\"await\"using methods should be wrapped", Justification = "Allow parameter checks to execute immediate")]
        public async Task RegisterApnsHandleAsync(byte[] token, string installationId)
        {
            try
            {
                // The platform-supplied installation ID is saved first, so the
                // GetInstallationIdAsync call inside RegisterPnsHandleAsync finds it instead of
                // generating a new GUID.
                await ((IPreferenceStore)this.preferencesService.Value).SaveStringAsync("InstallationId", installationId).ConfigureAwait(false);
                // The APNs token bytes become an uppercase hex string, e.g. bytes 0x0A 0xFF give
                // "0AFF", which is then registered as the PNS handle.
                await this.RegisterPnsHandleAsync(this.ToHexString(token)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await this.logger.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Registers the PNS handle.
        /// </summary>
        /// <param name="pnsHandle">The PNS handle.</param>
        /// <returns>Registered device.</returns>
        public async Task RegisterPnsHandleAsync(string pnsHandle)
        {
            try
            {
                // The installation ID is fetched or created before the handle is checked, so even
                // an empty handle leaves an ID in preferences.
                var installationId = await this.GetInstallationIdAsync().ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(pnsHandle))
                {
                    // An empty or whitespace handle is turned into an exception so it reaches the
                    // catch below and is logged instead of stored.
                    throw new Exception(StringTable3.Get(40666));
                }

                // The hash travels with the record as its Category; the raw handle is also saved
                // under a separate preference key.
                var pnsHandleHash = StringExtensions.ComputeSha256Base64(pnsHandle);
                await ((IPreferenceStore)this.preferencesService.Value).SaveStringAsync(PnsHandleDataKey, pnsHandleHash).ConfigureAwait(false);
                await ((IPreferenceStore)this.preferencesService.Value).SaveStringAsync(StringTable3.Get(40607), pnsHandle).ConfigureAwait(false);
                // The installation ID is null if GetInstallationIdAsync failed;
                // RegisterHandleIfNeededAsync then returns without doing anything.
                await this.RegisterHandleIfNeededAsync(installationId, pnsHandle, pnsHandleHash).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await this.logger.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Queues the PNS handle registration.
        /// </summary>
        /// <returns>Queued state.</returns>
        [SuppressMessage("csharpsquid", "S4457:Parameter validation in \"async\"/\"await\"using methods should be wrapped", Justification = "Allow parameter checks to execute immediate")]
        public async Task QueuePnsHandleRegistrationAsync()
        {
            try
            {
                // Rebuilds a registration from values already saved in preferences rather than
                // from a newly received handle.
                await PnsHandleRegistrationSyncLock.WaitAsync().ConfigureAwait(false);
                var installationId = await this.GetInstallationIdAsync().ConfigureAwait(false);
                // A null ID from a failed lookup ends the call early; the finally block still
                // releases the lock.
                if (string.IsNullOrWhiteSpace(installationId))
                {
                    return;
                }

                var pnsHandle = await ((IPreferenceStore)this.preferencesService.Value).GetStringAsync(StringTable3.Get(40755)).ConfigureAwait(false);
                var pnsHandleHash = await ((IPreferenceStore)this.preferencesService.Value).GetStringAsync(StringTable3.Get(40706)).ConfigureAwait(false);
                // Both the handle and its hash must be present; if either is missing, nothing is
                // registered and nothing is logged.
                if (!string.IsNullOrWhiteSpace(pnsHandleHash) && !string.IsNullOrWhiteSpace(pnsHandle))
                {
                    await this.RegisterHandleIfNeededAsync(installationId, pnsHandle, pnsHandleHash).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                await this.logger.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
            finally
            {
                PnsHandleRegistrationSyncLock.Release();
            }
        }

        /// <summary>
        /// Called when [background process job] is called.
        /// </summary>
        /// <param name="requestId">Request identifier.</param>
        /// <param name="innerParameter">Inner parameter identifier.</param>
        /// <param name="cancellationToken">Cancellation token source.</param>
        /// <returns>
        /// Completed task.
        /// </returns>
        public Task OnBackgroundProcessJobAsync(Guid requestId, string innerParameter, CancellationToken cancellationToken)
        {
            // Foreground and background runs of the queued job do the same work; the request ID,
            // inner parameter and cancellation token are not used.
            return this.ProcessStoredRegistrationAsync();
        }

        /// <summary>
        /// Called when [process job error async] is called.
        /// </summary>
        /// <param name="innerParameter">Inner parameter identifier.</param>
        /// <param name="cancellationToken">Cancellation token source.</param>
        /// <returns>
        /// The action to take for the failed job.
        /// </returns>
        public Task<JobErrorAction> OnBackgroundProcessJobErrorAsync(string innerParameter, CancellationToken cancellationToken)
        {
            // Retry is returned for every reported failure, with no limit set here.
            return Task.FromResult(JobErrorAction.Retry);
        }

        /// <summary>
        /// Called when [foreground process job] is called.
        /// </summary>
        /// <param name="requestId">Request identifier.</param>
        /// <param name="innerParameter">Inner parameter identifier.</param>
        /// <param name="cancellationToken">Cancellation token source.</param>
        /// <returns>
        /// Completed task.
        /// </returns>
        public Task OnForegroundProcessJobAsync(Guid requestId, string innerParameter, CancellationToken cancellationToken)
        {
            return this.ProcessStoredRegistrationAsync();
        }

        /// <summary>
        /// Called when [process job error async] is called.
        /// </summary>
        /// <param name="innerParameter">Inner parameter identifier.</param>
        /// <param name="cancellationToken">Cancellation token source.</param>
        /// <returns>
        /// The action to take for the failed job.
        /// </returns>
        public Task<JobErrorAction> OnForegroundProcessJobErrorAsync(string innerParameter, CancellationToken cancellationToken)
        {
            // Same retry answer as the background path.
            return Task.FromResult(JobErrorAction.Retry);
        }

        /// <summary>
        /// Loads a stored JSON PageMetadata record and hands it to TryRegisterDeviceAsync. An empty
        /// value or a JSON null ends the job quietly, while malformed JSON throws out of the job.
        /// </summary>
        private async Task ProcessStoredRegistrationAsync()
        {
            var storedRecord = await this.storageService.Value.GetStringAsync(StringTable3.Get(40305)).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(storedRecord))
            {
                return;
            }

            var record = JsonConvert.DeserializeObject<PageMetadata>(storedRecord);
            if (record == null)
            {
                return;
            }

            // The bool result is discarded, so a false return (no page content, no membership)
            // still completes the job without a retry.
            await this.TryRegisterDeviceAsync(record).ConfigureAwait(false);
        }

        /// <summary>
        /// Does nothing unless stored deletion data exists; otherwise it starts a detached task and
        /// returns at once.
        /// </summary>
        private async Task ScheduleCleanupAsync()
        {
            var pnsData = await this.storageService.Value.GetStringAsync(StringTable3.Get(40462)).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(pnsData))
            {
                return;
            }

            // The task is not awaited; it is passed with the logger to ObserveExceptions.
            TaskExtensions.ObserveExceptions(
                Task.Run(async () =>
                {
                    // The deserialized registration is only checked for null; none of its fields
                    // are read.
                    var deletedRegistration = JsonConvert.DeserializeObject<DeletedDeviceRegistration>(pnsData);
                    var isReady = await this.membershipSession.Value.IsReadyAsync().ConfigureAwait(false);
                    // When the record exists and the session is ready but the membership ID or
                    // suffix is missing, the task returns and the stored item is kept. In every
                    // other case, including a null record or a session that is not ready, the item
                    // is deleted.
                    if (deletedRegistration != null && isReady)
                    {
                        var membershipId = this.membershipSession.Value.MembershipId;
                        var suffix = this.membershipSession.Value.Suffix;
                        if (!membershipId.HasValue || !suffix.HasValue)
                        {
                            return;
                        }
                    }

                    await this.storageService.Value.DeleteItemAsync(StringTable3.Get(40394)).ConfigureAwait(false);
                }),
                this.logger);
        }

        private string ToHexString(byte[] ba)
        {
            // BitConverter yields dash-separated pairs such as "0A-FF", and removing the dashes
            // gives "0AFF". A null array throws, and RegisterApnsHandleAsync logs the error.
            return BitConverter.ToString(ba).Replace("-", string.Empty).ToUpperInvariant();
        }

        /// <summary>
        /// Returns the stored installation ID, or creates and saves a new GUID string on first use;
        /// returns null if the preference store throws.
        /// </summary>
        private async Task<string> GetInstallationIdAsync()
        {
            try
            {
                await PnsHandleInstallationIdRegisterSyncLock.WaitAsync().ConfigureAwait(false);
                var installationId = await ((IPreferenceStore)this.preferencesService.Value).GetStringAsync("InstallationId").ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(installationId))
                {
                    return installationId;
                }

                // The default GUID format is 32 hex digits in five dash-separated groups.
                installationId = Guid.NewGuid().ToString();
                await ((IPreferenceStore)this.preferencesService.Value).SaveStringAsync("InstallationId", installationId).ConfigureAwait(false);
                return installationId;
            }
            catch (Exception ex)
            {
                await this.logger.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                return null;
            }
            finally
            {
                PnsHandleInstallationIdRegisterSyncLock.Release();
            }
        }

        /// <summary>
        /// Validates the inputs and page content under the lock, then builds a PageMetadata record.
        /// The record carries the installation tag in Title, the raw handle in Url, the hash in
        /// Category and the current UTC time in LastModified.
        /// </summary>
        private async Task RegisterHandleIfNeededAsync(string mobileAppInstallationTag, string pnsHandle, string pnsHandleHash)
        {
            try
            {
                await RegisterPnsAndBackendSyncLock.WaitAsync().ConfigureAwait(false);
                // A missing installation tag, handle or hash ends the call silently.
                if (IsDataMissing(mobileAppInstallationTag, pnsHandle, pnsHandleHash))
                {
                    return;
                }

                // HasPageContentAsync comes from PageLoaderBase; without content, no record is
                // built.
                if (!await this.HasPageContentAsync().ConfigureAwait(false))
                {
                    return;
                }

                var record = new PageMetadata
                {
                    Title = mobileAppInstallationTag,
                    Url = pnsHandle,
                    Category = pnsHandleHash,
                    LastModified = DateTime.UtcNow
                };

                // The messaging check and the save run detached, so the lock is released and the
                // caller may return before the record is stored.
                TaskExtensions.ObserveExceptions(
                    Task.Run(async () =>
                    {
                        if (await this.messagingService.Value.IsFeatureOnAsync().ConfigureAwait(false))
                        {
                            // SaveHandleAsync is passed as a callback; the messaging service
                            // decides whether and when it runs.
                            await this.messagingService.Value.RegisterMessagingPushNotificationsAsync(async () => await this.SaveHandleAsync(record).ConfigureAwait(false)).ConfigureAwait(false);
                        }
                    }),
                    this.logger);
            }
            finally
            {
                RegisterPnsAndBackendSyncLock.Release();
            }
        }

        /// <summary>
        /// Stores the record as text and queues this service as a job handler. The job is not
        /// queued again if the queue already holds an item whose alias parses to an EntryPair with
        /// Low priority, so repeated registrations do not pile up jobs.
        /// </summary>
        private async Task SaveHandleAsync(PageMetadata record)
        {
            await this.storageService.Value.SaveStringAsync(StringTable3.Get(40210), record.ToString()).ConfigureAwait(false);

            var isQueued = await this.persistentQueue.Value.ContainsAsync(item =>
            {
                var entry = JsonConvert.DeserializeObject<EntryPair>(item.Alias);
                return entry != null && entry.first == NotificationPriority.Low;
            }).ConfigureAwait(false);

            if (!isQueued)
            {
                await this.persistentQueue.Value.QueueAsync(this, JsonConvert.SerializeObject(new EntryPair { first = NotificationPriority.Low })).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sends one stored record to the backend. Returns true when it was sent or an identical
        /// request was already sent, and false when page content or membership is missing or any
        /// step throws.
        /// </summary>
        private async Task<bool> TryRegisterDeviceAsync(PageMetadata record)
        {
            try
            {
                if (!await this.HasPageContentAsync().ConfigureAwait(false))
                {
                    return false;
                }

                var request = this.CreatePushNotificationDeviceRequest(record);
                // The request is serialized before CreatedDate is set, so stored and new strings
                // both leave out the date. A re-run with the same tag, handle, hash, platform and
                // membership therefore matches the earlier entry.
                var serializedRequest = JsonConvert.SerializeObject(request);
                var registeredDevices = await this.storageService.Value.GetStringAsync(StringTable3.Get(40545)).ConfigureAwait(false);
                // Sent requests are kept as one string of concatenated JSON objects, and a
                // substring match counts as already registered.
                if (!string.IsNullOrWhiteSpace(registeredDevices) && registeredDevices.Contains(serializedRequest))
                {
                    return true;
                }

                request.CreatedDate = record.LastModified;
                var membershipId = this.membershipSession.Value.MembershipId;
                var suffix = this.membershipSession.Value.Suffix;
                // Without both a membership ID and a suffix, nothing is sent and the result is
                // false.
                if (!membershipId.HasValue || !suffix.HasValue)
                {
                    return false;
                }

                // CancellationToken.None is used, so the job's token cannot cancel this call.
                await this.pushNotificationApi.Value.RegisterDevicePnsHandleAsync(membershipId.Value, suffix.Value, request, CancellationToken.None).ConfigureAwait(false);
                // The request is appended only after the API call succeeds; if that call throws,
                // the catch returns false and nothing is recorded.
                await this.storageService.Value.SaveStringAsync(StringTable3.Get(40545), string.Concat(registeredDevices, serializedRequest)).ConfigureAwait(false);
                await this.SaveDeletedHandleAsync(request).ConfigureAwait(false);
                await this.storageService.Value.SaveDateTimeAsync(StringTable3.Get(40525), record.LastModified).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                await this.logger.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                return false;
            }
        }

        /// <summary>
        /// Copies the identifying fields of the sent request into a DeletedDeviceRegistration
        /// stamped with the current UTC time. It stores the result as JSON, overwriting any earlier
        /// value under that key.
        /// </summary>
        private async Task SaveDeletedHandleAsync(DeviceRegistration model)
        {
            var deletedRegistration = new DeletedDeviceRegistration
            {
                HashedMembershipIdentifier = model.HashedMembershipIdentifier,
                MobileAppId = model.MobileAppId,
                MobileAppInstallationTag = model.MobileAppInstallationsTag,
                Platform = model.Platform,
                PnsHandleHash = model.PnsHandleHash,
                DeletedDate = DateTime.UtcNow
            };

            await this.storageService.Value.SaveStringAsync(StringTable3.Get(40367), JsonConvert.SerializeObject(deletedRegistration)).ConfigureAwait(false);
        }

        private DeviceRegistration CreatePushNotificationDeviceRequest(PageMetadata record)
        {
            // MobileAppId is fixed at 1. The record's Title, Url and Category are mapped back to
            // the installation tag, handle and hash. A null Membership throws here, and
            // TryRegisterDeviceAsync logs the error.
            return new DeviceRegistration
            {
                MobileAppInstallationsTag = record.Title,
                MobileAppId = 1,
                Platform = this.device.Value.PlatformString,
                PnsHandle = record.Url,
                PnsHandleHash = record.Category,

                // The membership information of the user currently logged into the app. This will enable them to receive push notifications relevant to them.
                HashedMembershipIdentifier = this.membershipSession.Value.Membership.HashedMembershipIdentifier
            };
        }

        /// <summary>
        /// True when any of the three values is null, empty or whitespace.
        /// </summary>
        private static bool IsDataMissing(string mobileAppInstallationTag, string pnsHandle, string pnsHandleHash)
        {
            return string.IsNullOrWhiteSpace(mobileAppInstallationTag) || string.IsNullOrWhiteSpace(pnsHandleHash) || string.IsNullOrWhiteSpace(pnsHandle);
        }
    }
}
