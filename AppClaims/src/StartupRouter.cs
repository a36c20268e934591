/*
 * Chooses the destination to open at startup as a NamedValue built from StringTable3 keys, based
 * on stored boolean flags, the current policy's cached membership info and the onboarding state.
 * The public method first checks whether setup is done, then either resolves a destination for a
 * set-up user or runs the onboarding branch. Along the way it may log out, switch policy or mark
 * onboarding complete.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class StartupRouter : IStartupDestinationProvider
    {
        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is only created on its first .Value, and a
        /// path creates only the services it uses.
        /// </summary>
        private readonly Lazy<IOnboardingService> onboardingService;
        private readonly Lazy<ISessionService> sessionService;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IStorageService> storageService;
        private readonly Lazy<IPolicyService> policyService;
        private readonly Lazy<ICacheService2> cacheService;

        public StartupRouter(
            Lazy<IOnboardingService> onboarding,
            Lazy<ISessionService> session,
            Lazy<IMembershipSession> membership,
            Lazy<IStorageService> storage,
            Lazy<IPolicyService> policies,
            Lazy<ICacheService2> cache)
        {
            onboardingService = onboarding;
            sessionService = session;
            membershipSession = membership;
            storageService = storage;
            policyService = policies;
            cacheService = cache;
        }

        public async Task<NamedValue> GetStartupDestinationAsync(System.Threading.CancellationToken? cancellationToken = null)
        {
            // A null token becomes CancellationToken.None, so the later cancellation checks never
            // throw when no token is given.
            var token = cancellationToken ?? System.Threading.CancellationToken.None;

            var isOnboardingComplete = await IsOnboardingCompleteAsync().ConfigureAwait(false);
            // The token is never passed to the services; it is only checked between awaited steps,
            // so cancellation takes effect after the current step finishes.
            token.ThrowIfCancellationRequested();

            if (isOnboardingComplete)
            {
                return await ResolveDestinationAsync(token).ConfigureAwait(false);
            }

            return await CompleteOnboardingAsync(token).ConfigureAwait(false);
        }

        private async Task<NamedValue> ResolveDestinationAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Reads a different storage key than IsFeatureEnabledAsync, and a missing value counts
            // as disabled, which logs out and returns a fixed destination.
            if (await IsFeatureDisabledAsync().ConfigureAwait(false))
            {
                await sessionService.Value.LogoutAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                return NamedValue.Create(StringTable3.Get(39303));
            }

            var switchPolicyOnLaunch = await storageService.Value.GetBoolAsync(StringTable3.Get(39314)).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            // A null stored value becomes false, so the policy switch only runs on an explicit
            // true.
            if (switchPolicyOnLaunch.GetValueOrDefault())
            {
                await policyService.Value.SwitchToFirstActivePolicyOnLaunchAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
            }

            // The bool result is discarded; the call is awaited only so that it finishes before
            // the destination is returned.
            await membershipSession.Value.IsReadyAsync().ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            return NamedValue.Create(StringTable3.Get(39289));
        }

        private async Task<NamedValue> CompleteOnboardingAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Both onboarding queries start at once; the second runs alongside the others and is
            // only awaited on the completed branch.
            var hasCompletedTask = onboardingService.Value.HasCompletedAsync();
            var hasInitialOnboardedTask = onboardingService.Value.HasInitialOnboardedAsync();
            // Logout runs in parallel with the completion check, so every onboarding path logs out
            // before it returns.
            await Task.WhenAll(new[]
            {
                hasCompletedTask,
                sessionService.Value.LogoutAsync(),
            }).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            // The task has already finished inside WhenAll, so this await only reads its result.
            var hasCompleted = await hasCompletedTask.ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            if (!hasCompleted)
            {
                // Onboarding is marked complete before the destination is returned, so the next
                // launch sees it as completed.
                await onboardingService.Value.CompleteAsync().ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();
                return NamedValue.Create(StringTable3.Get(39292));
            }

            var hasInitialOnboarded = await hasInitialOnboardedTask.ConfigureAwait(false);
            // The flag carried is the inverse of the query: hasInitialOnboarded false gives true.
            return NamedValue.CreateWithValue(StringTable3.Get(39244), !hasInitialOnboarded);
        }

        private async Task<bool> IsOnboardingCompleteAsync()
        {
            var isFeatureEnabled = await IsFeatureEnabledAsync().ConfigureAwait(false);
            var hasValidMembership = await HasValidMembershipAsync().ConfigureAwait(false);
            // Both checks are awaited one after the other before being combined, so both storage
            // and policy are always queried.
            return isFeatureEnabled & hasValidMembership;
        }

        private async Task<bool> IsFeatureEnabledAsync()
        {
            var isEnabled = await storageService.Value.GetBoolAsync(StringTable3.Get(39376)).ConfigureAwait(false);
            // A missing stored value counts as false.
            return isEnabled.GetValueOrDefault();
        }

        private async Task<bool> IsFeatureDisabledAsync()
        {
            var isEnabled = await storageService.Value.GetBoolAsync(StringTable3.Get(39328)).ConfigureAwait(false);
            return !isEnabled.GetValueOrDefault();
        }

        private async Task<bool> HasValidMembershipAsync()
        {
            var currentPolicy = await policyService.Value.GetCurrentPolicyAsync().ConfigureAwait(false);
            // With no current policy there is no cache key to look up, so membership counts as
            // invalid.
            if (currentPolicy == null)
            {
                return false;
            }

            var membershipInfo = await cacheService.Value.GetCachedValueAsync<MembershipInfo>(StringTable3.Get(38428), currentPolicy).ConfigureAwait(false);
            // The cached entry counts only when both MembershipId and MembershipSuffix have
            // values; an entry with only an id gives false.
            return membershipInfo != null && membershipInfo.MembershipId.HasValue && membershipInfo.MembershipSuffix.HasValue;
        }
    }
}
