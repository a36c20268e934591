/*
 * Keeps session ids for each member in an in-memory map keyed by membership id and suffix, and
 * persists that map. Registering waits for account synchronisation, then inserts or updates the
 * entry and saves. Validity checks compare the entry's id and last sync time against two lazily
 * loaded second counts. Clearing drops the entry and its cancellation source, and rewrites the
 * stored JSON only when an entry was actually removed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
    {
        /// <summary>
        /// Stores the session id for the given member once the account state is synchronised.
        /// </summary>
        public async Task RegisterSessionAsync(Guid sessionId, long? membershipId, int? suffix)
        {
            await this.SyncAccountStateAsync();

            // Synchronisation has already run even when either key part is null; only the storing
            // step is skipped.
            if (!membershipId.HasValue || !suffix.HasValue)
            {
                return;
            }

            MembershipKey key = new MembershipKey(membershipId.Value, suffix.Value);
            CacheEntry entry = new CacheEntry(sessionId);

            this.sessionTokenHolder.AddOrUpdate
            (
                key,
                entry,
                (_, existing) =>
                {
                    // An existing entry is changed in place, so its other fields, such as
                    // LastSynced, are kept and only the id is replaced.
                    existing.PolicyId = sessionId;
                    return existing;
                }
            );

            await this.SaveSessionTokensAsync();
        }

        /// <summary>
        /// Starts the authentication flow.
        /// </summary>
        public async Task<AuthResult> AuthenticateAsync(bool forceRefresh)
        {
            return await this.authenticationEndpoints.Value.AuthenticateAsync(forceRefresh);
        }

        /// <summary>
        /// Checks whether the stored session of the given member is still valid.
        /// </summary>
        public async Task<bool> IsSessionValidAsync(long membershipId, int suffix, CancellationToken cancellationToken)
        {
            if (!this.sessionTokenHolder.TryGetValue(new MembershipKey(membershipId, suffix), out CacheEntry? entry))
            {
                return false;
            }

            if (!entry.PolicyId.HasValue)
            {
                return false;
            }

            // Both values come from lazily created tasks, so the first call may wait for them to
            // load, and later calls reuse the completed results.
            int timeoutSeconds = await this.initialisationTask.Value;
            int maximumAgeInSeconds = await this.sessionLoadTask.Value;

            cancellationToken.ThrowIfCancellationRequested();

            Guid? policyId = entry.PolicyId;
            DateTime? lastSynced = entry.LastSynced;

            if (policyId.HasValue && lastSynced.HasValue)
            {
                TimeSpan lastExecutionTimeDifference = DateTime.UtcNow - lastSynced.Value;

                // The session is valid while elapsed seconds minus the timeout stay below the
                // maximum age. For example, 100s elapsed with a timeout of 30 and a maximum of 90
                // gives 70 < 90, so true; at 130s it gives 100, so false.
                if ((lastExecutionTimeDifference.TotalSeconds - timeoutSeconds) < maximumAgeInSeconds)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes the stored session of the given member and persists the remaining sessions.
        /// </summary>
        public async Task ClearSessionAsync(long? membershipId, int? suffix)
        {
            if (!membershipId.HasValue || !suffix.HasValue)
            {
                return;
            }

            MembershipKey key = new MembershipKey(membershipId.Value, suffix.Value);

            bool removed = this.sessionTokenHolder.TryRemove(key, out CacheEntry? _);
            this.cancellationSources.TryRemove(key, out CancellationTokenSource? _);

            // If no session entry was removed, nothing is rewritten, even when a cancellation
            // source was dropped.
            if (!removed)
            {
                return;
            }

            string serializedSessions = JsonConvert.SerializeObject(this.sessionTokenHolder);

            await ((IDataStore)this.secureKeyStore.Value).SaveStringAsync(ResourceStrings.GetString(58586), serializedSessions);
        }
    }
}
