/*
 * Decides whether the current policy should be replaced and picks the replacement by trying each
 * candidate member policy in order until one applies successfully. After a switch it
 * re-initialises chat; if chat is then not visible, it navigates and tells the user that the
 * policy changed. Otherwise it registers the old and new policies as a pair. A separate method
 * maps a verification result to a PolicyCollection outcome.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public abstract partial class AccessVerificationFlow2 : PolicyService, IDisposable, CacheSettings
    {
        private async Task MergePoliciesAsync(Policy2[] policies, Policy2[] members)
        {
            var batch = new BatchContext();
            batch.owner = this;

            var currentPolicy = await LoadCurrentPolicyAsync(CancellationToken.None);
            batch.target = currentPolicy;

            var isListed = policies.Any(batch.MatchesNullableTarget);
            var lookup = await PrepareUserAsync(batch.target);
            var isPrepared = lookup != null && lookup.Context == PermissionStatus2.First;

            // Exits only when the current policy is not in the list and its lookup is prepared
            // with context First; every other combination goes on to try a switch.
            if (!isListed && isPrepared)
            {
                return;
            }

            // Removes the current policy so it cannot be picked again. A null members array gives
            // a null candidate array, and the selector returns null for that.
            var remaining = members?.Except(new Policy2[] { batch.target });
            var newPolicy = await SelectFirstActivePolicyAsync(remaining?.ToArray());

            if (newPolicy != null)
            {
                var step = new BatchStep();
                step.owner = batch;

                navigationService.Value.LogEvent(AnalyticsEvents.RefreshChatConfigurationEvent, null, false, true, null);
                dialogService.Value.Logout();
                _ = await dialogService.Value.InitialiseChatSdkAsync();

                step.isChatVisible = false;
                // The flag is reset first so that only CheckChatVisibility, running on the main
                // thread, can set it to true.
                await logService.Value.InvokeOnMainThreadAsync(step.CheckChatVisibility);

                // This path returns early, so RegisterPairAsync is skipped.
                if (!step.isChatVisible)
                {
                    await linkedPolicyService.Value.NavigateToWithBackstackAsync(
                        ResourceStrings.GetString(64479),
                        Enumerable.Empty<string>(),
                        ResourceStrings.GetString(64479),
                        null);

                    var message = string.Format(AppResources.PolicyChangedAccessibilityHint, step.owner.target.ProductName, newPolicy.ProductName);
                    NotifyUserPolicyHasSwitched(message);
                    return;
                }
            }

            // Reached when no candidate applied (newPolicy is null) or when chat is visible.
            await RegisterPairAsync(batch.target, newPolicy);
        }

        private async Task<Policy2> SelectFirstActivePolicyAsync(Policy2[] policies)
        {
            if (ArrayUtil.IsNullOrEmpty(policies))
            {
                return null;
            }

            // Tries candidates in order and skips null entries. For [A, null, B], if A fails to
            // apply, B is returned when it succeeds.
            for (int i = 0; i < policies.Length; i++)
            {
                var policy = policies.ElementAtOrDefault(i);
                if (policy == null)
                {
                    continue;
                }

                // A zero count on switchLock means a switch is in progress, so this waits before
                // applying the next candidate.
                if (switchLock.CurrentCount == 0)
                {
                    await WaitForPolicySwitchAsync();
                }

                var policyStatus = await SetCurrentPolicyAsync(policy, false);

                if (policyStatus != PolicyApplyResult.Success)
                {
                    continue;
                }

                return policy;
            }

            return null;
        }

        private async Task<PolicyCollection> GetAccessStatusAsync(VerificationResult args)
        {
            // An incomplete result with Error or ExceededVerificationAttempts fails, InProgress
            // shows the early-exit screen, and any other or missing status is logged and
            // dismissed.
            if (!args.IsComplete)
            {
                var status = args.Status;
                if (status.HasValue)
                {
                    switch (status.GetValueOrDefault())
                    {
                        case AccessVerificationStatus.Error:
                        case AccessVerificationStatus.ExceededVerificationAttempts:
                            return PolicyCollection.Failed;

                        case AccessVerificationStatus.InProgress:
                            LogMessage(StringTable.Text017, true);
                            return await ShowEarlyExitScreenForResultAsync();
                    }
                }

                LogMessage(AnalyticsEvents.AccessVerificationEnded, false);
                return PolicyCollection.Dismissed;
            }

            if (args.Status == AccessVerificationStatus.Completed)
            {
                LogMessage(AnalyticsEvents.AccessVerificationEnded, false);
                return await ShowSuccessScreenAsync();
            }

            // A complete result whose status is not Completed is dismissed without logging.
            return PolicyCollection.Dismissed;
        }
    }
}
