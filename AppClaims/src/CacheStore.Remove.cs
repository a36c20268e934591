/*
 * Reads, checks, fills and deletes cached string entries whose full keys combine a caller key with
 * a member identity. Each entry is paired with a second item under the version-suffixed key, which
 * holds the expiry date that IsExpiredAsync reads, so removal deletes both. GetOrCreateAsync runs
 * a factory loader and stores any non-null result, while the overloads without an identity first
 * fetch the current one from logger.Value.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Bravavel.Core.ExceptionHandling;
using Bravavel.Core.Services.Application;
using Bravavel.Core.Storage.Database;
using Bravavel.Core.Utilities;
using Bravavel.OSServices.Services;
using Bravavel.OSServices.Services.Analytics;
using Bravavel.OSServices.SDKs;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class CacheStore : ICacheService2
    {
        public async Task<bool> HasCachedValueAsync(string key, IMemberIdentity identity)
        {
            string fullKey = this.BuildKey(key, identity);
            // An empty built key skips the lookup and answers false; an entry holding an empty
            // string also counts as absent.
            if (string.IsNullOrEmpty(fullKey) == false)
            {
                var value = await keyBuilder.Value.GetStringAsync(fullKey);
                return !string.IsNullOrEmpty(value);
            }
            return false;
        }

        private async Task<bool> IsExpiredAsync(string key)
        {
            var url = this.WithVersionSuffix(key);

            var dt = await keyBuilder.Value.GetDateTimeAsync(url);
            // A missing date counts as expired, and so does a date exactly equal to the current
            // UTC time.
            return !dt.HasValue || dt.Value <= DateTime.UtcNow;
        }

        private async Task<TResult> GetOrCreateAsync<TArg, TResult>(CacheEntryFactory<TArg, TResult> factory, CancellationToken cancellationToken, string key, TimeSpan expiry)
        {
            TResult result = default;
            if (factory == null)
            {
                return result;
            }

            try
            {
                // The loader receives factory.Key rather than the key parameter, which is used
                // only for storing.
                result = await factory.Loader(factory.Key, cancellationToken);

                if (result is ILastUpdated dx)
                {
                    dx.LastUpdatedOn = DateTime.UtcNow;
                }

                // Checked after loading, so a cancelled load is still returned to the caller but
                // never stored.
                cancellationToken.ThrowIfCancellationRequested();

                if (result != null)
                {
                    await StoreAsync(key, result, expiry);
                }
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; the caller gets whatever was loaded before
                // the failure, or default.
                await clock.Value.LogHandledExceptionAsync(ex);
            }

            return result;
        }

        public async Task RemoveAsync(string[] keys)
        {
            var result = await logger.Value.GetCurrentAsync();
            await RemoveAsync(result, keys);
        }

        public async Task RemoveAsync(IMemberIdentity identity, string[] keys)
        {
            if (EnumerableExtensions.IsNullOrEmpty(keys) == false)
            {
                var fullKeys = BuildKeys(keys, identity);
                if (EnumerableExtensions.IsNullOrEmpty(fullKeys) == false)
                {
                    foreach (var key in fullKeys)
                    {
                        var token = this.WithVersionSuffix(key);
                        // The value and its expiry item are deleted in that order for every full
                        // key.
                        await keyBuilder.Value.DeleteItemAsync(key);
                        await keyBuilder.Value.DeleteItemAsync(token);
                    }
                }
            }
        }

        public async Task SetAsync<T>(string key, T value)
        {
            var result = await logger.Value.GetCurrentAsync();
            await SetAsync(key, value, ExpiryWindow, result);
        }
    }
}
