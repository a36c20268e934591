/*
 * Builds cache keys scoped to a member's membership number and suffix, letting keys in an
 * exclusion list pass through unchanged so they are shared across members. It also drops finished
 * entries from a static map of in-flight load tasks and pairs a loader delegate with its argument.
 * A static constructor sets up state that every instance shares: a four-hour expiry window, the
 * pending-load map, one global semaphore and a map of per-key semaphores.
 */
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

        public Task ClearCacheAsync()
        {
            return Task.CompletedTask;
        }

        private CacheEntryFactory<TX, TY> CreateRequest<TX, TY>(
            TX data,
            Func<TX, CancellationToken, Task<TY>> getFromWebFunc)
        {
            // A null loader yields null rather than a factory, so callers get nothing to run.
            return getFromWebFunc == null
                ? null
                : new CacheEntryFactory<TX, TY>(data, getFromWebFunc);
        }

        private void RemoveCompletedTask(string key)
        {
            // Only a completed task is removed, so a load still in flight for this key stays in
            // the map and can be shared.
            if (pendingLoads.TryGetValue(key, out var task)
                && task != null
                && task.IsCompleted)
            {
                _ = pendingLoads.TryRemove(key, out _);
            }
        }

        private string BuildKey(string lbKeyToCache, IMemberIdentity payorData)
        {
            // Excluded keys are returned bare even when no identity is given.
            if (this.IsExcluded(lbKeyToCache))
            {
                return lbKeyToCache;
            }

            // For example, membership "123", suffix "01" and key "Plans" give "123_01_Plans"; a
            // null identity gives null.
            return payorData == null ? null : $"{payorData.MembershipNumber}_{payorData.Suffix}_{lbKeyToCache}";
        }

        private string[] BuildKeys(IEnumerable<string> inputKeys, IMemberIdentity payorData)
        {
            var result = new List<string>();
            foreach (var key in inputKeys)
            {
                if (this.IsExcluded(key))
                {
                    result.Add(key);
                    continue;
                }

                var secondKey = this.BuildKey(key, payorData);
                // Keys that could not be scoped, such as when the identity is null, are dropped,
                // so the result can be shorter than the input.
                if (!string.IsNullOrEmpty(secondKey))
                {
                    result.Add(secondKey);
                }
            }

            return result.ToArray();
        }

        private bool IsExcluded(string key)
        {
            // Linear scan using ordinal string equality.
            return this.excludedKeys.Any(sk => sk == key);
        }

        private string WithVersionSuffix(string key)
        {
            // Appends a string looked up from StringTable3.
            return key + StringTable3.Get(64817);
        }

        #region Construction

        static CacheStore()
        {
            ExpiryWindow = TimeSpan.FromHours(4);
            pendingLoads = new System.Collections.Concurrent.ConcurrentDictionary<string, Task>();
            // Initial count 1, so only one caller holds this gate at a time.
            gate = new SemaphoreSlim(1);
            keyGates = new System.Collections.Concurrent.ConcurrentDictionary<string, SemaphoreSlim>();
        }

        #endregion

        #region "standard"

        /// <summary>
        /// Holds the argument passed to a loader together with the loader itself.
        /// </summary>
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
