/*
 * Ends a user session, saves a new session's membership settings and runs the re-authentication
 * flow for SessionManager. Logout is guarded by an interlocked flag plus sessionLock, while
 * re-authentication holds tokenLock behind a wait indicator. Both route step failures to handlers
 * rather than throwing, and release their locks in finally blocks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims;

internal sealed partial class SessionManager : ISessionService, IPolicyLinking
{
    public async Task LogoutAsync()
    {
        // The flag swaps from 0 to 1 only when no logout is running, so an overlapping call
        // returns at once instead of queuing on sessionLock.
        if (Interlocked.CompareExchange(ref loginAttemptCount, 1, 0) != 0)
        {
            return;
        }

        await sessionLock.WaitAsync();
        try
        {
            try
            {
                // Any exception in these teardown steps skips the remaining ones and is logged
                // below rather than thrown to the caller.
                await ResetAsync();
                lazyMessenger.Value.Send(new ObjectRequest(this));
                await configurationService.Value.EnableRedirectionAsync(false);
                lazyPreferenceStore.Value.Stop(true);
                await lazyUserProfileService.Value.UnregisterPnsHandleAsync();
                lazyNavigationService.Value.CloseEngagement();
                // These deletions run concurrently; if any fails, the awaited exception reaches
                // the catch block.
                await Task.WhenAll(
                    lazyStorageService.Value.DeleteItemAsync(StringTable3.GetString(39394)),
                    lazyStorageService.Value.DeleteItemAsync(StringTable3.GetString(39374)),
                    lazyTokenProvider.Value.CancelNotificationsAsync(),
                    lazySessionCache.Value.ClearAsync(),
                    lazyConnectivityMonitor.Value.ClearCacheAsync(),
                    lazyLogSink.Value.DeleteAllSavedClaimAsync(),
                    lazyClock.Value.LogoutMessagingAsync(),
                    lazyAppState.Value.ClearCacheAsync());
            }
            catch (Exception ex)
            {
                await lazyDeviceRegistry.Value.LogHandledExceptionAsync(ex);
            }
        }
        finally
        {
            try
            {
                // Runs even when teardown failed, so stored data and account state are cleared
                // regardless.
                await lazyStorageService.Value.ClearAsync();
                await lazyAccountService.Value.ClearAsync();
                await lazyFeatureFlags.Value.SetUnlockedAsync();
                lazyMessenger.Value.Send(new PlainWrapper(this));
            }
            finally
            {
                // The lock is released before the flag resets, so a new logout can pass the guard
                // only once the lock is free.
                sessionLock.Release();
                Interlocked.Exchange(ref loginAttemptCount, 0);
            }
        }
    }

    public async Task SaveSettingsAsync(MembershipInfo settings)
    {
        // The writes run concurrently; if one fails, its exception propagates and the analytics
        // event is not logged.
        await Task.WhenAll(
            lazyStorageService.Value.SaveIntAsync(StringTable3.GetString(39262), 0),
            lazyAccountService.Value.SetDataAsync(settings),
            ((IPreferenceStore)lazyLoginService.Value).SaveStringAsync(StringTable3.GetString(39204), settings.HashedMembershipIdentifier),
            lazyUserProfileService.Value.QueuePnsHandleRegistrationAsync(),
            SaveDateTimeAsync());
        analyticsService.Value.LogEvent(StringTable.Text035, null, false, true, null);
    }

    public async Task SetLoggingOutAsync(bool forceDismiss)
    {
        // Runs before tokenLock is taken and outside the try, so its failure propagates without
        // dismissing the wait indicator.
        await RefreshTokenAsync();
        try
        {
            try
            {
                await tokenLock.WaitAsync();
                await lazySyncService.Value.ShowWaitAsync();
                await RestoreStateAsync();
                var result = await AuthenticateAsync(forceDismiss);
                if (!result.IsNumeric)
                {
                    await HandleLoginResultAsync(result);
                    // Returning still passes through the finally block, which dismisses the
                    // indicator and releases tokenLock.
                    return;
                }

                await lazySyncService.Value.ShowWaitAsync();
                LogSessionEvent(StringTable2.Text015, null, null);
                await PrefetchAsync(false);
            }
            catch (Exception ex)
            {
                await HandleErrorAsync(ex);
            }
        }
        finally
        {
            await lazySyncService.Value.DismissWaitAsync();
            tokenLock.Release();
        }
    }
}
