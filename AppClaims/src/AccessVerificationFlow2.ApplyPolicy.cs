/*
 * Applies a membership policy for the current user, either by saving the user directly when the
 * remote check is skipped, or, under a lock, by checking the policy against the linked policies
 * and preparing the user. A finally block adjusts the result and stores a pending flag, then
 * clears the loaded flag and releases the lock. Only after that can an accepted or pending result
 * trigger a logout and chat re-initialisation.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// AccessVerificationFlow2.
    /// </summary>
    public abstract partial class AccessVerificationFlow2 : PolicyService, IDisposable, CacheSettings
    {
        /// <summary>
        /// Applies the given policy for the current user.
        /// </summary>
        /// <param name="member">member.</param>
        /// <param name="skipRemote">skipRemote.</param>
        /// <returns>The outcome of the policy change.</returns>
        public async Task<PolicyApplyResult> ApplyPolicyAsync(Policy2 member, bool skipRemote)
        {
            var matcher = new MembershipMatcher();
            matcher.target = member;

            // A missing policy, membership number or suffix ends early with Completed2, before the
            // lock is taken.
            if (matcher.target == null || !matcher.target.MembershipNumber.HasValue || !matcher.target.Suffix.HasValue)
            {
                return PolicyApplyResult.Completed2;
            }

            if (skipRemote)
            {
                await this.SaveUserAsync(matcher.target).ConfigureAwait(false);
                return PolicyApplyResult.Accepted;
            }

            PolicyApplyResult? outcome = null;
            Policy2 linkedPolicy = null;

            try
            {
                // Because this wait sits inside the try, the early returns below still reach the
                // finally block that releases the lock.
                await this.switchLock.WaitAsync();

                this.isPolicyLoaded = true;
                var policies = await this.LoadLinkedPoliciesAsync().ConfigureAwait(false);
                if (policies == null)
                {
                    // The outcome stays null here, so the finally switch does nothing and no
                    // logout follows.
                    return PolicyApplyResult.Completed2;
                }

                if (!policies.Any(matcher.MatchesMembership))
                {
                    outcome = PolicyApplyResult.Completed2;
                    return PolicyApplyResult.Completed2;
                }

                linkedPolicy = await this.LoadCurrentPolicyAsync(CancellationToken.None).ConfigureAwait(false);
                var lookup = await this.PrepareUserAsync(matcher.target);
                outcome = this.ToPolicySwitchResult(lookup);
            }
            finally
            {
                if (outcome.HasValue)
                {
                    switch (outcome.Value)
                    {
                        case PolicyApplyResult.Accepted:
                        case PolicyApplyResult.Pending:
                            // Compares the previously current policy with the target; computed for
                            // both cases but only used for Accepted.
                            var isMatch = await this.ArePoliciesEqualAsync(linkedPolicy, matcher.target);
                            // Stores true for Pending and false for Accepted.
                            await this.secureKeyStore.Value.SaveBoolAsync(ResourceStrings.GetString(63713), outcome == PolicyApplyResult.Pending);
                            if (outcome != PolicyApplyResult.Pending)
                            {
                                // For example, Accepted with a current policy that differs from
                                // the target becomes Completed2, so the logout below is skipped.
                                outcome = isMatch ? PolicyApplyResult.Accepted : PolicyApplyResult.Completed2;
                            }

                            break;
                        case PolicyApplyResult.Unauthorised:
                            outcome = PolicyApplyResult.Unauthorised;
                            break;
                    }
                }

                this.isPolicyLoaded = false;
                this.switchLock.Release();
            }

            // Accepted and Pending lead to logout; Completed2, Unauthorised and None2 do not.
            if (outcome != PolicyApplyResult.Completed2
                && outcome != PolicyApplyResult.Unauthorised
                && outcome != PolicyApplyResult.None2)
            {
                this.dialogService.Value.Logout();
                await this.dialogService.Value.InitialiseChatSdkAsync();
            }

            return outcome ?? PolicyApplyResult.None2;
        }

        /// <summary>
        /// Reloads all linked policies and merges them.
        /// </summary>
        /// <returns>Task.</returns>
        public async Task RefreshLinkedPoliciesAsync()
        {
            var linkedPolicies = await this.GetAllLinkedPoliciesAsync(CancellationToken.None);
            // Merges against an empty array, so every linked policy is passed as the second
            // argument.
            await this.MergePoliciesAsync(new Policy2[0], linkedPolicies);
        }
    }
}
