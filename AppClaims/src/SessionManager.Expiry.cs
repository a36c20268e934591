/*
 * Updates the timestamp of one cached session entry and persists the whole cache as JSON in
 * storage. EnforceExpiry refreshes first, then finds the entry whose PolicyId matches the token.
 * It replaces that entry and saves only if the replacement succeeded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class SessionManager : ISessionService, IPolicyLinking
    {
        public async Task SetExpiryDate()
        {
            var serialized = JsonConvert.SerializeObject(this.sessionLock2);
            await this.lazyStorageService.Value.SaveStringAsync(SecureStorageConstants.TokenSequentialIdKey, serialized);
        }

        public async Task EnforceExpiry(Guid token, DateTime timestamp)
        {
            await this.RefreshTokenAsync();

            var pair = this.sessionLock2.FirstOrDefault(item => item.Value.PolicyId == token);

            // With no match, FirstOrDefault returns a default pair whose key is null, so nothing
            // is updated or saved.
            if (pair.Key != null)
            {
                // TryUpdate replaces the value only if it still equals the one just read. If
                // another thread changed it in between, it returns false and the cache is not
                // saved.
                var updateRequired = this.sessionLock2.TryUpdate(pair.Key, new CacheEntry(token, timestamp), this.sessionLock2[pair.Key]);
                if (updateRequired)
                {
                    await this.SetExpiryDate();
                }
            }
        }
    }
}
