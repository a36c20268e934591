/*
 * Refreshes a membership's session and keeps last-used session data in the secure key store.
 * RefreshPolicySessionAsync maps a fetched policy record to a PermissionStatus2 value.
 * UpdateLastUsedSession replaces one entry of the shared sessionTokenHolder, then SaveSession
 * writes the whole holder as JSON.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Session;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
    {
        public async Task<PermissionStatus2> RefreshPolicySessionAsync(long customerId, int suffix, CancellationToken cancellationToken = default(CancellationToken))
        {
            PolicyRecord policyRecord = await FetchPolicyRecordAsync(customerId, suffix, cancellationToken);

            // Cancellation is checked only after the fetch completes.
            cancellationToken.ThrowIfCancellationRequested();

            // The session is stored before the SessionException is thrown.
            if (policyRecord == null)
            {
                await StoreSessionAsync(customerId, suffix);
                throw new SessionException(ResourceStrings.GetString(61101));
            }

            if (MatchesMembership(policyRecord, customerId, suffix))
            {
                return PermissionStatus2.First;
            }

            await StoreSessionAsync(customerId, suffix);

            // Under-age members yield Second, while others get a MembershipChangedMessage and
            // Third.
            bool isUnderAgeMember = IsUnderAgeMember(policyRecord);
            if (!isUnderAgeMember)
            {
                messenger.Value.Send(new MembershipChangedMessage(customerId, suffix, true));
            }

            return isUnderAgeMember ? PermissionStatus2.Second : PermissionStatus2.Third;
        }

        public async Task UpdateLastUsedSession(Guid sessionId, DateTime timestamp)
        {
            await SyncAccountStateAsync();

            // With no matching PolicyId, FirstOrDefault yields a default pair with a null Key, and
            // nothing is saved.
            var data = sessionTokenHolder.FirstOrDefault(x => x.Value.PolicyId == sessionId);

            if (data.Key == null)
            {
                return;
            }

            // TryUpdate succeeds only if the entry still holds the value just read, and only then
            // is the store written.
            if (sessionTokenHolder.TryUpdate(data.Key, new CacheEntry(sessionId, timestamp), sessionTokenHolder[data.Key]))
            {
                await SaveSession();
            }
        }

        public async Task LoadExistingSession()
        {
            // An existing timestamp is never overwritten.
            var lastUsedSessionTimestamp = await secureKeyStore.Value.GetDateTimeAsync(ResourceStrings.GetString(61426));
            if (!lastUsedSessionTimestamp.HasValue)
            {
                await secureKeyStore.Value.SaveDateTimeAsync(ResourceStrings.GetString(61426), DateTime.UtcNow);
            }
        }

        private async Task SaveSession()
        {
            var lastUsedData = JsonConvert.SerializeObject(sessionTokenHolder);
            await secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(59511), lastUsedData);
        }
    }
}
