namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Authentication Service.
    /// </summary>
    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
    {
        /// <summary>
        /// Restores the pending login, or clears the cached sessions when there is none.
        /// </summary>
        /// <param name="isForced">Whether the pending user is fetched forcibly.</param>
        /// <returns>The task.</returns>
        private async Task RestoreLoginAsync(bool isForced)
        {
            await this.SyncAccountStateAsync();
            try
            {
                await loginLock.WaitAsync();
                await this.policyLinker.Value.ShowWaitAsync();
                await this.ResetSessionStateAsync();

                // The early return below still runs the finally block, so the wait indicator is
                // dismissed and the lock released on every path.
                var pendingUser = await this.GetPendingUserAsync(isForced);
                if (!pendingUser.IsNumeric)
                {
                    await this.ApplyUserAsync(pendingUser);
                    return;
                }

                await this.policyLinker.Value.ShowWaitAsync();
                this.LogSessionEvent(StringTable.Text015, null, null);
                await this.ClearCachedSessionsAsync(false);
            }
            catch (Exception ex)
            {
                // Exceptions are passed to the handler and not rethrown, so callers of this method
                // never see a failure.
                await this.HandleErrorAsync(ex);
            }
            finally
            {
                await this.policyLinker.Value.DismissWaitAsync();
                loginLock.Release();
            }
        }

        /// <summary>
        /// Verifies the current session and opens the home screen when it is valid.
        /// </summary>
        /// <param name="forceReset">Whether the user is saved with a forced reset.</param>
        /// <returns>The task.</returns>
        private async Task VerifySessionAsync(bool forceReset)
        {
            // One token bounds both the user lookup and the session fetch, so together they share
            // a single sessionLifetime budget rather than each getting its own.
            var timeoutSource = new CancellationTokenSource(this.sessionLifetime);
            var currentState = await this.GetCurrentUserAsync(timeoutSource.Token);
            await this.policyLinker.Value.ShowWaitAsync();

            // A null or unverified state is handed to SaveUserAsync as is; no policy is set and
            // the home screen is not opened from here.
            if (currentState == null || !currentState.HasActivePolicy)
            {
                await this.SaveUserAsync(currentState, forceReset);
                return;
            }

            var currentPolicy = currentState.FirstPolicy;
            await this.loginStateStore.Value.SetCurrentPolicyAsync(currentPolicy, true);

            var outcome = await this.FetchSessionAsync(currentState.Policies, currentPolicy, timeoutSource.Token);
            // Only the default outcome means there is nothing left to process; any other outcome
            // is handled instead of navigating.
            if (outcome != default(PermissionStatus2))
            {
                await this.ProcessUserAsync(outcome);
                return;
            }

            // The wait indicator is dismissed only on this path; the earlier returns leave it
            // shown.
            await this.policyLinker.Value.DismissWaitAsync();
            this.NavigateToHome();
        }

        /// <summary>
        /// Waits until the configuration is ready and the service is idle.
        /// </summary>
        /// <returns>The task.</returns>
        private async Task WaitUntilReadyAsync()
        {
            await this.configurationProvider.Value.IsReadyAsync();
            await this.WaitForIdleAsync();
        }

        /// <summary>
        /// Marks the user as authenticated and checks the login state.
        /// </summary>
        /// <returns>The task.</returns>
        private async Task CompleteLoginAsync()
        {
            // The flag is set before the check so that the check sees the user as authenticated.
            this.isAuthenticated = true;
            await this.CheckLoginStateAsync(true);
        }
    }
}
