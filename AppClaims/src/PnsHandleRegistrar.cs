/*
 * Registers this device's push-notification handle with the push notification API, keeps a local
 * record of what was sent, and unregisters it again on logout. Callers supply a raw handle or an
 * APNs token; the handle and its hash are saved to the shared keystore and then sent together with
 * an installation id that is created once and reused. A chat-closed message re-sends the stored
 * handle, and a logout message triggers unregistration. Three static semaphores of count one act
 * as async locks shared by every instance. Each sent installation's JSON is appended to a stored
 * string so that identical repeats can be skipped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Stores its own secure key store reference and also passes it to the StoredValueChecker base,
    /// whose IsStoredValuePresentAsync check gates the periodic check and every save.
    /// </summary>
    internal sealed class PnsHandleRegistrar : StoredValueChecker, PushRegistrationService
    {
        /// <summary>
        /// Being static, these locks are shared across all instances. When nested, they are taken
        /// in the order queue, then installation id, then push registration, and no shown path
        /// reverses that order.
        /// </summary>
        private static readonly SemaphoreSlim PnsHandleRegistrationSemaohore = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim PushRegistrationSemaphore = new SemaphoreSlim(1);
        private static readonly SemaphoreSlim PnsHandleQueueSemaphore = new SemaphoreSlim(1);
        private readonly Lazy<IAppLifetimeSharedKeystore> appLifetimeSharedKeystore;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IPushNotificationApi> pushNotificationApi;
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<ISharedMessenger> sharedMessenger;

        /// <summary>
        /// Subscribes to messenger messages during construction, so the instance reacts to
        /// chat-closed and logout messages as soon as it exists.
        /// </summary>
        public PnsHandleRegistrar(
            Lazy<IAppLifetimeSharedKeystore> appLifetimeSharedKeystore,
            Lazy<ILoggingService> loggingService,
            Lazy<IPushNotificationApi> pushNotificationApi,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<ISharedMessenger> sharedMessenger)
            : base(secureKeyStore)
        {
            this.appLifetimeSharedKeystore = appLifetimeSharedKeystore;
            this.loggingService = loggingService;
            this.pushNotificationApi = pushNotificationApi;
            this.deviceCapabilities = deviceCapabilities;
            this.secureKeyStore = secureKeyStore;
            this.sharedMessenger = sharedMessenger;
            this.RegisterMessengerMessages();
        }

        /// <summary>
        /// Removes both messenger subscriptions when the instance is finalized.
        /// </summary>
        ~PnsHandleRegistrar()
        {
            this.ReleaseMessengerRegistrations();
        }

        /// <inheritdoc />
        public async Task CheckPushRegistrationAsync()
        {
            // Runs the periodic re-check: it does nothing unless the base value and a stored
            // registration exist and no registration has been recorded for today or later.
            try
            {
                // Captured once so the same-day check and the record's CreatedAt use one
                // timestamp.
                var checkedAt = DateTime.UtcNow;
                var isStoredValuePresent = await this.IsStoredValuePresentAsync().ConfigureAwait(false);
                var hasStoredRegistration = await this.HasStoredRegistrationAsync().ConfigureAwait(false);
                var isRegisteredToday = await this.IsStoredDateCurrentAsync(checkedAt).ConfigureAwait(false);
                if (!isStoredValuePresent || !hasStoredRegistration || isRegisteredToday)
                {
                    return;
                }

                var pnsHandle = await this.appLifetimeSharedKeystore.Value.GetStringAsync(ResourceStrings.GetString(64564));
                var pnsHandleHash = await this.appLifetimeSharedKeystore.Value.GetStringAsync(ResourceStrings.GetString(64581));
                var installationTag = await this.appLifetimeSharedKeystore.Value.GetStringAsync(ResourceStrings.GetString(64606));
                // The handle itself is not checked here, so a blank handle still goes through when
                // the hash and tag exist.
                if (string.IsNullOrWhiteSpace(pnsHandleHash) || string.IsNullOrWhiteSpace(installationTag))
                {
                    return;
                }

                // DiagnosticRecord is reused as a carrier: CorrelationId holds the installation
                // tag, CategoryTag the handle and Action the hash, and CreateInstallation maps
                // them back in that order.
                var registration = new DiagnosticRecord
                    {
                        CorrelationId = installationTag,
                        CategoryTag = pnsHandle,
                        Action = pnsHandleHash,
                        CreatedAt = checkedAt,
                    };
                // The helper logs its own exceptions and returns false, so a failure is logged
                // there and again here with the record appended.
                if (!await this.RegisterPnsHandleIfChangedAsync(registration).ConfigureAwait(false))
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(
                        new Exception($"{ResourceStrings.GetString(64627)}{registration}"));
                }
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <inheritdoc />
        public async Task UnregisterPnsHandleAsync(string pnsHandle)
        {
            // Returns before the try, so the finally never releases a semaphore that was not
            // acquired.
            if (string.IsNullOrEmpty(pnsHandle))
            {
                return;
            }

            try
            {
                // Taking the queue lock serializes unregistration with
                // QueuePnsHandleRegistrationAsync, so a logout cannot interleave with a re-queued
                // registration.
                await PnsHandleQueueSemaphore.WaitAsync().ConfigureAwait(false);
                // The handle is passed on and sent as the X-Installation-Id header. This returns
                // once the server call is started on a background task, so the lock is released
                // before that call finishes.
                await this.UnregisterStoredHandleAsync(pnsHandle).ConfigureAwait(false);
                await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(34357)).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                PnsHandleQueueSemaphore.Release();
            }
        }

        /// <inheritdoc />
        public async Task RegisterApnsHandleAsync(byte[] deviceToken, string email)
        {
            try
            {
                // The email is saved before the token is converted. If the token is null,
                // BitConverter throws and is logged, but the email stays saved.
                await this.appLifetimeSharedKeystore.Value.SaveStringAsync(ResourceStrings.GetString(63854), email);
                await this.RegisterPnsHandleAsync(this.ToHexString(deviceToken));
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <inheritdoc />
        public async Task RegisterPnsHandleAsync(string pnsHandle)
        {
            try
            {
                // The installation id is fetched or created before the handle is validated, so
                // even a blank handle leaves a persisted installation id.
                var installationId = await this.RetrieveOrCreateInstallationIdAsync();
                if (string.IsNullOrWhiteSpace(pnsHandle))
                {
                    // Thrown only to reach the catch below, which logs it; the method itself never
                    // faults.
                    throw new Exception("Cannot register PNS Handle. PNS Handle is empty.");
                }

                var pnsHandleHash = StringExtensions2.ToSha256Base64(pnsHandle);
                // The hash and handle are persisted before the send, so
                // QueuePnsHandleRegistrationAsync can re-send them later if the send is skipped or
                // fails.
                await this.appLifetimeSharedKeystore.Value.SaveStringAsync(ResourceStrings.GetString(64025), pnsHandleHash).ConfigureAwait(false);
                await this.appLifetimeSharedKeystore.Value.SaveStringAsync(ResourceStrings.GetString(64177), pnsHandle).ConfigureAwait(false);
                // If the id lookup failed and returned null, SaveRegistrationAsync returns without
                // sending because of IsAnyMissing.
                await this.SaveRegistrationAsync(installationId, pnsHandle, pnsHandleHash).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <inheritdoc />
        public async Task QueuePnsHandleRegistrationAsync()
        {
            try
            {
                // Acquired first inside the try, so each early return below still passes through
                // the finally and releases it exactly once.
                await PnsHandleQueueSemaphore.WaitAsync().ConfigureAwait(false);
                var installationId = await this.RetrieveOrCreateInstallationIdAsync();
                if (string.IsNullOrWhiteSpace(installationId))
                {
                    return;
                }

                // Re-sends the last handle saved by RegisterPnsHandleAsync. If either value is
                // blank, nothing is sent.
                var pnsHandle = await this.appLifetimeSharedKeystore.Value.GetStringAsync(ResourceStrings.GetString(65304));
                var pnsHandleHash = await this.appLifetimeSharedKeystore.Value.GetStringAsync(ResourceStrings.GetString(65341)).ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(pnsHandleHash) || string.IsNullOrWhiteSpace(pnsHandle))
                {
                    return;
                }

                await this.SaveRegistrationAsync(installationId, pnsHandle, pnsHandleHash).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                PnsHandleQueueSemaphore.Release();
            }
        }

        private void RegisterMessengerMessages()
        {
            // Unregistering first means repeated calls leave exactly one subscription per message
            // type instead of duplicates.
            this.UnRegisterMessengerMessages();
            this.sharedMessenger.Value.Register<ChatClosedMessage>(this, this.RegisterPushNotificationsMessage);
            this.sharedMessenger.Value.Register<LogoutRequestedMessage>(
                this, this.DeregisterPushNotificationsMessage);
        }

        private void ReleaseMessengerRegistrations()
        {
            this.UnRegisterMessengerMessages();
        }

        private void UnRegisterMessengerMessages()
        {
            this.sharedMessenger.Value.Unregister<ChatClosedMessage>(this);
            this.sharedMessenger.Value.Unregister<LogoutRequestedMessage>(this);
        }

        /// <summary>
        /// Async void is required by the messenger callback signature. The awaited method catches
        /// and logs its own failures.
        /// </summary>
        private async void RegisterPushNotificationsMessage(object recipient, ChatClosedMessage message)
        {
            await this.QueuePnsHandleRegistrationAsync();
        }

        /// <summary>
        /// The handle carried by the logout message is what ends up in the X-Installation-Id
        /// header.
        /// </summary>
        private async void DeregisterPushNotificationsMessage(object recipient, LogoutRequestedMessage message)
        {
            await this.UnregisterPnsHandleAsync(message.PnsHandle);
        }

        private async Task UnregisterStoredHandleAsync(string handleTag)
        {
            // When nothing is stored under this key, no server call is made and the token is not
            // read.
            var storedHandleJson = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(34198));
            if (string.IsNullOrWhiteSpace(storedHandleJson))
            {
                return;
            }

            var tokenJson = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(34245)).ConfigureAwait(false);
            var tokenDetails = JsonConvert.DeserializeObject<BffApiTokenDetails>(tokenJson);
            // Runs the deserialization, server call and cleanup on the thread pool without
            // awaiting them. Faults of that task go to TaskExtensions.ObserveFaultsWithLogging
            // together with the logging service.
            TaskExtensions.ObserveFaultsWithLogging(
                Task.Run(async () =>
                {
                    var registration = JsonConvert.DeserializeObject<RegistrationRecord>(storedHandleJson);
                    if (registration != null)
                    {
                        await this.pushNotificationApi.Value.UnregisterPnsHandleAsync(
                            registration,
                            new Dictionary<string, string>
                                {
                                    { "Authorization", $"Bearer {tokenDetails.AccessToken}" },
                                    { "X-Installation-Id", handleTag },
                                },
                            CancellationToken.None);
                    }

                    // Runs after the server call, and also when the stored JSON deserializes to
                    // null. If the call throws, this delete is not reached.
                    await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(62357));
                }),
                this.loggingService);
        }

        private string ToHexString(byte[] bytes)
        {
            // BitConverter yields dash-separated pairs, for example bytes 0x0A, 0xFF give "0A-FF";
            // stripping the dashes gives "0AFF".
            return BitConverter.ToString(bytes).Replace("-", "").ToUpperInvariant();
        }

        private async Task<string> RetrieveOrCreateInstallationIdAsync()
        {
            try
            {
                // The lock prevents two concurrent first callers from each generating and saving a
                // different GUID.
                await PnsHandleRegistrationSemaohore.WaitAsync();
                var installationId = await this.appLifetimeSharedKeystore.Value.GetStringAsync(ResourceStrings.GetString(65050)).ConfigureAwait(false);
                if (!string.IsNullOrWhiteSpace(installationId))
                {
                    return installationId;
                }

                installationId = Guid.NewGuid().ToString();
                await this.appLifetimeSharedKeystore.Value.SaveStringAsync(
                    ResourceStrings.GetString(65050), installationId).ConfigureAwait(false);
                return installationId;
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                // Null signals failure; RegisterPnsHandleAsync and QueuePnsHandleRegistrationAsync
                // both treat a blank id as nothing to register.
                return null;
            }
            finally
            {
                PnsHandleRegistrationSemaohore.Release();
            }
        }

        /// <summary>
        /// Has no catch of its own, so store exceptions reach the callers' catch blocks. The bool
        /// result of the inner call is discarded.
        /// </summary>
        private async Task SaveRegistrationAsync(string installationTag, string pnsHandle, string pnsHandleHash)
        {
            try
            {
                // Serializes every send-and-persist sequence, so two callers cannot both miss the
                // stored string and both append the same installation.
                await PushRegistrationSemaphore.WaitAsync().ConfigureAwait(false);
                if (IsAnyMissing(installationTag, pnsHandle, pnsHandleHash))
                {
                    return;
                }

                if (!await this.IsStoredValuePresentAsync().ConfigureAwait(false))
                {
                    return;
                }

                var registration = new DiagnosticRecord
                    {
                        CorrelationId = installationTag,
                        CategoryTag = pnsHandle,
                        Action = pnsHandleHash,
                        CreatedAt = DateTime.UtcNow,
                    };
                await this.RegisterAndPersistInstallationAsync(registration).ConfigureAwait(false);
            }
            finally
            {
                PushRegistrationSemaphore.Release();
            }
        }

        private async Task<bool> RegisterAndPersistInstallationAsync(DiagnosticRecord registration)
        {
            try
            {
                // Repeats the base check that SaveRegistrationAsync already made, so this method
                // is also guarded if called on its own.
                if (!await this.IsStoredValuePresentAsync().ConfigureAwait(false))
                {
                    return false;
                }

                var installation = this.CreateInstallation(registration);
                var dataAsString = JsonConvert.SerializeObject(installation);
                var registrationInStorage = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(64331)).ConfigureAwait(false);
                // The stored value is a concatenation of every serialized installation sent so
                // far. The installation is serialized before CreatedDateTime is set, so a substring
                // match means this installation (same tag, handle, hash and platform) was already
                // registered, and the network call is skipped.
                if (!string.IsNullOrWhiteSpace(registrationInStorage) && registrationInStorage.Contains(dataAsString))
                {
                    return true;
                }

                installation.CreatedDateTime = registration.CreatedAt;

                // The server call comes before any local write, so if it throws nothing is
                // recorded and the next attempt sends again.
                await this.pushNotificationApi.Value.RegisterPnsHandleAsync(installation, CancellationToken.None);
                // Appends rather than replaces. For example, stored "A" plus new "B" becomes "AB",
                // and both later match by substring.
                var value = string.Concat(registrationInStorage, dataAsString);
                await this.secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(64331), value).ConfigureAwait(false);
                // Stores a RegistrationRecord built from the installation just sent, with
                // DeletedDateTime set to the current UTC time.
                await this.PersistDeletedRegistrationAsync(installation).ConfigureAwait(false);
                // This timestamp lets a same-day check skip further registrations on the same
                // calendar day.
                await this.secureKeyStore.Value.SaveDateTimeAsync(ResourceStrings.GetString(64444), registration.CreatedAt).ConfigureAwait(false);
                return true;
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
                return false;
            }
        }

        private async Task PersistDeletedRegistrationAsync(MobileAppInstallation installation)
        {
            var deletedRegistration = new RegistrationRecord
                {
                    MobileAppInstallationTag = installation.MobileAppInstallationTag,
                    MobileAppId = installation.MobileAppId,
                    Platform = installation.Platform,
                    PnsHandleHash = installation.PnsHandleHash,
                    DeletedDateTime = DateTime.UtcNow,
                };
            await this.secureKeyStore.Value.SaveStringAsync(
                ResourceStrings.GetString(64907), JsonConvert.SerializeObject(deletedRegistration));
        }

        private MobileAppInstallation CreateInstallation(DiagnosticRecord registration)
        {
            // MobileAppId is fixed at 1 and CreatedDateTime is left unset here. Callers set it
            // only after serializing the installation for the duplicate check.
            return new MobileAppInstallation
                {
                    MobileAppInstallationTag = registration.CorrelationId,
                    MobileAppId = 1,
                    Platform = this.deviceCapabilities.Value.PlatformString,
                    PnsHandle = registration.CategoryTag,
                    PnsHandleHash = registration.Action,
                };
        }

        private static bool IsAnyMissing(string installationTag, string pnsHandle, string pnsHandleHash)
        {
            return string.IsNullOrWhiteSpace(installationTag)
                || string.IsNullOrWhiteSpace(pnsHandleHash)
                || string.IsNullOrWhiteSpace(pnsHandle);
        }

        /// <summary>
        /// Follows the same sequence as RegisterAndPersistInstallationAsync but skips the
        /// base-value check and the record write, and uses its own storage keys for the appended
        /// string and the date.
        /// </summary>
        private async Task<bool> RegisterPnsHandleIfChangedAsync(DiagnosticRecord registration)
        {
            try
            {
                var installation = this.CreateInstallation(registration);
                var dataAsString = JsonConvert.SerializeObject(installation);
                var registrationInStorage = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(63594));
                if (!string.IsNullOrWhiteSpace(registrationInStorage) && registrationInStorage.Contains(dataAsString))
                {
                    return true;
                }

                installation.CreatedDateTime = registration.CreatedAt;
                await this.pushNotificationApi.Value.RegisterPnsHandleAsync(installation, CancellationToken.None);
                var value = string.Concat(registrationInStorage, dataAsString);
                await this.secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(63594), value);
                await this.secureKeyStore.Value.SaveDateTimeAsync(ResourceStrings.GetString(63633), registration.CreatedAt);
                return true;
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
                return false;
            }
        }

        private async Task<bool> HasStoredRegistrationAsync()
        {
            var storedRegistration = await this.appLifetimeSharedKeystore.Value.GetStringAsync(ResourceStrings.GetString(65199));
            return !string.IsNullOrWhiteSpace(storedRegistration);
        }

        /// <summary>
        /// Compares calendar dates only, ignoring time of day. For example, a value stored at 23:50
        /// on day N checked at 00:10 on day N+1 gives false, while any time on day N or later gives
        /// true.
        /// </summary>
        private async Task<bool> IsStoredDateCurrentAsync(DateTime date)
        {
            var storedDateTime = await this.secureKeyStore.Value.GetDateTimeAsync(ResourceStrings.GetString(65240));
            if (!storedDateTime.HasValue)
            {
                // With no stored date, the day counts as not yet registered, so the check
                // proceeds.
                return false;
            }

            var storedDate = new DateTime(storedDateTime.Value.Year, storedDateTime.Value.Month, storedDateTime.Value.Day);
            var currentDate = new DateTime(date.Year, date.Month, date.Day);
            return storedDate >= currentDate;
        }
    }
}
