/*
 * Works out whether the configuration for the running app version has expired, and keeps the
 * in-memory `versionCheckInfo` record as state shared across calls. `CheckVersionAsync` leaves
 * early on an unknown platform, refreshes a force-check preference in the key store and loads a
 * stored record that matches the current app version. It then reads the configuration through the
 * cache service, whose factory calls the system API and broadcasts redirect settings. Each call
 * cancels the previous call's request, so only the newest one updates state, and a changed expiry
 * date is serialized back to the key store.
 */
namespace App.Claims;

using Autofac;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.Services.VersionCheck;
using Newtonsoft.Json;

/// <inheritdoc cref="VersionChecker"/>
internal sealed class VersionCheckStartup : VersionChecker, IStartable
{
    /// <summary>
    /// Each dependency is wrapped in `Lazy`, so it is resolved only the first time its `Value` is
    /// read.
    /// </summary>
    private readonly Lazy<ISystemApi> systemApi;
    private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
    private readonly Lazy<ILoggingService> logger;
    private readonly Lazy<ICacheService> cacheService;
    private readonly Lazy<ISecureKeyStore> keyStore;
    private readonly Lazy<ISharedMessenger> messenger;

    /// <summary>
    /// Stays null until a matching stored record is loaded or the first fetch completes, and its
    /// `IsExpired` is what `CheckVersionAsync` returns.
    /// </summary>
    private VersionCheckInfo versionCheckInfo;

    /// <summary>
    /// Belongs to the most recent call and is replaced on every call after the previous source is
    /// cancelled.
    /// </summary>
    private CancellationTokenSource versionApiCancellation;

    public VersionCheckStartup(
        Lazy<ISystemApi> systemApi,
        Lazy<ILoggingService> logger,
        Lazy<IDeviceCapabilities> deviceCapabilities,
        Lazy<ICacheService> cacheService,
        Lazy<ISecureKeyStore> keyStore,
        Lazy<ISharedMessenger> messenger)
    {
        this.systemApi = systemApi;
        this.deviceCapabilities = deviceCapabilities;
        this.logger = logger;
        this.cacheService = cacheService;
        this.keyStore = keyStore;
        this.messenger = messenger;
    }

    /// <inheritdoc />
    public void Start()
    {
    }

    /// <inheritdoc />
    public async Task<bool> CheckVersionAsync(bool isForcedUpdate = false)
    {
        // On an unknown platform the method returns false without touching the cache, the key
        // store or the network.
        if (this.deviceCapabilities.Value.Platform == Platform.Unknown)
        {
            return false; // nothing we can do here, just exit
        }

        // Runs before `RequiresRefreshAsync` and reads the stored record on its own, so the
        // preference is updated even when a record is already held in memory.
        await this.UpdateForceCheckAsync();

        // If there is no stored version for this app version, or an update is forced, the cached configuration is expired
        if (await this.RequiresRefreshAsync() || isForcedUpdate)
        {
            // Marks expired the same cache key that `GetAsync` reads below.
            await this.cacheService.Value.SetExpiredAsync(new[] { ResourceStrings.GetString(187408) });
        }

        // Ensure that previously running request is killed, to ensure that we don't update values later on from previous version.
        this.versionApiCancellation?.Cancel();

        // Fresh CancellationTokenSource
        this.versionApiCancellation = new CancellationTokenSource();

        // Capture Ref to the Task Cancellation token to relinquish responsibility to the previous set of waiters.
        var cancellationToken = this.versionApiCancellation.Token;
        // Starts false so that a cancelled or failed fetch writes nothing in the `finally` block.
        var isExpiryChanged = false;

        try
        {
            try
            {
                var data = await this.cacheService.Value.GetAsync(
                    ResourceStrings.GetString(187408),
                    async token => await this.RequestServerVersionAsync(token),
                    cancellationToken);

                // If expiry has changed, we need to proceed to send message, and update keystore appropriately
                cancellationToken.ThrowIfCancellationRequested();

                // With nothing stored or loaded, the first result always counts as a change, so
                // the new record gets saved.
                if (this.versionCheckInfo == null)
                {
                    this.versionCheckInfo = new VersionCheckInfo
                    {
                        Version = this.deviceCapabilities.Value.AppVersion,
                        ExpiryDate = data?.ExpiryDate
                    };

                    isExpiryChanged = true;
                }
                else
                {
                    // For example, a held expiry X and a fetched expiry Y give true and a save,
                    // while X and X give no write; a null result sets the expiry to null.
                    isExpiryChanged = this.versionCheckInfo.ExpiryDate != data?.ExpiryDate;
                    this.versionCheckInfo.ExpiryDate = data?.ExpiryDate;
                }
            }
            catch (OperationCanceledException)
            {
                // We can ignore any cancelled Task.
            }
            catch (Exception ex)
            {
                // Any other failure is logged and swallowed, and the result then comes from
                // whatever record was already held.
                await this.logger.Value.LogHandledExceptionAsync(ex);
            }
        }
        finally
        {
            if (isExpiryChanged)
            {
                // Ensure we save the data after everything has completed.
                await this.keyStore.Value.SaveStringAsync(ResourceStrings.GetString(187426), JsonConvert.SerializeObject(this.versionCheckInfo));
            }
        }

        // With no record, for example after the first fetch failed, the result is false.
        return this.versionCheckInfo?.IsExpired ?? false;
    }

