/*
 * Reads membership-scoped values stored as JSON in a data store, and in GetOrFetchValueAsync
 * refreshes them through a caller-supplied fetch function when the device has internet access.
 * Keys come from BuildKey on the key and membership identifier. Every read goes through GetAsync2,
 * which stamps ILastUpdatedTimestamp values with a time derived from a companion entry.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Connectivity;
using Bravavel.Mobile.Framework.Shared.Connectivity.Interfaces;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <inheritdoc/>
    internal sealed partial class CacheService : ICacheService
    {
        /// <inheritdoc/>
        public async Task<T> GetCachedValueAsync<T>(string key)
        {
            var membershipIdentifier = await this.membershipIdentifierService.Value.GetCurrentAsync();

            return await this.GetCachedValueAsync<T>(key, membershipIdentifier);
        }

        /// <inheritdoc/>
        public async Task<T> GetCachedValueAsync<T>(string key, IMembershipIdentifier membershipIdentifier)
        {
            var serializedCacheKey = this.BuildKey(key, membershipIdentifier);

            // A null or empty built key returns default without touching the store.
            if (string.IsNullOrEmpty(serializedCacheKey))
            {
                return default;
            }

            // No expiresIn is passed, so timestamped values get a null LastUpdatedOn.
            return await this.GetAsync2<T>(serializedCacheKey);
        }

        /// <inheritdoc/>
        public async Task<T> GetOrFetchValueAsync<T, TZ>(string key, IMembershipIdentifier membershipIdentifier, TimeSpan expiresIn, CancellationToken cancellationToken, TZ parameter, Func<TZ, CancellationToken, Task<T>> fetchFunction)
        {
            var result = default(T);

            try
            {
                var serializedCacheKey = this.BuildKey(key, membershipIdentifier);

                if (string.IsNullOrEmpty(serializedCacheKey))
                {
                    return default;
                }

                // Offline, only the stored value is returned, or default if none exists; no fetch
                // is attempted.
                if (this.connectivity.Value.Current != NetworkAccess.Internet)
                {
                    return await this.GetAsync2<T>(serializedCacheKey, expiresIn);
                }

                // Calls that resolve to the same serialized key share a semaphore of count one, so
                // they run one at a time.
                var semaphore = Semaphores.GetOrAdd(serializedCacheKey, new SemaphoreSlim(1));
                // Set only after the wait succeeds, so a cancelled wait does not release a
                // semaphore it never held.
                var acquired = false;

                try
                {
                    await semaphore.WaitAsync(cancellationToken);
                    acquired = true;
                    cancellationToken.ThrowIfCancellationRequested();

                    if (await this.ExistsAsync(serializedCacheKey))
                    {
                        result = await this.GetAsync2<T>(serializedCacheKey, expiresIn);

                        // The refresh starts only if removal succeeds, and the task
                        // GetOrStartLoadAsync returns is not awaited here, so the old value is
                        // returned without waiting for new data.
                        if (await this.TryRemoveAsync(serializedCacheKey))
                        {
                            var refreshLoader = this.CreateLoader(parameter, fetchFunction);
                            await this.GetOrStartLoadAsync(serializedCacheKey, refreshLoader, expiresIn, true, cancellationToken);
                        }

                        return result;
                    }

                    var loader = this.CreateLoader(parameter, fetchFunction);
                    var loadTask = await this.GetOrStartLoadAsync(serializedCacheKey, loader, expiresIn, false, cancellationToken);
                    // On a cache miss the caller waits for the loaded value.
                    return await loadTask;
                }
                catch (OperationCanceledException)
                {
                }
                finally
                {
                    if (acquired)
                    {
                        semaphore.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                await this.diagnostics.Value.LogHandledExceptionAsync(ex);
            }

            return result;
        }

        private async Task<DateTime?> GetExpiryAsync(string key, TimeSpan? expiresIn)
        {
            var lastUpdatedKey = this.AppendKeySuffix(key);

            var lastValueCachedOn = await this.dataStore.Value.GetDateTimeAsync(lastUpdatedKey);
            // Lifted nullable arithmetic gives null when either operand is null; a stored 10:00
            // with expiresIn of one hour gives 09:00.
            return lastValueCachedOn - expiresIn;
        }

        private async Task<T> GetAsync2<T>(string serializedCacheKey, TimeSpan? expiresIn = null)
        {
            var serializedMemberFeature = await this.dataStore.Value.GetStringAsync(serializedCacheKey);

            // A missing entry returns default without attempting deserialization.
            if (serializedMemberFeature == null)
            {
                return default;
            }

            var cachedValue = JsonConvert.DeserializeObject<T>(serializedMemberFeature);

            if (cachedValue is ILastUpdatedTimestamp lastUpdatedTimestamp)
            {
                lastUpdatedTimestamp.LastUpdatedOn = await this.GetExpiryAsync(serializedCacheKey, expiresIn);
            }

            return cachedValue;
        }
    }
}
