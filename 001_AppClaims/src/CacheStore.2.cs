using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class CacheStore : ICacheService2
    {
        public async Task SetAsync<T>(string key, T data, TimeSpan cachePolicy)
        {
            await this.StoreAsync(key, data, cachePolicy).ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task SetAsync<T>(string key, T data, TimeSpan cachePolicy, IMemberIdentity payorData)
        {
            var memberKey = this.BuildKey(key, payorData);
            if (!string.IsNullOrEmpty(memberKey))
            {
                await this.StoreAsync(memberKey, data, cachePolicy).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public Task ClearCacheAsync()
        {
            return Task.CompletedTask;
        }

        public async Task RemoveAsync(params string[] keys)
        {
            foreach (var key in keys)
            {
                var semaphore = keyGates.GetOrAdd(key, _ => new SemaphoreSlim(1));
                await semaphore.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
                try
                {
                    _ = SecureStorage.Default.Remove(key);
                    _ = SecureStorage.Default.Remove(this.WithVersionSuffix(key));
                }
                finally
                {
                    _ = semaphore.Release();
                }
            }
        }

        public async Task RemoveAsync(IMemberIdentity payorData, params string[] keys)
        {
            foreach (var k in this.BuildKeys(keys, payorData))
            {
                await this.RemoveAsync(k).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns the load task rather than awaiting it, so every caller of one key shares one
        /// load. The outer task finishes once the gate is released, the inner one when the data is
        /// ready.
        /// </summary>
        private async Task<Task<TY>> RunSingleFlightAsync<TX, TY>(
            string key,
            CacheEntryFactory<TX, TY> getFromWebFunc,
            TimeSpan cachePolicy,
            bool bypassLock,
            CancellationToken token)
        {
            // With bypassLock the shared gate and the pending-load table are skipped, so
            // concurrent callers each start their own load and none of them joins a running one.
            if (bypassLock)
            {
                return this.AwaitRequestAsync(key, getFromWebFunc, cachePolicy, token);
            }

            // One static gate covers every key, so only one caller at a time checks and registers
            // loads. The check for a running load and the insert below must stay inside it, or two
            // callers could both start a load.
            await gate.WaitAsync(token).ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                token.ThrowIfCancellationRequested();
                // A finished load is dropped first, so a faulted or stale task is never handed
                // back and the next caller reads storage or loads again.
                this.RemoveCompletedTask(key);

                // A running load is only shared when its result type matches TY; a load for the
                // same key with another type is passed over and replaced below.
                if (pendingLoads.TryGetValue(key, out var current) && current is Task<TY> running)
                {
                    return running;
                }

                if (await this.ExistsAsync(key).ConfigureAwait(continueOnCapturedContext: false))
                {
                    // An unexpired stored entry is returned as an already completed task, so
                    // callers can treat it the same as a shared load.
                    return Task.FromResult(await this.GetAsync2<TY>(key).ConfigureAwait(continueOnCapturedContext: false));
                }

                var task = this.AwaitRequestAsync(key, getFromWebFunc, cachePolicy, token);
                pendingLoads[key] = task;
                return task;
            }
            finally
            {
                _ = gate.Release();
            }
        }

        private CacheEntryFactory<TX, TY> CreateRequest<TX, TY>(
            TX data,
            Func<TX, CancellationToken, Task<TY>> getFromWebFunc)
        {
            return getFromWebFunc == null
                ? null
                : new CacheEntryFactory<TX, TY>(data, getFromWebFunc);
        }

        private async Task<TY> AwaitRequestAsync<TX, TY>(
            string key,
            CacheEntryFactory<TX, TY> getFromWebFunc,
            TimeSpan cachePolicy,
            CancellationToken token)
        {
            // Without a loader the value comes only from storage, and the default of TY is
            // returned when it is missing or expired.
            if (getFromWebFunc == null)
            {
                return await this.GetAsync2<TY>(key).ConfigureAwait(continueOnCapturedContext: false);
            }

            var result = await getFromWebFunc.Loader(getFromWebFunc.Key, token).ConfigureAwait(continueOnCapturedContext: false);
            // A value is stored only after the loader succeeds; if the loader throws, nothing is
            // written and the fault reaches every caller sharing this task.
            await this.StoreAsync(key, result, cachePolicy).ConfigureAwait(continueOnCapturedContext: false);
            return result;
        }

        private void RemoveCompletedTask(string key)
        {
            if (pendingLoads.TryGetValue(key, out var task)
                && task != null
                && task.IsCompleted)
            {
                _ = pendingLoads.TryRemove(key, out _);
            }
        }

        private async Task<bool> ContainsKeyAsync(string key)
        {
            var stored = await SecureStorage.Default.GetAsync(key).ConfigureAwait(continueOnCapturedContext: false);
            return !string.IsNullOrEmpty(stored);
        }

        private string BuildKey(string lbKeyToCache, IMemberIdentity payorData)
        {
            if (this.IsExcluded(lbKeyToCache))
            {
                return lbKeyToCache;
            }

            // A member key joins membership number, suffix and key with underscores, e.g.
            // "123_01_claims". A null member gives null, and callers then skip the write or
            // removal.
            return payorData == null ? null : $"{payorData.MembershipNumber}_{payorData.Suffix}_{lbKeyToCache}";
        }

        private string[] BuildKeys(IEnumerable<string> inputKeys, IMemberIdentity payorData)
        {
            var result = new List<string>();
            foreach (var key in inputKeys)
            {
                // Excluded keys keep their plain name, so an entry stored without member scoping
                // is removed by its own key.
                if (this.IsExcluded(key))
                {
                    result.Add(key);
                    continue;
                }

                var secondKey = this.BuildKey(key, payorData);
                if (!string.IsNullOrEmpty(secondKey))
                {
                    result.Add(secondKey);
                }
            }

            return result.ToArray();
        }

        private bool IsExcluded(string key)
        {
            return this.excludedKeys.Any(sk => sk == key);
        }

        private async Task<T> GetAsync2<T>(string key, TimeSpan? useCache = null)
        {
            var expiry = await this.GetExpiryAsync(key, useCache).ConfigureAwait(continueOnCapturedContext: false);
            // The expiry is the stored time plus useCache when one is given, and an entry is
            // treated as missing once that moment has passed.
            if (expiry == null || expiry.Value < DateTime.UtcNow)
            {
                return default;
            }

            var result = await SecureStorage.Default.GetAsync(key).ConfigureAwait(continueOnCapturedContext: false);
            return string.IsNullOrWhiteSpace(result)
                ? default
                : JsonConvert.DeserializeObject<T>(result);
        }

        private async Task StoreAsync<T>(string lb_key_to_cache, T lb_val, TimeSpan cachePolicy)
        {
            var json = JsonConvert.SerializeObject(lb_val);
            // The stored value is the absolute expiry in UTC, e.g. saving at 10:00 with a 4-hour
            // policy stores 14:00. It is not the time of the save.
            var expiry = JsonConvert.SerializeObject(DateTime.UtcNow.Add(cachePolicy));

            // The per-key semaphore makes the value and its expiry be written, or removed, as a
            // pair, so a reader under the same gate does not see one of them without the other.
            var semaphore = keyGates.GetOrAdd(lb_key_to_cache, _ => new SemaphoreSlim(1));
            await semaphore.WaitAsync().ConfigureAwait(continueOnCapturedContext: false);
            try
            {
                // The value is written before its expiry, so an entry cannot become readable
                // before its data is present.
                await SecureStorage.Default.SetAsync(lb_key_to_cache, json).ConfigureAwait(continueOnCapturedContext: false);
                await SecureStorage.Default.SetAsync(this.WithVersionSuffix(lb_key_to_cache), expiry).ConfigureAwait(continueOnCapturedContext: false);
            }
            finally
            {
                _ = semaphore.Release();
            }
        }

        private async Task<bool> ExistsAsync(string lb_key)
        {
            var expiry = await this.GetExpiryAsync(lb_key, null).ConfigureAwait(continueOnCapturedContext: false);
            return expiry.HasValue && expiry.Value > DateTime.UtcNow;
        }

        private async Task<DateTime?> GetExpiryAsync(string key, TimeSpan? offset)
        {
            var stored = await SecureStorage.Default.GetAsync(this.WithVersionSuffix(key)).ConfigureAwait(continueOnCapturedContext: false);
            if (string.IsNullOrEmpty(stored))
            {
                return null;
            }

            var lastUpdate = JsonConvert.DeserializeObject<DateTime>(stored);

            // A default DateTime counts as no expiry, so the entry reads as absent.
            if (lastUpdate == default(DateTime))
            {
                return null;
            }

            return offset.HasValue ? lastUpdate.Add(offset.Value) : lastUpdate;
        }

        private string WithVersionSuffix(string key)
        {
            // The expiry is kept under the key with a fixed suffix, next to the value it belongs
            // to.
            return key + StringTable3.Get(64817);
        }

        #region Construction

        static CacheStore()
        {
            // Shared by every instance, because all fields below are static and therefore keyed
            // across the whole process.
            ExpiryWindow = TimeSpan.FromHours(4);
            pendingLoads = new System.Collections.Concurrent.ConcurrentDictionary<string, Task>();
            gate = new SemaphoreSlim(1);
            keyGates = new System.Collections.Concurrent.ConcurrentDictionary<string, SemaphoreSlim>();
        }

        #endregion

        #region "standard"

        private class CacheEntryFactory<TX, TY>
        {
            public TX Key
            {
                get
                {
                    return this.key;
                }
            }

            public Func<TX, CancellationToken, Task<TY>> Loader
            {
                get
                {
                    return this.loader;
                }
            }

            public CacheEntryFactory(TX key, Func<TX, CancellationToken, Task<TY>> loader)
            {
                this.key = key;
                this.loader = loader;
            }

            private readonly TX key;

            private readonly Func<TX, CancellationToken, Task<TY>> loader;
        }

        #endregion
    }
}
