/*
 * Handles forced sign-out, loading of linked policies and lookup of the current session.
 * ForceLogoutAsync waits for pending cleanup, lets only one forced logout run at a time through an
 * interlocked counter, and then navigates, stores the status or logs out depending on app state
 * and status. GetAllLinkedPoliciesAsync returns stored policies or falls back to access
 * verification. GetSessionAsync needs configuration to be ready and both a membership id and a
 * suffix.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Handlers;
using Refit;
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
    {
        private async Task SyncAccountStateAsync()
        {
            // A fault in the pending cleanup task is thrown here, before the guard is taken.
            await this.pendingCleanupTask;
        }

        public async Task ForceLogoutAsync(ServiceCategory status)
        {
            await this.SyncAccountStateAsync();

            // Atomically moves 0 to 1, so an overlapping call sees 1 and returns at once without
            // doing anything.
            if (Interlocked.CompareExchange(ref activeInstanceCount, 1, 0) != 0)
            {
                return;
            }

            try
            {
                // This is read once, so the same value decides both navigation and persistence
                // below.
                bool isAppRunning = this.loginCoordinator.Value.IsAppRunning;
                await this.policyLinker.Value.DismissWaitAsync();

                string pageKey = await this.registrationHandler.Value.InvokeOnMainThreadAsync<string>(this.GetCurrentPageKey);
                // Navigation happens only when the app is running and is not already on that page.
                if (pageKey != ResourceStrings.GetString(58689) && isAppRunning)
                {
                    this.isLoggingOut = true;
                    this.navigationService.Value.NavigateTo(ResourceStrings.GetString(58689), status);
                }

                if (!isAppRunning)
                {
                    // When the app is not running, the status is saved as an int in place of
                    // navigating.
                    await ((IDataStore)this.insecureKeyStore.Value).SaveIntAsync(ResourceStrings.GetString(58844), (int)status);
                }

                // These two statuses wait for idle and do not call LogoutAsync.
                if (status == ServiceCategory.Option9 || status == ServiceCategory.Option14)
                {
                    await this.WaitForIdleAsync();
                }
                else
                {
                    await this.LogoutAsync();
                }
            }
            catch (Exception exception)
            {
                // The exception is logged and swallowed, so the caller never sees a failure.
                await this.logger.Value.LogHandledExceptionAsync(exception);
            }
            finally
            {
                this.isLoggingOut = false;
                // Resetting in finally lets later calls proceed even after a failure.
                Interlocked.Exchange(ref activeInstanceCount, 0);
            }
        }

        private async Task<VerificationResult> GetAllLinkedPoliciesAsync(CancellationToken cancellationToken = default)
        {
            // This is set true only when the verification fallback below is taken.
            this.isRegistering = false;
            try
            {
                Policy2[] all = await this.loginStateStore.Value.GetAllLinkedPoliciesAsync(cancellationToken);
                // A call cancelled during the fetch throws here rather than returning policies.
                cancellationToken.ThrowIfCancellationRequested();
                if (all != null)
                {
                    return new VerificationResult(all);
                }

                this.isRegistering = true;
                return await this.loginStateStore.Value.PerformAccessVerificationAsync(cancellationToken);
            }
            catch (ApiException apiException)
            {
                await this.logger.Value.LogHandledExceptionAsync(apiException);
                this.navigationService.Value.NavigateTo(ResourceStrings.GetString(59047), OnboardingErrorViewModel.ErrorReason.GetMembershipsApi);
                // Only ApiException is turned into this after error navigation; other exceptions
                // propagate unchanged.
                throw new HandledException(ResourceStrings.GetString(59075));
            }
        }

        public async Task<LookupResult> GetSessionAsync(bool forceRefresh)
        {
            await this.configurationProvider.Value.IsReadyAsync();

            if (!this.configurationProvider.Value.MembershipId.HasValue || !this.configurationProvider.Value.Suffix.HasValue)
            {
                // A missing id or suffix gives null, not an exception.
                return null;
            }

            return await this.GetSessionAsync(this.configurationProvider.Value.MembershipId.Value, this.configurationProvider.Value.Suffix.Value, forceRefresh);
        }
    }
}
