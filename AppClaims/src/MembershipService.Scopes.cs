/*
 * Nested helper types of MembershipService that hold captured values for predicates and callbacks,
 * plus the background refresh of one member's membership. UpdateMembershipAsync reads the cached
 * membership, then fetches a new one through the cover service while refreshing the member count
 * in parallel. It writes the result into membershipCache and starts a card refresh. When the
 * membership changed, it also starts the eligibility check that StoreComplexAsync records in
 * complexByKey, and for a covered membership it sends MembershipState. A cancellation ends the
 * update without error.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public sealed partial class MembershipService
    {
        private sealed partial class CoverageCache
        {
            public long TargetPersonId;
        }

        private sealed class CachedDelegates
        {
            public static readonly CachedDelegates Instance = new CachedDelegates();

            internal bool IsNotNullCover(PersonDetails person) => person != null;
        }

        private sealed class PersonMatcher
        {
            public PersonDetails Target;

            /// <summary>
            /// A null person never matches. Target must be set before this runs, since its PersonId
            /// is read on every call.
            /// </summary>
            internal bool MatchesPerson(CoveredPerson person) => person?.PersonId == Target.PersonId;
        }

        private sealed class PersonIdFilter
        {
            public long? PersonId;

            /// <summary>
            /// Lifted comparison: a null PersonId matches nothing. For example, a value of 5 with
            /// PersonId null gives false.
            /// </summary>
            internal bool MatchesPersonId(int value) => value == PersonId;
        }

        private sealed class ClaimsScope
        {
            public int? Index;

            /// <summary>
            /// As with PersonIdFilter, a null Index makes every comparison false.
            /// </summary>
            internal bool MatchesIndex(int value) => value == Index;
        }

        private sealed class ProductLookupScope
        {
            public MembershipService Service;

            public string Id;

            internal async Task RefreshMembershipAsync() => await Service.RefreshCurrentMembershipAsync();

            /// <summary>
            /// Matches only checks with the default CheckType whose Id equals this Id ignoring
            /// case, so "abc" matches "ABC". A null check Id never matches.
            /// </summary>
            internal bool MatchesId(ClaimCheck check) => check.CheckType == default && check.Id != null && check.Id.Equals(Id, StringComparison.InvariantCultureIgnoreCase);
        }

        private sealed class EnsureLoadedStateMachine
        {
            public MembershipService Owner;

            public Task Pending;

            /// <summary>
            /// Used as a task continuation. The state object must be the IMemberIdentity whose
            /// pending entry RemovePending clears.
            /// </summary>
            internal void OnCompleted(Task task, object state) => Owner.RemovePending((IMemberIdentity)state);

            /// <summary>
            /// Both getters ignore their arguments and return the single Pending task.
            /// </summary>
            internal Task GetPending(IMemberIdentity member) => Pending;

            internal Task GetPendingWith(IMemberIdentity member, Task task) => Pending;

            internal async Task UpdateMembershipAsync(IMemberIdentity member, bool force, CancellationToken cancellationToken)
            {
                try
                {
                    // Reads the cached value before fetching so that the result can be compared
                    // with it. When nothing is cached, current stays at its default.
                    Owner.membershipCache.TryGetValue(member, out MembershipInfo current);
                    Task<MembershipInfo> membershipTask = Owner.coverService.Value.GetForPolicyAsync<Tuple<IMemberIdentity, bool>, MembershipInfo>(
                        StringTable3.Get(58963), member, new Tuple<IMemberIdentity, bool>(member, force), Owner.FetchMembershipAsync, cancellationToken);
                    // Waits for both the fetch and the count refresh. An exception from either
                    // surfaces here, and only cancellation is caught below.
                    await Task.WhenAll(membershipTask, Owner.RefreshCountAsync(member, cancellationToken)).ConfigureAwait(false);
                    // Stops before the cache is written if cancellation arrived during the wait.
                    cancellationToken.ThrowIfCancellationRequested();

                    MembershipInfo membership = await membershipTask;
                    // Compared with != against the cached value, so the first non-null result
                    // after an empty cache counts as changed.
                    bool changed = current != membership;
                    ConcurrentDictionaryExtensions.AddOrUpdateOrRemove(Owner.membershipCache, member, membership);

                    // A missing link anywhere in the chain gives a null optId.
                    string optId = membership?.Cover?.ProductDetailsForCover?.AncillaryProduct?.OptId;
                    // Not awaited: the card refresh and the eligibility store run on without
                    // delaying this method, and their exceptions never reach its catch.
                    _ = Task.WhenAll(Owner.RefreshCardAsync(member, cancellationToken), changed ? Owner.StoreComplexAsync(member, optId, cancellationToken) : Task.CompletedTask);

                    // Sent only for a non-null membership with Covered status that differs from
                    // the cached one.
                    if (membership != null && membership.MembershipStatus == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.MembershipStatus.Covered && changed)
                    {
                        Owner.messenger.Value.Send(new MembershipState(Owner, force, membership));
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        private async Task StoreComplexAsync(IMemberIdentity member, string optId, CancellationToken cancellationToken)
        {
            bool? isComplex = await CheckEligibilityAsync(member, optId, cancellationToken);
            // A null eligibility result leaves any earlier entry for the member untouched.
            if (isComplex.HasValue)
            {
                ConcurrentDictionaryExtensions.AddOrUpdateOrRemove(complexByKey, member, isComplex.Value);
            }
        }
    }
}
