/*
 * Cache lookups for the current identity: public methods fetch that identity and pass it to
 * identity-aware overloads. An existence check needs both a stored string and a date under a
 * suffixed key. A gated routine shares one pending load per key, and small holder classes adapt
 * delegates to the shapes callers expect.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed partial class CacheStore : ICacheService2
    {
        private sealed partial class ArgFuncHolder<TArg, T>
        {
            public Func<TArg, Task<T>> Work;
            public TArg Argument;

            internal async Task<T> InvokeAsync(TArg arg, CancellationToken token)
            {
                return await Work(Argument);
            }
        }

        private sealed class FactoryAdapter<T>
        {
            public Func<CancellationToken, Task<T>> factory;

            internal Task<T> InvokeFactory(object _, CancellationToken token)
            {
                // The first parameter is ignored, which lets a token-only factory fit a
                // two-argument signature.
                return factory(token);
            }
        }

        private sealed class KeyMatcher
        {
            public string key;

            internal bool Matches(string s)
            {
                // Ordinal, case-sensitive comparison.
                return s.Equals(key);
            }
        }

        private async Task<bool> ContainsEntryAsync(string key)
        {
            string cachedValue = await keyBuilder.Value.GetStringAsync(key);
            DateTime? date = await keyBuilder.Value.GetDateTimeAsync(WithVersionSuffix(key));
            // A value without its companion date counts as absent, and so does a date without a
            // value.
            return cachedValue != null && date.HasValue;
        }

        public async Task<bool> CheckHasExpiredAsync(string key)
        {
            IMemberIdentity policy = await logger.Value.GetCurrentAsync();
            return await CheckHasExpiredAsync(key, policy);
        }

        public async Task<bool> CheckHasExpiredAsync(string name, IMemberIdentity policy)
        {
            string key = BuildKey(name, policy);
            // A null or empty key means it is reported as not expired, and the store is never
            // queried.
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            return await IsExpiredAsync(key);
        }

        private async Task<Task<T>> GetOrLoadAsync<TArg, T>(string key, bool bypassLock, CacheEntryFactory<TArg, T> loader, TimeSpan lifetime, CancellationToken cancellationToken)
        {
            // The gate serializes access to pendingLoads. The finally block releases it only after
            // a successful wait, because a cancelled wait throws before the try.
            await gate.WaitAsync(cancellationToken);
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                RemoveCompletedTask(key);

                // With bypassLock set and a load already pending, null is returned instead of a
                // task, so callers must handle null.
                if (bypassLock && pendingLoads.ContainsKey(key))
                {
                    return null;
                }

                // GetOrCreateAsync runs before GetOrAdd, even when a pending task already exists,
                // and that existing task is returned. The cast assumes the stored task is a
                // Task<T>.
                return (Task<T>)pendingLoads.GetOrAdd(key, GetOrCreateAsync(loader, cancellationToken, key, lifetime));
            }
            finally
            {
                gate.Release();
            }
        }

        public async Task<T> GetAsync<TArg, T>(string key, TArg argument, Func<TArg, CancellationToken, Task<T>> factory, TimeSpan lifetime, CancellationToken cancellationToken)
        {
            IMemberIdentity policy = await logger.Value.GetCurrentAsync();
            return await GetForPolicyAsync<TArg, T>(key, policy, argument, factory, lifetime, cancellationToken);
        }

        public async Task<T> GetCachedValueAsync<T>(string key)
        {
            IMemberIdentity policy = await logger.Value.GetCurrentAsync();
            return await GetCachedValueAsync<T>(key, policy);
        }
    }
}
