/*
 * Signs the user out: it announces the logout, clears session state across several services and
 * stores, then in a finally block wipes the secure store and configuration and announces the
 * authority change. An Interlocked flag drops overlapping calls, and refreshLock is held for the
 * whole sequence so other holders of that lock cannot interleave with it. HandleMembershipAsync
 * stores new membership data concurrently, then sends a chat-closed message and logs an analytics
 * event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
    {
        public async Task LogoutAsync()
        {
            // Swaps the flag from 0 to 1; a call that finds it already 1 returns at once without
            // waiting, so a second concurrent logout is dropped rather than queued.
            if (Interlocked.CompareExchange(ref lazyInitCount, 1, 0) != 0)
            {
                return;
            }

            await refreshLock.WaitAsync();
            try
            {
                try
                {
                    LookupResult session = await GetSessionAsync(false).ConfigureAwait(false);
                    // With no session, the message carries an empty policy id rather than null.
                    string policyId = session?.Identifier?.ToString() ?? string.Empty;

                    messenger.Value.Send<LogoutRequestedMessage>(new LogoutRequestedMessage(this, policyId));

                    await ClearAllAsync();
                    await accountStateStore.Value.EnableRedirectionAsync(false);

                    sessionTimer.Value.Stop(true);
                    policyRepository.Value.CloseEngagement();
                    tokenRefresher.Value.CloseChatWindow();
                    tokenRefresher.Value.Logout();

                    await Task.WhenAll(
                        ((IDataStore)secureKeyStore.Value).DeleteItemAsync(ResourceStrings.GetString(58310)),
                        ((IDataStore)secureKeyStore.Value).DeleteItemAsync(ResourceStrings.GetString(58338)),
                        deviceRegistrar.Value.CancelNotificationsAsync(),
                        requestHandler.Value.ClearAsync(),
                        signOutHandler.Value.ClearCacheAsync(),
                        forcedLogoutHandler.Value.DeleteAllSavedClaimAsync(),
                        SignInLabel.Value.ClearCacheAsync()).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    // First-phase failures are logged and swallowed so the finally block still
                    // clears the stores and releases the lock.
                    await logger.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                try
                {
                    await ((IDataStore)secureKeyStore.Value).ClearAsync();
                    await configurationProvider.Value.ClearAsync();
                    await startupTracker.Value.SetUnlockedAsync();

                    messenger.Value.Send<AuthorityChangedMessage>(new AuthorityChangedMessage(this));
                }
                finally
                {
                    // These run even if the clearing above throws; the lock is released before the
                    // flag resets, so a new logout can only start after the lock is freed.
                    refreshLock.Release();
                    Interlocked.Exchange(ref lazyInitCount, 0);
                }
            }
        }

        private async Task HandleMembershipAsync(MembershipInfo membership)
        {
            // The four writes run concurrently; the message and analytics event follow only after
            // all of them complete, and any failure skips both.
            await Task.WhenAll(
                ((IDataStore)secureKeyStore.Value).SaveIntAsync(ResourceStrings.GetString(60832), 0),
                configurationProvider.Value.SetDataAsync(membership),
                ((IDataStore)appLifetimeKeystore.Value).SaveStringAsync(ResourceStrings.GetString(61075), membership.HashedMembershipIdentifier),
                SyncMembershipAsync()).ConfigureAwait(false);

            messenger.Value.Send<ChatClosedMessage>(new ChatClosedMessage(this));
            analyticsService.Value.LogEvent(AnalyticsEvents.MembershipUpdated, null, false, true, null);
        }
    }
}
