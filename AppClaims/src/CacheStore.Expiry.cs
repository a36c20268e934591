using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Cache store.
    /// </summary>
    internal sealed partial class CacheStore : ICacheService2
    {
        /// <summary>
        /// GetAsync2 method.
        /// </summary>
        /// <typeparam name="T">T generic type.</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="expiresOn">Expires On.</param>
        /// <returns>The cached value.</returns>
        private async Task<T> GetAsync2<T>(string key, TimeSpan? expiresOn)
        {
            var content = await this.keyBuilder.Value.GetStringAsync(key);
            // A missing entry yields default(T) rather than an error.
            if (content == null)
            {
                return default(T);
            }

            var data = JsonConvert.DeserializeObject<T>(content);
            if (data is ILastUpdated lastUpdated)
            {
                // Only types implementing ILastUpdated get stamped. Other types are returned as
                // deserialized.
                lastUpdated.LastUpdatedOn = await this.GetExpiryAsync(key, expiresOn);
            }

            return data;
        }

        /// <summary>
        /// HasCachedValueAsync method.
        /// </summary>
        /// <param name="key">Cache key.</param>
        /// <returns>Whether a value is cached for the current member.</returns>
        public async Task<bool> HasCachedValueAsync(string key)
        {
            var identity = await this.logger.Value.GetCurrentAsync();
            return await this.HasCachedValueAsync(key, identity);
        }

        /// <summary>
        /// TimeCheckedSendAsync method.
        /// </summary>
        /// <typeparam name="TInput">TInput Type</typeparam>
        /// <typeparam name="TResult">TResult Type</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="identity">Member identity.</param>
        /// <param name="expiresOn">Expires On</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="argument">Argument passed to the action.</param>
        /// <param name="action">Action</param>
        /// <returns>Time Checked Send Async method.</returns>
        private async Task<TResult> TimeCheckedSendAsync<TInput, TResult>(string key, IMemberIdentity identity, TimeSpan expiresOn, CancellationToken cancellationToken, TInput argument, Func<TInput, CancellationToken, Task<TResult>> action)
        {
            var outcome = default(TResult);
            try
            {
                var fullKey = this.BuildKey(key, identity);
                // A member with no usable key gets default rather than a shared entry.
                if (string.IsNullOrEmpty(fullKey))
                {
                    return default(TResult);
                }

                // Without internet access the saved copy is returned directly. No gate is taken
                // and no refresh is tried.
                if (this.serializer.Value.Current != NetworkAccess.Internet)
                {
                    return await this.GetAsync2<TResult>(fullKey, expiresOn);
                }

                // There is one semaphore of count 1 per full key, so only one caller at a time
                // refreshes a given member key.
                var gate = keyGates.GetOrAdd(fullKey, new SemaphoreSlim(1));
                var acquired = false;
                try
                {
                    await gate.WaitAsync(cancellationToken);
                    // Set only after the wait succeeds, so the finally block never releases a gate
                    // this call did not enter.
                    acquired = true;

                    cancellationToken.ThrowIfCancellationRequested();
                    if (await this.ContainsEntryAsync(fullKey))
                    {
                        // The saved copy is returned even when a refresh runs. The refreshed value
                        // is not what this call returns.
                        outcome = await this.GetAsync2<TResult>(fullKey, expiresOn);
                        if (await this.IsExpiredAsync(fullKey))
                        {
                            var refreshRequest = this.CreateRequest<TInput, TResult>(argument, action);
                            // Passes true on the path where a saved copy already exists, and false
                            // below where none does.
                            await this.GetOrLoadAsync<TInput, TResult>(fullKey, true, refreshRequest, expiresOn, cancellationToken);
                        }

                        return outcome;
                    }

                    // With no saved entry, the caller waits for the fetch and gets its result.
                    var request = this.CreateRequest<TInput, TResult>(argument, action);
                    var pending = await this.GetOrLoadAsync<TInput, TResult>(fullKey, false, request, expiresOn, cancellationToken);
                    // GetOrLoadAsync yields a task whose result is awaited again to get the
                    // value.
                    return await pending;
                }
                catch (OperationCanceledException)
                {
                    // No need to handle Cancellations
                }
                finally
                {
                    // Release must match a successful WaitAsync, or the semaphore count would
                    // exceed 1.
                    if (acquired)
                    {
                        gate.Release();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any other failure is logged, and the call then returns whatever outcome holds:
                // the saved copy if it was read, otherwise default.
                await this.clock.Value.LogHandledExceptionAsync(exception);
            }

            // Cancellation also reaches here and returns outcome without logging.
            return outcome;
        }

        /// <summary>
        /// GetExpiryAsync method.
        /// </summary>
        /// <param name="key">Cache key.</param>
        /// <param name="expiresOn">Expires On</param>
        /// <returns>The stored timestamp shifted back by the expiry.</returns>
        private async Task<DateTime?> GetExpiryAsync(string key, TimeSpan? expiresOn)
        {
            var versionedKey = this.WithVersionSuffix(key);
            // The timestamp lives under the versioned form of the key, not under the key itself.
            var actual = await this.keyBuilder.Value.GetDateTimeAsync(versionedKey);
            var offset = expiresOn;
            if (actual == null || offset == null)
            {
                return default(DateTime?);
            }

            // Shifts the stored timestamp back by the expiry. For example, a stored 12:00 with a
            // 30-minute expiry gives 11:30. If either the timestamp or the expiry is missing, the
            // result is null.
            return actual - offset;
        }

        /// <summary>
        /// GetCachedValueAsync method.
        /// </summary>
        /// <typeparam name="T">T generic type.</typeparam>
        /// <param name="key">Cache key.</param>
        /// <param name="identity">Member identity.</param>
        /// <returns>The cached value for the member.</returns>
        public async Task<T> GetCachedValueAsync<T>(string key, IMemberIdentity identity)
        {
            var fullKey = this.BuildKey(key, identity);
            if (string.IsNullOrEmpty(fullKey))
            {
                return default(T);
            }

            // A null expiry makes GetExpiryAsync return null, so LastUpdatedOn is left null here.
            return await this.GetAsync2<T>(fullKey, null);
        }
    }
}
