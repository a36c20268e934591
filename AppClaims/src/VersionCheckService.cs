/*
 * Decides whether the installed app version has expired by combining a locally stored version
 * record with configuration fetched from the system API through a cache. CheckVersionAsync drives
 * the flow: it first records an application-version value in storage, then loads the stored record
 * into the versionCheckInfo field if that record matches the running version, then reads the
 * configuration through the cache with GetVersionCheckInfo as the fetch callback. The field
 * persists between calls and is written back to storage only when it is new or its expiry date
 * changed. A call cancels the token of the previous call.
 */
namespace App.Claims;

using DeviceCapabilities = Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Common;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services;
using Bravavel.Mobile.MyBravavel.Core.Services.Caching;
using Bravavel.Mobile.MyBravavel.Core.Services.VersionCheck;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

internal sealed class VersionCheckService : IVersionChecker, IStartable
{
    private readonly Lazy<ISystemApi> systemApi;
    private readonly Lazy<IDeviceService> deviceService;
    private readonly Lazy<IExceptionLogger> crashReportingService;
    private readonly Lazy<ICacheService2> cacheService;
    private readonly Lazy<IStorageService> cachedStorageService;
    private readonly Lazy<IMessenger> messenger;
    /// <summary>
    /// In-memory record kept across calls; null until loaded from storage or built from the first
    /// response.
    /// </summary>
    private VersionCheckInfo? versionCheckInfo;

    /// <summary>
    /// Belongs to the most recent CheckVersionAsync call, so a newer call cancels an older one
    /// still waiting.
    /// </summary>
    private CancellationTokenSource? cancellationTokenSource;

    public VersionCheckService(
        Lazy<ISystemApi> systemApi,
        Lazy<IExceptionLogger> crashReportingService,
        Lazy<IDeviceService> deviceService,
        Lazy<ICacheService2> cacheService,
        Lazy<IStorageService> cachedStorageService,
        Lazy<IMessenger> messenger)
    {
        this.systemApi = systemApi;
        this.crashReportingService = crashReportingService;
        this.deviceService = deviceService;
        this.cacheService = cacheService;
        this.cachedStorageService = cachedStorageService;
        this.messenger = messenger;
    }

    /// <summary>
    /// Autofac calls Start for IStartable registrations; it does nothing, so nothing loads until
    /// the first CheckVersionAsync.
    /// </summary>
    public void Start()
    {
    }