    /// <summary>
    /// Returns true only when nothing is in memory and no stored record matches the app version; a
    /// matching record is kept as a side effect. For example, stored "2.0" with app "2.1" gives
    /// true.
    /// </summary>
    private async Task<bool> RequiresRefreshAsync()
    {
        if (this.versionCheckInfo != null)
        {
            return false;
        }

        var currentVersionInfo = await this.GetCurrentVersionInfoAsync();
        if (currentVersionInfo == null)
        {
            return true;
        }

        this.versionCheckInfo = currentVersionInfo;
        return false;
    }

    private async Task<VersionCheckInfo> GetCurrentVersionInfoAsync()
    {
        var appVersion = this.deviceCapabilities.Value.AppVersion;
        var storedVersionInfo = await this.ReadStoredVersionInfoAsync();

        // A missing record or a null `Version` gives null, the same as a version that doesn't
        // match.
        return storedVersionInfo?.Version?.Equals(appVersion) == true ? storedVersionInfo : null;
    }

    private async Task<CardConfiguration> RequestServerVersionAsync(CancellationToken cancellationToken)
    {
        try
        {
            var appVersion = this.deviceCapabilities.Value.AppVersion;
            var device = this.deviceCapabilities.Value.Platform;
            // Sends the enum member's name as the device name.
            string deviceName = System.Enum.GetName(typeof(Platform), device);

            var versionInfo = await this.systemApi.Value.GetConfigurationAsync(appVersion, deviceName, cancellationToken);

            // Checked after the call, so a request that a newer call has superseded neither
            // broadcasts nor returns data.
            cancellationToken.ThrowIfCancellationRequested();

            // Sent only when the cache service actually invokes this factory.
            this.messenger.Value.Send(new RedirectSettingsChangedMessage(this, RedirectSettingsPayload.From(versionInfo)));

            return versionInfo;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            // `HttpRequestException` is rethrown without being logged here, and every other error
            // is logged before the rethrow so the caller still sees it.
            if (ex is not HttpRequestException)
            {
                // The logging task is not awaited, so the rethrow isn't delayed.
                TaskExtensions.ObserveFaults(this.logger.Value.LogHandledExceptionAsync(ex));
            }

            throw;
        }
    }

    private async Task<VersionCheckInfo> ReadStoredVersionInfoAsync()
    {
        var versionJson = await this.keyStore.Value.GetStringAsync(ResourceStrings.GetString(187446));
        if (!string.IsNullOrEmpty(versionJson))
        {
            try
            {
                // Malformed JSON is treated the same as a missing value.
                return JsonConvert.DeserializeObject<VersionCheckInfo>(versionJson);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        return null;
    }

    private async Task UpdateForceCheckAsync()
    {
        var lastKnownVersionCheck = await this.ReadStoredVersionInfoAsync();

        // Not set, first time only should register a forceUpdate
        if (string.IsNullOrEmpty(lastKnownVersionCheck?.Version))
        {
            // With no stored version, the flag is written as enabled.
            await this.keyStore.Value.SaveStringAsync(ResourceStrings.GetString(187466), AnalyticsEvents.ForceCheckEnabled);
        }
        else if (lastKnownVersionCheck.Version != this.deviceCapabilities.Value.AppVersion)
        {
            // AppVersion has changed, update preference
            await this.keyStore.Value.SaveStringAsync(ResourceStrings.GetString(187466), lastKnownVersionCheck.Version);
        }
        else
        {
            // When the versions match, the flag is written only if the preference is empty, so an
            // existing value is kept.
            var forceCheck = await this.keyStore.Value.GetStringAsync(ResourceStrings.GetString(187466));
            if (string.IsNullOrEmpty(forceCheck))
            {
                await this.keyStore.Value.SaveStringAsync(ResourceStrings.GetString(187466), AnalyticsEvents.ForceCheckEnabled);
            }
        }
    }
}
