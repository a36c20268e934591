/*
 * Stores values in the data store under keys scoped to a membership identifier, each alongside a
 * companion entry holding its UTC expiry time. The shorter overloads look up the current
 * identifier and hand off to the four-argument SetAsync, which builds the scoped key and persists.
 * Persisting writes the JSON value and its expiry, then raises a change event. Expiring deletes
 * each key's expiry entry and leaves the value itself in place.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class CacheService : ICacheService
    {
        /// <summary>
        /// Applies DefaultExpiry when the caller gives no lifetime.
        /// </summary>
        public async Task SetAsync<T>(string key, T value)
        {
            var identifier = await membershipIdentifierProvider.Value.GetCurrentAsync();
            await SetAsync(key, value, DefaultExpiry, identifier);
        }

        public async Task SetAsync<T>(string key, T value, TimeSpan expiry)
        {
            var identifier = await membershipIdentifierProvider.Value.GetCurrentAsync();
            await SetAsync(key, value, expiry, identifier);
        }

        public async Task SetAsync<T>(
            string key,
            T value,
            TimeSpan expiry,
            IMembershipIdentifier identifier)
        {
            var membershipKey = BuildKey(key, identifier);
            // An empty or null scoped key means nothing is written and no event is raised.
            if (!string.IsNullOrEmpty(membershipKey))
            {
                await PersistAsync(membershipKey, value, expiry);
            }
        }

        public async Task SetExpiredAsync(string[] keys)
        {
            var identifier = await membershipIdentifierProvider.Value
                .GetCurrentAsync()
                .ConfigureAwait(false);

            await SetExpiredAsync(identifier, keys).ConfigureAwait(false);
        }

        public async Task SetExpiredAsync(IMembershipIdentifier identifier, string[] keys)
        {
            // A null or empty key array does nothing, not even building keys.
            if (!ArrayUtil.IsNullOrEmpty(keys))
            {
                var membershipKeys = BuildKeys(keys, identifier);
                foreach (var membershipKey in membershipKeys)
                {
                    var expiryKey = AppendKeySuffix(membershipKey);
                    await ((IDataStore)dataStore.Value)
                        .DeleteItemAsync(expiryKey)
                        .ConfigureAwait(false);
                }
            }
        }

        private async Task PersistAsync<T>(string key, T value, TimeSpan expiry)
        {
            // Reads the previous value before overwriting so the change event can carry both old
            // and new.
            var oldValue = await GetAsync2<T>(key, null);
            // With an expiry of ten minutes at 12:00 UTC, the stored expiry time is 12:10 UTC.
            var expiryTime = DateTime.UtcNow + expiry;
            var serializedValue = JsonConvert.SerializeObject(value);
            var expiryKey = AppendKeySuffix(key);
            await ((IDataStore)dataStore.Value).SaveStringAsync(key, serializedValue);
            await ((IDataStore)dataStore.Value).SaveDateTimeAsync(expiryKey, expiryTime);
            // Raised only after both the value and its expiry time are saved.
            valueChanged.Raise(this, new PageChangedEventArgs(key, oldValue, value));
        }
    }
}
