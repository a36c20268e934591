/*
 * Fetches per-member data through coverService.GetForPolicyAsync and caches it in concurrent
 * dictionaries keyed by member identity. Each call passes a lookup string, the identity, a request
 * and the method that does the real fetch. Removal clears persisted entries and every cache for
 * each record. SetDataAsync switches the current membership under loadGate, persists it and
 * refreshes. It then announces the new state whatever the outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public sealed partial class MembershipService : IMembershipSession, IDisposable
    {
        public async Task<bool?> CheckEligibilityAsync(IMemberIdentity entry, string note, CancellationToken token)
        {
            // Entry and note travel together as one request so the fetch delegate receives both.
            // The nullable result is returned as is.
            var request = new Tuple<IMemberIdentity, string>(entry, note);
            var result = await this.coverService.Value.GetForPolicyAsync<Tuple<IMemberIdentity, string>, bool?>(
                StringTable3.Get(59327),
                entry,
                request,
                this.IsComplexExtrasProductAsync,
                token);
            // Checking after the await means a call cancelled while in flight throws rather than
            // returning a late result.
            token.ThrowIfCancellationRequested();
            return result;
        }

        public async Task RefreshCardAsync(IMemberIdentity key, CancellationToken token)
        {
            if (key == null)
            {
                return;
            }

            var card = await this.coverService.Value.GetForPolicyAsync<IMemberIdentity, DigitalCard3>(
                StringTable3.Get(59192),
                key,
                key,
                this.GetDigitalCardAsync,
                token);
            token.ThrowIfCancellationRequested();
            if (card == null)
            {
                return;
            }

            // The comparison runs before the store so the message goes out only for a new key or a
            // card that differs by Equals. A re-fetched identical card updates the cache silently.
            bool changed = !this.cardsByKey.TryGetValue(key, out var existing) || !card.Equals(existing);
            ConcurrentDictionaryExtensions.AddOrUpdateOrRemove(this.cardsByKey, key, card);
            if (changed)
            {
                this.messenger.Value.Send(new HandleHolder(card));
            }
        }

        public async Task RefreshCountAsync(IMemberIdentity key, CancellationToken token)
        {
            var count = await this.coverService.Value.GetForPolicyAsync<IMemberIdentity, int?>(
                StringTable3.Get(59131),
                key,
                key,
                this.GetEnrolmentYearAsync,
                token);
            token.ThrowIfCancellationRequested();
            // A null count leaves any previously cached value in place.
            if (!count.HasValue)
            {
                return;
            }

            ConcurrentDictionaryExtensions.AddOrUpdateOrRemove(this.countCache, key, count.Value);
        }

        public async Task RemoveMembershipsAsync(MembershipRecord[] records)
        {
            if (records == null)
            {
                return;
            }

            // Records are handled one after another. The store removal is awaited before that
            // record's caches are cleared, so if RemoveAsync throws, that record and the later
            // ones keep their cached entries.
            foreach (var record in records)
            {
                await this.coverService.Value.RemoveAsync(
                    record,
                    new[]
                    {
                        StringTable3.Get(59085),
                        StringTable3.Get(59091),
                        StringTable3.Get(59045),
                        StringTable3.Get(59035),
                        StringTable3.Get(58980),
                    });

                // The same record object serves as the key for all five caches.
                this.membershipCache.TryRemove(record, out _);
                this.cardsByKey.TryRemove(record, out _);
                this.countCache.TryRemove(record, out _);
                this.complexByKey.TryRemove(record, out _);
                this.membersByKey.TryRemove(record, out _);
            }
        }

        public async Task SetDataAsync(MembershipInfo membership)
        {
            if (membership == null)
            {
                return;
            }

            try
            {
                await this.loadGate.WaitAsync();
                // The field is set before persisting, and the store call uses it as its key
                // argument.
                this.currentMembershipKey = membership;
                ConcurrentDictionaryExtensions.AddOrUpdateOrRemove(this.membershipCache, membership, membership);
                await this.coverService.Value.SetAsync<MembershipInfo>(StringTable3.Get(58963), membership, this.currentMembershipKey);
                // The refresh runs while loadGate is still held, so overlapping SetDataAsync calls
                // cannot interleave their refreshes.
                await this.RefreshAsync(true);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Releasing and messaging in finally means listeners hear of the membership even
                // when the work was cancelled or threw.
                this.loadGate.Release();
                this.messenger.Value.Send(new MembershipState(this, true, membership));
            }
        }

        private enum AnalyticsCoverSubCategory
        {
            Domestic = 0,
            Oshc = 1,
            Ovc = 2,
        }

        private enum RelationCategory
        {
            Contributor = 0,
            NonContributor = 1,
            Dependent = 2,
        }

        private enum SyncStage
        {
            Idle = 0,
            Running = 1,
            Completed = 2,
        }
    }
}
