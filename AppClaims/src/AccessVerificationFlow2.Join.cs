namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Newtonsoft.Json;

    /// <summary>
    /// The members AccessVerificationFlow2's pieces call under other names than the pieces define them
    /// (the same steps as PolicyManager's), and the closures its pieces were written against.
    /// </summary>
    public abstract partial class AccessVerificationFlow2
    {
        private static Uri RedirectUri => ServiceUri;

        private Task LoadStateAsync() => this.WaitForPolicySwitchAsync();

        private Task<string> GetSessionIdAsync() => this.GetTokenAtTimeoutToRefresh();

        private Task<LookupResult> PrepareUserAsync(Policy2 policy) => this.GetSessionAsync(policy);

        private Task<PolicyCollection> LoadProfileAsync(VerificationResult result) => this.GetAccessStatusAsync(result);

        private Task SyncPoliciesAsync(Policy2[] oldPolicies, Policy2[] newPolicies, CancellationToken cancellationToken) => this.GetLinkedPoliciesAsync(oldPolicies, newPolicies, cancellationToken);

        private Task RegisterPairAsync(Policy2 oldPolicy, Policy2 newPolicy) => this.SaveAndNotifyAsync(newPolicy, oldPolicy);

        private Task<Policy2> GetCurrentMembershipAsync() => this.LoadCurrentPolicyAsync(CancellationToken.None);

        // As PolicyManager.SwitchCurrentPolicyAsync: store and announce the new policy; true for any new policy.
        private async Task<bool> ArePoliciesEqualAsync(Policy2 oldPolicy, Policy2 newPolicy)
        {
            await this.SaveAndNotifyAsync(newPolicy, oldPolicy);
            return newPolicy != null;
        }

        private async Task<List<Policy2>> GetStoredMembershipListAsync() => new List<Policy2>(await this.LoadLinkedPoliciesAsync() ?? Array.Empty<Policy2>());

        // The linked policies live in the settings cache, which has no setter: the list is expired so the next read fetches it again.
        private Task UpdateStoredPolicies(List<Policy2> policies) => this.settingsCache.Value.SetExpiredAsync(new[] { ResourceStrings.GetString(65183) });

        // At the end of a session the stored current policy goes (under the key SaveAndNotifyAsync uses), with no screen.
        private async Task ClearLocalStorage()
        {
            await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(65437));
            this.currentPolicy = null;
        }

        private sealed class FilterState
        {
            public Policy2[] firstUsers;
            public Policy2[] secondUsers;

            public bool KeepFromFirst(Policy2 policy) => !this.secondUsers.Any(item => policy.MembershipNumber == item.MembershipNumber && policy.Suffix == item.Suffix);

            public bool KeepFromSecond(Policy2 policy) => !this.firstUsers.Any(item => policy.MembershipNumber == item.MembershipNumber && policy.Suffix == item.Suffix);
        }

        private sealed class ChatVisibilityState
        {
            public AccessVerificationFlow2 owner;
            public bool isChatVisible;

            public void CaptureChatVisibility() => this.isChatVisible = this.owner.dialogService.Value.CheckIfChatIsVisible();
        }

        private sealed class MembershipMatcher
        {
            public Policy2 target;

            public bool MatchesMembership(Policy2 item) => item.MembershipNumber == this.target.MembershipNumber && item.Suffix == this.target.Suffix;
        }

        private sealed class BatchContext
        {
            public AccessVerificationFlow2 owner;
            public Policy2 target;

            public bool MatchesNullableTarget(Policy2 item) => item.MembershipNumber == this.target?.MembershipNumber && item.Suffix == this.target?.Suffix;
        }

        private sealed class BatchStep
        {
            public BatchContext owner;
            public bool isChatVisible;

            public void CheckChatVisibility() => this.isChatVisible = this.owner.owner.dialogService.Value.CheckIfChatIsVisible();
        }
    }

    /// <summary>
    /// A source of linked memberships besides the member's own (AccessVerificationFlow2 asks the navigation
    /// service for the active ones). No file of the app defines one, so none is active.
    /// </summary>
    public interface IPolicyPlugin
    {
        Task<Policy2[]> GetAllLinkedMembershipsAsync();
    }

    internal static class AccessVerificationFlow2Joins
    {
        public static IEnumerable<IPolicyPlugin> GetAllActivePolicyPlugins(this INavigationService navigationService) => Enumerable.Empty<IPolicyPlugin>();

        public static async Task<bool> SetValueAsync(this ISecureKeyStore store, string key, object value)
        {
            await store.SaveStringAsync(key, JsonConvert.SerializeObject(value)).ConfigureAwait(false);
            return true;
        }

        // The built tracker keeps no analytics context of its own (its member data comes from the membership session).
        public static Task ClearAnalyticsContext(this IAnalyticsTracker tracker) => Task.CompletedTask;
    }
}
