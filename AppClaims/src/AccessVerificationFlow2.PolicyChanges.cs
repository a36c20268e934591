/*
 * Compares an old and a new list of policies and stores the current single policy.
 * GetLinkedPoliciesAsync holds loadLock while it splits the lists into old policies to merge and
 * new policies to report, then sends a LogoutMessage with both. SaveAndNotifyAsync stores or
 * deletes the policy in the secure key store, updates currentPolicy and broadcasts the old and new
 * policy. It then navigates to the no-active-policies error only when a policy has just been
 * cleared and chat is not visible.
 */
using ArrayHelper = App.Claims.CollectionExtensions2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace App.Claims {
    public abstract partial class AccessVerificationFlow2 : PolicyService, IDisposable, CacheSettings {
        /// <summary>
        /// Either argument may be null or empty, and the empty cases are handled before any
        /// filtering.
        /// </summary>
        private async Task GetLinkedPoliciesAsync(Policy2[] oldPolicies, Policy2[] filteredPolicies, CancellationToken cancelToken)
        {
            var filterState = new FilterState();
            filterState.firstUsers = oldPolicies;
            filterState.secondUsers = filteredPolicies;
            // The lock is released only if WaitAsync returned, so a wait that is cancelled never
            // releases a slot it did not take.
            bool lockTaken = false;
            try
            {
                try
                {
                    await loadLock.WaitAsync(cancelToken);
                    lockTaken = true;
                    // The token is checked again after the lock is taken, because it may have
                    // fired during the wait.
                    cancelToken.ThrowIfCancellationRequested();
                    if (ArrayUtil.IsNullOrEmpty(filterState.firstUsers) && ArrayUtil.IsNullOrEmpty(filterState.secondUsers))
                    {
                        return;
                    }

                    IEnumerable<Policy2> policySequence;
                    IEnumerable<Policy2> candidates;
                    // If only the new list has entries, all of them are reported and nothing is
                    // merged. If only the old list has entries, all of them become merge
                    // candidates.
                    if (ArrayUtil.IsNullOrEmpty(filterState.firstUsers))
                    {
                        policySequence = filterState.secondUsers;
                        candidates = Enumerable.Empty<Policy2>();
                    }
                    else if (ArrayUtil.IsNullOrEmpty(filterState.secondUsers))
                    {
                        policySequence = Enumerable.Empty<Policy2>();
                        candidates = filterState.firstUsers;
                    }
                    else
                    {
                        // Lists with equal elements in the same order mean nothing changed, so
                        // there is no merge and no message.
                        if (filterState.firstUsers.SequenceEqual(filterState.secondUsers))
                        {
                            return;
                        }
                        policySequence = filterState.secondUsers.Where(filterState.KeepFromSecond);
                        candidates = filterState.firstUsers.Where(filterState.KeepFromFirst);
                    }

                    // The lazy Where is turned into an array once, so it runs a single time for
                    // both the emptiness check and the message.
                    Policy2[] policies = candidates?.ToArray();
                    if (policies != null && !ArrayHelper.IsEmpty(policies))
                    {
                        await MergePoliciesAsync(policies, filterState.secondUsers);
                    }
                    // The message is sent even when policies is empty, for example when the old
                    // list was empty.
                    messenger.Value.Send(new LogoutMessage(policies, policySequence));
                }
                catch (OperationCanceledException)
                {
                }
            }
            finally
            {
                if (lockTaken)
                {
                    loadLock.Release();
                }
            }
        }

        private async Task SaveAndNotifyAsync(Policy2 newPolicy, Policy2 oldPolicy)
        {
            var closure = new ChatVisibilityState();
            closure.owner = this;
            // A null policy deletes the stored entry. Otherwise the policy is saved as JSON under
            // the same key.
            if (newPolicy == null)
            {
                await secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(65437));
            }
            else
            {
                await secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(65437), JsonConvert.SerializeObject(newPolicy));
            }

            // This is true when exactly one side is null, or both are set and not Equal. For
            // example, old set and new null gives true.
            bool changed = oldPolicy == null
                ? newPolicy != null
                : newPolicy == null || !oldPolicy.Equals(newPolicy);

            currentPolicy = newPolicy;
            messenger.Value.Send(new ChatReadyMessage(this, oldPolicy, newPolicy));
            closure.isChatVisible = false;
            await logService.Value.InvokeOnMainThreadAsync(new Action(closure.CaptureChatVisibility));
            // Navigation happens only when a policy has just been removed and the flag read back
            // after the main-thread call is false.
            if (newPolicy == null && changed && !closure.isChatVisible)
            {
                linkedPolicyService.Value.NavigateTo(ResourceStrings.GetString(65515), OnboardingErrorViewModel.ErrorReason.NoActivePolicies);
            }
        }
    }
}
