/*
 * Keeps the membership cache in step with the person service. A refresh takes a new cancellation
 * token, then synchronizes: it fetches the current policy and all linked policies and loads each
 * through EnsureLoadedAsync. Synchronization is skipped unless it is forced or the cache lifetime
 * has passed. When linked policies change, every listed membership except the current one is
 * removed before an unforced refresh. Expiring the current entry forces a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims;

public sealed partial class MembershipService : IMembershipSession, IDisposable
{
    /// <summary>
    /// Being async void, any exception thrown here never reaches the caller of this handler. The
    /// current policy is fetched first so that it can be kept out of the removal list.
    /// </summary>
    private async void OnLinkedPoliciesChanged(SequencePair changes)
    {
        MembershipRecord current = await personService.Value.GetCurrentPolicyAsync().ConfigureAwait(continueOnCapturedContext: false);
        currentMembershipKey = current;
        // A null LeftItems gives an empty list, so nothing is removed and only the refresh runs.
        List<MembershipRecord> others = changes.LeftItems?.ToList() ?? new List<MembershipRecord>();
        if (others.Contains(current))
        {
            others.Remove(current);
        }
        await RemoveMembershipsAsync(others.ToArray()).ConfigureAwait(continueOnCapturedContext: false);
        await RefreshAsync(false).ConfigureAwait(continueOnCapturedContext: false);
    }

    private async Task UpdateRelationsAsync(IMemberIdentity current, IMemberIdentity[] entries, bool force, CancellationToken cancellationToken)
    {
        if (current == null)
        {
            return;
        }
        if (force)
        {
            // When forced, only the current member's load is awaited. Failures in the other loads
            // are logged through ObserveExceptions and cannot fail this call.
            Task currentTask = EnsureLoadedAsync(current, true, cancellationToken);
            List<Task> others = (from o in entries
                                 where o != current
                                 select EnsureLoadedAsync(o, true, cancellationToken)).ToList();
            if (others.Count > 0)
            {
                TaskExtensions.ObserveExceptions(Task.WhenAll(others), logService);
            }
            await currentTask;
        }
        else
        {
            // When not forced, every entry is awaited together and any failure propagates. The
            // current member is loaded only if it appears in entries.
            await Task.WhenAll((from o in entries
                                select EnsureLoadedAsync(o, true, cancellationToken)).ToList());
        }
    }

    private async Task LoadPersonsAsync(IMemberIdentity member, CancellationToken cancellationToken)
    {
        PersonDetails[] persons = await coverService.Value.GetForPolicyAsync<IMemberIdentity, PersonDetails[]>(StringTable3.Get(58396), member, member, GetCoveredPersonsAsync, cancellationToken);
        // A null result leaves membersByKey unchanged.
        if (persons != null)
        {
            ConcurrentDictionaryExtensions.AddOrUpdateOrRemove(membersByKey, member, persons);
        }
    }

    private async Task ExpireCurrentEntryAsync()
    {
        // The key is read before any await, so a concurrent synchronization that replaces it
        // cannot change which entry is expired.
        IMemberIdentity current = currentMembershipKey;
        await coverService.Value.SetExpiredAsync(current, new string[] { StringTable3.Get(59333) });
        await RefreshAsync(true);
    }

    private async Task RefreshAsync(bool force)
    {
        CancellationToken cancellationToken = RenewCancellationToken();
        await SynchronizeAsync(force, cancellationToken);
    }

    private async Task SynchronizeAsync(bool force, CancellationToken cancellationToken)
    {
        // Only one synchronization runs at a time; a call that finds refreshCount already at 1
        // returns at once instead of waiting, leaving the running one's flag and timestamp alone.
        if (Interlocked.CompareExchange(ref refreshCount, 1, 0) != 0)
        {
            return;
        }
        try
        {
            TimeSpan elapsed = DateTime.UtcNow - lastRefreshed;
            // For example, with cacheLifetimeSeconds at 60 and the last refresh 30 seconds ago, an
            // unforced call returns here.
            if (!force && elapsed.TotalSeconds < cacheLifetimeSeconds)
            {
                return;
            }
            currentMembershipKey = await personService.Value.GetCurrentPolicyAsync(cancellationToken);
            if (currentMembershipKey == null)
            {
                return;
            }
            MembershipRecord[] linked = await personService.Value.GetAllLinkedPoliciesAsync(cancellationToken);
            await UpdateRelationsAsync(currentMembershipKey, linked, force, cancellationToken);
        }
        finally
        {
            // This runs even after an early return or an exception. An attempt that fails still
            // restarts the lifetime window for unforced calls.
            lastRefreshed = DateTime.UtcNow;
            Interlocked.Exchange(ref refreshCount, 0);
        }
    }
}
