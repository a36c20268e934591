/*
 * Checks, removes and fills cache entries whose keys are scoped to a membership identifier.
 * Lookups and removals without an explicit identifier first resolve the current one, then build
 * the scoped key. Each scoped key has a companion timestamp entry, named by appending a suffix,
 * and removal deletes both entries. Loading runs a keyed loader, stamps the result when it carries
 * a last-updated time, and persists any non-null result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    internal sealed partial class CacheService : ICacheService
    {
        public async Task<bool> HasCachedValueAsync(string key)
        {
            IMembershipIdentifier currentUserId = await this.membershipIdentifierService.Value.GetCurrentAsync();
            bool result = await this.HasCachedValueAsync(key, currentUserId);
            return result;
        }

        public async Task<bool> HasCachedValueAsync(string key, IMembershipIdentifier currentUserId)
        {
            string cacheKey = this.BuildKey(key, currentUserId);
            bool result;
            // A null or empty scoped key counts as not cached, and the store is not read.
            if (string.IsNullOrEmpty(cacheKey))
            {
                result = false;
            }
            else
            {
                // An entry holding an empty string counts as absent, just like a missing one.
                result = !string.IsNullOrEmpty(await this.dataStore.Value.GetStringAsync(cacheKey));
            }
            return result;
        }

        public async Task<bool> HasCachedValueDeprecatedAsync(string timestampKey)
        {
            string timestampDataKey = this.AppendKeySuffix(timestampKey);
            DateTime? dtNullable = await this.dataStore.Value.GetDateTimeAsync(timestampDataKey);
            // Returns true when no timestamp is stored or the stored time is at or before now. It
            // returns false only for a future timestamp.
            return !dtNullable.HasValue || dtNullable.Value <= DateTime.UtcNow;
        }

        public async Task RemoveCacheAsync(params string[] keys)
        {
            IMembershipIdentifier membershipIdentifier = await this.membershipIdentifierService.Value.GetCurrentAsync();
            await this.RemoveAsync(membershipIdentifier, keys);
        }

        public async Task RemoveAsync(IMembershipIdentifier membershipIdentifier, params string[] otherKeys)
        {
            if (!ArrayUtil.IsNullOrEmpty<string>(otherKeys))
            {
                // Keys are scoped to the given membership before deletion, so entries of other
                // memberships stay in place.
                string[] tenantSpecificKeys = this.BuildKeys(otherKeys, membershipIdentifier);
                if (!ArrayUtil.IsNullOrEmpty<string>(tenantSpecificKeys))
                {
                    string[] array = tenantSpecificKeys;
                    for (int i = 0; i < array.Length; i++)
                    {
                        string tenantSpecificKey = array[i];
                        // Each value entry has a timestamp entry under the suffixed key, and
                        // removing only one of them would leave a stale companion behind.
                        string tenantSpecificKeyTimestamp = this.AppendKeySuffix(tenantSpecificKey);
                        await this.dataStore.Value.DeleteItemAsync(tenantSpecificKey);
                        await this.dataStore.Value.DeleteItemAsync(tenantSpecificKeyTimestamp);
                    }
                    array = null;
                }
            }
        }

        private async Task<TValue> LoadAndCacheAsync<TKey, TValue>(KeyedLoader<TKey, TValue> loader, CancellationToken cancellationToken, string cacheKey, TimeSpan cacheDuration) where TValue : class
        {
            TValue response = default(TValue);
            if (loader == null)
            {
                // A null loader returns null without logging anything.
                return default(TValue);
            }
            try
            {
                TValue asyncGetValue = await loader.Loader.Invoke(loader.Key, cancellationToken);
                response = asyncGetValue;
                ILastUpdatedTimestamp localCacheResponse = response as ILastUpdatedTimestamp;
                if (localCacheResponse != null)
                {
                    localCacheResponse.LastUpdatedOn = new DateTime?(DateTime.UtcNow);
                }
                // Cancellation here skips persisting, but response is already set, so the loaded
                // value is still returned.
                cancellationToken.ThrowIfCancellationRequested();
                if (response != null)
                {
                    await this.PersistAsync<TValue>(cacheKey, response, cacheDuration);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Exception exception = ex;
                // Other failures are logged rather than rethrown, so callers get whatever response
                // held, null if the loader itself failed.
                await this.diagnostics.Value.LogHandledExceptionAsync(exception);
            }
            return response;
        }
    }
}
