/*
 * Answers membership questions for the current policy and keeps the shared currentMembershipKey in
 * step with policy changes. Checks read that key along with the membersByKey and membershipCache
 * lookups. IsReadyAsync reads the cache only while holding loadGate. Refreshing sets the key from
 * the current policy before relations with linked policies are updated. The policy handler then
 * broadcasts a MembershipState through the messenger.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
#nullable enable
namespace App.Claims;

public sealed partial class MembershipService : IMembershipSession, IDisposable
{
    public async Task<bool> IsInClaimsAuthorityAsync(long personId)
    {
        var coverage = new CoverageCache();
        coverage.TargetPersonId = personId;
        var member = currentMembershipKey;
        // With no current key the check returns false without loading anyone.
        if (member == null)
        {
            return false;
        }
        await LoadPersonsAsync(member, CancellationToken.None);
        if (!membersByKey.TryGetValue(member, out var persons))
        {
            return false;
        }
        // Null entries are dropped, and any remaining person that MatchesPerson accepts for the
        // target id makes the result true.
        return persons.Where(CachedDelegates.Instance.IsNotNullCover).FirstOrDefault(coverage.MatchesPerson) != null;
    }

    public async Task<bool> IsInDomesticGpPilotCohortAsync()
    {
        // The readiness result is discarded; the call only waits for loadGate to be free.
        await IsReadyAsync();
        var connectedCare = GetDomesticGpConnectedCareItem();
        return connectedCare != null && connectedCare.IsConnectedCareEligible;
    }

    public async Task<bool> IsReadyAsync()
    {
        try
        {
            await loadGate.WaitAsync();
            if (currentMembershipKey == null)
            {
                return false;
            }
            // Readiness needs both MembershipId and MembershipSuffix to hold values.
            return membershipCache.TryGetValue(currentMembershipKey, out var membership)
                && membership.MembershipId.HasValue
                && membership.MembershipSuffix.HasValue;
        }
        finally
        {
            loadGate.Release();
        }
    }

    public async Task RefreshCurrentMembershipAsync()
    {
        var cancellationToken = RenewCancellationToken();
        var policy = await personService.Value.GetCurrentPolicyAsync(cancellationToken);
        if (policy == null)
        {
            // A null policy leaves the existing key unchanged.
            return;
        }
        currentMembershipKey = policy;
        var linkedPolicies = await personService.Value.GetAllLinkedPoliciesAsync(cancellationToken);
        await UpdateRelationsAsync(policy, linkedPolicies, true, cancellationToken);
    }

    private async void HandlePolicyChanged(PairHolder request)
    {
        currentMembershipKey = request.Second;
        if (currentMembershipKey == null)
        {
            await ClearAsync();
            return;
        }
        if (!membershipCache.TryGetValue(currentMembershipKey, out var membership))
        {
            // After ConfigureAwait(false), the rest of the method, including Send, may run on a
            // thread-pool thread.
            await RefreshAsync(true).ConfigureAwait(false);
            membershipCache.TryGetValue(currentMembershipKey, out membership);
        }
        // When the key was not cached, membership is read again after the refresh; a cached key
        // sends the cached value.
        messenger.Value.Send(new MembershipState(this, true, membership));
    }

    private async void HandleDataClear()
    {
        await ClearAsync();
    }
}
