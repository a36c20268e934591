/*
 * Decides which named destination the app opens to at startup, based on sign-in and onboarding
 * state. GetStartupDestinationAsync first checks sign-in, which needs both a true flag in the
 * secure key store and a cached membership for the current policy. The signed-in path may log out,
 * may switch to the first active policy, then waits for membership readiness. The signed-out path
 * logs out while it reads onboarding state. The injected services are wrapped in Lazy, so each is
 * created only when a path first reads its Value.
 */
#pragma warning disable
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    internal sealed class StartupRouter : StartupRouterBase
    {
        private readonly System.Lazy<IOnboardingStatus> onboardingStatus;
        private readonly System.Lazy<ILogoutService> logoutService;
        private readonly System.Lazy<MembershipService> membershipService;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly System.Lazy<PolicyService> policyService;
        private readonly System.Lazy<ICacheService> cacheService;

        public StartupRouter(System.Lazy<IOnboardingStatus> onboardingStatus, System.Lazy<ILogoutService> logoutService, System.Lazy<MembershipService> membershipService, Lazy<ISecureKeyStore> secureKeyStore, System.Lazy<PolicyService> policyService, System.Lazy<ICacheService> cacheService)
        {
            this.onboardingStatus = onboardingStatus;
            this.logoutService = logoutService;
            this.membershipService = membershipService;
            this.secureKeyStore = secureKeyStore;
            this.policyService = policyService;
            this.cacheService = cacheService;
        }

        /// <summary>
        /// A null token becomes CancellationToken.None. The sign-in check itself is not
        /// cancellable, and the token is only checked after it finishes.
        /// </summary>
        public async Task<NamedValue> GetStartupDestinationAsync(CancellationToken? cancellationToken = null)
        {
            CancellationToken token = cancellationToken ?? CancellationToken.None;
            bool isSignedIn = await IsSignedInAsync().ConfigureAwait(false);
            token.ThrowIfCancellationRequested();
            if (isSignedIn)
            {
                return await GetSignedInDestinationAsync(token).ConfigureAwait(false);
            }

            return await GetSignedOutDestinationAsync(token).ConfigureAwait(false);
        }

        private async Task<NamedValue> GetSignedInDestinationAsync(CancellationToken cancellationToken)
        {
            // When logout is required, the session is cleared and that destination is returned
            // without touching policy or membership state.
            if (await RequiresLogoutAsync().ConfigureAwait(false))
            {
                await logoutService.Value.LogoutAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                return NamedValue.Create(ResourceStrings.GetString(55649));
            }

            // A missing or null flag reads as false, so the policy switch is skipped.
            bool? switchToFirstActivePolicy = await ((IDataStore)secureKeyStore.Value).GetBoolAsync(ResourceStrings.GetString(55830)).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            if (switchToFirstActivePolicy.GetValueOrDefault())
            {
                await policyService.Value.SwitchToFirstActivePolicyOnLaunchAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
            }

            // The result of IsReadyAsync is discarded. Only its completion matters before the
            // signed-in destination is returned.
            await membershipService.Value.IsReadyAsync().ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            return NamedValue.Create(ResourceStrings.GetString(55855));
        }

        private async Task<NamedValue> GetSignedOutDestinationAsync(CancellationToken cancellationToken)
        {
            // Both onboarding queries start before any await, so they run alongside the logout
            // below. The second query is not part of WhenAll and is awaited only when it is
            // needed.
            Task<bool> hasCompletedTask = onboardingStatus.Value.HasCompletedAsync();
            Task<bool> hasInitialOnboardedTask = onboardingStatus.Value.HasInitialOnboardedAsync();
            // Signing out is repeated on every signed-out start. A fault in either the logout or
            // the completed check surfaces here.
            await Task.WhenAll(new Task[] { hasCompletedTask, logoutService.Value.LogoutAsync() }).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            bool hasCompleted = await hasCompletedTask.ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            // When onboarding has not been completed, it is marked complete now and a different
            // destination is returned, so the next signed-out launch falls through to the branch
            // below.
            if (!hasCompleted)
            {
                await onboardingStatus.Value.CompleteAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                return NamedValue.Create(ResourceStrings.GetString(56175));
            }

            bool hasInitialOnboarded = await hasInitialOnboardedTask.ConfigureAwait(false);
            // The negated value is passed on. For example, a false result from
            // HasInitialOnboardedAsync sends true as the destination argument.
            return NamedValue.Create(ResourceStrings.GetString(56300), (object)!hasInitialOnboarded);
        }

        private async Task<bool> IsSignedInAsync()
        {
            bool isSignInRecorded = await IsSignInRecordedAsync().ConfigureAwait(false);
            bool hasCachedMembership = await HasCachedMembershipAsync().ConfigureAwait(false);
            // Both lookups have already been awaited in sequence, so both run even when the first
            // returns false.
            return isSignInRecorded & hasCachedMembership;
        }

        private async Task<bool> IsSignInRecordedAsync()
        {
            bool? value = await ((IDataStore)secureKeyStore.Value).GetBoolAsync(ResourceStrings.GetString(55456)).ConfigureAwait(false);
            return value.GetValueOrDefault();
        }

        private async Task<bool> HasCachedMembershipAsync()
        {
            Policy2 policy = await policyService.Value.GetCurrentPolicyAsync().ConfigureAwait(false);
            // With no current policy there is no identifier to look up a cached membership, so the
            // user counts as signed out.
            if (policy == null)
            {
                return false;
            }

            Membership2 membership = await cacheService.Value.GetCachedValueAsync<Membership2>(ResourceStrings.GetString(55338), (IMembershipIdentifier)policy).ConfigureAwait(false);
            // A cached entry only counts when both its id and its suffix have values.
            return membership != null && membership.MembershipId.HasValue && membership.MembershipSuffix.HasValue;
        }

        private async Task<bool> RequiresLogoutAsync()
        {
            bool? value = await ((IDataStore)secureKeyStore.Value).GetBoolAsync(ResourceStrings.GetString(55551)).ConfigureAwait(false);
            // The stored flag is inverted. True means no logout, while false or a missing value
            // (null, which becomes false, which becomes true) forces a logout.
            return !value.GetValueOrDefault();
        }
    }
}