    /// <summary>
    /// Check Version Async.
    /// </summary>
    /// <param name="forceRefresh">Expire the cached version check data before checking.</param>
    /// <returns>Whether the installed version has expired.</returns>
    public async Task<bool> CheckVersionAsync(bool forceRefresh = false)
    {
        // With an unknown platform no check is made and the version is reported as not expired.
        if (this.deviceService.Value.Platform == DeviceCapabilities.Platform.Unknown)
        {
            return false;
        }

        await this.HandleAndroidUpgrade();

        // True means no usable stored record exists, so the cached configuration is expired to
        // force a fresh fetch, just as forceRefresh does.
        if (await this.EnsureVersionCheckInfo() || forceRefresh)
        {
            await this.cacheService.Value.SetExpiredAsync(new[] { CachedStorageHelper.VersionCheckKey });
        }

        bool result = false;
        this.cancellationTokenSource?.Cancel();
        this.cancellationTokenSource = new CancellationTokenSource();
        var token = this.cancellationTokenSource.Token;

        try
        {
            try
            {
                // The cache falls back to GetVersionCheckInfo; the response may be null, leaving
                // the expiry date null.
                CardConfiguration? versionCheckInfoResponse = await this.cacheService.Value.GetAsync<CardConfiguration>(CachedStorageHelper.VersionCheckKey, this.GetVersionCheckInfo, token);

                token.ThrowIfCancellationRequested();

                // Check to see if cached data is present
                if (this.versionCheckInfo == null)
                {
                    // Not present. Create a fake versionCheckInfo and use that instead.
                    this.versionCheckInfo = new VersionCheckInfo { Version = this.deviceService.Value.AppVersion, ExpiryDate = versionCheckInfoResponse?.ExpiryDate };
                    // A newly built record always counts as changed so the finally block persists
                    // it.
                    result = true;
                }
                else
                {
                    DateTime? versionCheckInfoResponseExpiryDate = this.versionCheckInfo.ExpiryDate;
                    DateTime? responseExpiryDate = versionCheckInfoResponse?.ExpiryDate;

                    // Changed when exactly one side has a date, or both have dates that differ;
                    // for example, a stored date with no date in the response yields true.
                    result = versionCheckInfoResponseExpiryDate.HasValue != responseExpiryDate.HasValue || (versionCheckInfoResponseExpiryDate.HasValue && versionCheckInfoResponseExpiryDate.GetValueOrDefault() != responseExpiryDate.GetValueOrDefault());
                    this.versionCheckInfo.ExpiryDate = versionCheckInfoResponse?.ExpiryDate;
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                // Other failures are logged and leave result false, so nothing is saved and the
                // existing record decides the return value.
                await this.crashReportingService.Value.LogHandledExceptionAsync(exception);
            }
        }
        finally
        {
            // Runs even after a swallowed cancellation, but result is only true if a comparison
            // completed.
            if (result)
            {
                await this.cachedStorageService.Value.SaveStringAsync(CachedStorageHelper.VersionCheckKey, JsonConvert.SerializeObject(this.versionCheckInfo));
            }
        }

        // If the fetch failed before any record existed, the field stays null and this returns
        // false.
        return this.versionCheckInfo?.IsExpired == true;
    }

    /// <summary>
    /// Returns true only when nothing is in memory and no stored record matches the running
    /// version.
    /// </summary>
    private async Task<bool> EnsureVersionCheckInfo()
    {
        if (this.versionCheckInfo == null)
        {
            VersionCheckInfo? localVersionCheckInfo = await this.GetLocallySavedVersion();
            if (localVersionCheckInfo == null)
            {
                return true;
            }

            this.versionCheckInfo = localVersionCheckInfo;
        }

        return false;
    }

    private async Task<VersionCheckInfo?> GetLocallySavedVersionCheck()
    {
        string cachedVersionCheckInfoJson = await this.cachedStorageService.Value.GetStringAsync(CachedStorageHelper.VersionCheckKey);
        // Empty or malformed stored JSON is treated the same as no record.
        if (string.IsNullOrEmpty(cachedVersionCheckInfoJson))
        {
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<VersionCheckInfo>(cachedVersionCheckInfoJson);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Fetch callback for the cache; it broadcasts the response through the messenger before
    /// returning it.
    /// </summary>
    private async Task<CardConfiguration?> GetVersionCheckInfo(CancellationToken cancellationToken)
    {
        try
        {
            string? appVersion = this.deviceService.Value.AppVersion;
            string? platform = Enum.GetName(typeof(DeviceCapabilities.Platform), this.deviceService.Value.Platform);
            CardConfiguration? configuration = await this.systemApi.Value.GetConfigurationAsync(appVersion, platform, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            this.messenger.Value.Send(new ValueHolder(this, configuration));
            return configuration;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception e)
        {
            // HTTP failures are rethrown without logging; other errors are logged without
            // awaiting, then rethrown to the cache.
            if (e is not HttpRequestException)
            {
                TaskExtensions.FireAndForget(this.crashReportingService.Value.LogHandledExceptionAsync(e));
            }

            throw;
        }
    }

    private async Task<VersionCheckInfo?> GetLocallySavedVersion()
    {
        string? appVersion = this.deviceService.Value.AppVersion;
        VersionCheckInfo? localVersionCheckInfo = await this.GetLocallySavedVersionCheck();
        // Null when there is no record, the record has no version, or its version differs from the
        // running one.
        if (localVersionCheckInfo?.Version?.Equals(appVersion) != true)
        {
            return null;
        }

        return localVersionCheckInfo;
    }

    /// <summary>
    /// Writes an application-version entry from the stored record before that record is checked
    /// against the running version.
    /// </summary>
    private async Task HandleAndroidUpgrade()
    {
        VersionCheckInfo? localVersionCheckInfo = await this.GetLocallySavedVersionCheck();
        if (string.IsNullOrEmpty(localVersionCheckInfo?.Version))
        {
            await this.cachedStorageService.Value.SaveStringAsync(CachedStorageHelper.ApplicationVersion, StringTable.Text029);
            return;
        }

        // On a matching version the default is written only if no entry exists yet, so an earlier
        // value is kept.
        if (localVersionCheckInfo?.Version == this.deviceService.Value.AppVersion)
        {
            string applicationPlatform = await this.cachedStorageService.Value.GetStringAsync(CachedStorageHelper.ApplicationVersion);

            if (string.IsNullOrEmpty(applicationPlatform))
            {
                await this.cachedStorageService.Value.SaveStringAsync(CachedStorageHelper.ApplicationVersion, StringTable.Text029);
            }
        }
        else
        {
            // Non-null here because the empty-version case returned above; the older stored
            // version is recorded.
            await this.cachedStorageService.Value.SaveStringAsync(CachedStorageHelper.ApplicationVersion, localVersionCheckInfo!.Version);
        }
    }
}
