/*
 * Keeps a map of sessions keyed by membership id and suffix, where each entry holds a policy id
 * and a last-sync time. AddSessionAsync refreshes the token, inserts or updates an entry, then
 * sets the expiry. RemoveSessionAsync drops an entry and its cancellation source, then writes the
 * whole map as JSON to storage. HasPendingSyncAsync reads an entry and two lazily loaded second
 * counts to decide whether a sync window is still open. Small closure classes carry a user id or a
 * key so that their methods can serve as map callbacks and filters.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class SessionManager : ISessionService, IPolicyLinking
    {
        private sealed partial class DelegateCache
        {
            internal AsyncLock CreateHandle(MembershipKey key) {
                return new AsyncLock();
            }

            /// <summary>
            /// Cancels the pair's token source when one is present and skips a null value.
            /// </summary>
            internal void CancelSource2(KeyValuePair<MembershipKey, CancellationTokenSource> kvp) {
                CancellationTokenSource value = kvp.Value;
                if (value != null) {
                    value.Cancel();
                }
            }
        }

        private sealed class TokenClosure
        {
            public Guid UserId;

            public TokenClosure() {
            }

            /// <summary>
            /// Matches entries whose policy id equals the stored user id, so an entry with no
            /// policy id never matches.
            /// </summary>
            internal bool MatchesUserId(KeyValuePair<MembershipKey, CacheEntry> kvp) {
                return kvp.Value.PolicyId == UserId;
            }
        }

        private sealed class CancellationKeyHelper
        {
            public long MembershipId;
            public int Suffix;

            public CancellationKeyHelper() {
            }

            /// <summary>
            /// True only when both the membership id and the suffix equal the stored pair.
            /// </summary>
            internal bool MatchesKey(MembershipKey key) {
                return key.MembershipId == MembershipId && key.Suffix == Suffix;
            }
        }

        private sealed class KeyFilterAlt
        {
            public long MembershipId;
            public int Suffix;

            public KeyFilterAlt() {
            }

            internal bool MatchesKeyAlt(MembershipKey key) {
                return key.MembershipId == MembershipId && key.Suffix == Suffix;
            }
        }

        private sealed class SessionUpdate
        {
            public Guid UserId;

            public SessionUpdate() {
            }

            /// <summary>
            /// Update callback for an existing key: it overwrites only PolicyId and returns that
            /// entry, so other fields such as LastSynced keep their values.
            /// </summary>
            internal CacheEntry ApplyUserId(MembershipKey key, CacheEntry entry) {
                entry.PolicyId = UserId;
                return entry;
            }
        }

        public async Task AddSessionAsync(Guid userId, long? membershipId, int? suffix) {
            SessionUpdate update = new SessionUpdate();
            update.UserId = userId;
            // The token is refreshed even when a key part is missing and the method then returns
            // early.
            await RefreshTokenAsync();
            if (!membershipId.HasValue || !suffix.HasValue) {
                return;
            }
            MembershipKey key = new MembershipKey(membershipId.Value, suffix.Value);
            CacheEntry entry = new CacheEntry(update.UserId);
            sessionLock2.AddOrUpdate(key, entry, new Func<MembershipKey, CacheEntry, CacheEntry>(update.ApplyUserId));
            await SetExpiryDate();
        }

        public async Task<DownloadResult> AuthenticateAsync(bool force) {
            return await lazySessionStore.Value.AuthenticateAsync(force);
        }

        public async Task<bool> HasPendingSyncAsync(long membershipId, int suffix, CancellationToken cancelToken) {
            MembershipKey key = new MembershipKey(membershipId, suffix);
            if (!sessionLock2.TryGetValue(key, out CacheEntry entry)) {
                return false;
            }
            // An entry without a policy id never reports a pending sync.
            if (!entry.PolicyId.HasValue) {
                return false;
            }
            int startSeconds = await lazyPendingCount.Value;
            int syncSeconds = await lazySyncCount.Value;
            // Cancellation is checked only after both lazy counts have finished loading.
            cancelToken.ThrowIfCancellationRequested();
            Guid? token = entry.PolicyId;
            DateTime? timestamp = entry.LastSynced;
            if (token.HasValue && timestamp.HasValue) {
                TimeSpan elapsed = DateTime.UtcNow - timestamp.Value;
                // The window stays open while elapsed seconds minus startSeconds is under
                // syncSeconds: with 30 and 60, 80 seconds gives 50 (true) and 100 seconds gives 70
                // (false).
                if (elapsed.TotalSeconds - startSeconds < syncSeconds) {
                    return true;
                }
            }
            return false;
        }

        public async Task RemoveSessionAsync(long? membershipId, int? suffix) {
            if (!membershipId.HasValue || !suffix.HasValue) {
                return;
            }
            MembershipKey key = new MembershipKey(membershipId.Value, suffix.Value);
            bool removed = sessionLock2.TryRemove(key, out CacheEntry removedEntry);
            // The cancellation source is dropped whether or not a session existed for the key.
            cancellationSources.TryRemove(key, out CancellationTokenSource cancellationTokenSource);
            // Storage is rewritten only when an entry was actually removed.
            if (!removed) {
                return;
            }
            string storeText = JsonConvert.SerializeObject(sessionLock2);
            await lazyStorageService.Value.SaveStringAsync(StringTable3.GetString(38853), storeText);
        }
    }
}
