/*
 * Helpers for the cache service that scope cache keys to a membership, prune finished retrievals
 * from a static task map and hold static state shared by every instance. Keys in the
 * non-membership list pass through unchanged; other keys get the membership number and suffix
 * prefixed. The static constructor sets a four-hour default expiry, a single-slot connectivity
 * lock and per-key semaphores.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims;

internal sealed partial class CacheService : ICacheService
{
    public Task ClearCacheAsync()
    {
        return Task.CompletedTask;
    }
    /// <summary>
    /// A null loader yields null rather than a wrapper around a null delegate.
    /// </summary>
    private KeyedLoader<TArg, TResult> CreateLoader<TArg, TResult>(TArg argument, Func<TArg, CancellationToken, Task<TResult>> loader)
    {
        if (loader != null)
        {
            return new KeyedLoader<TArg, TResult>(argument, loader);
        }
        return null;
    }
    private void RemoveCompletedTask(string key)
    {
        // An entry is removed only once its task has finished, so a retrieval still in flight
        // stays registered; a null entry also stays.
        if (RetrieverTasks.TryGetValue(key, out var value) && value?.IsCompleted == true)
        {
            RetrieverTasks.TryRemove(key, out _);
        }
    }
    private string BuildKey(string key, IMembershipIdentifier membership)
    {
        if (IsExcluded(key))
        {
            return key;
        }
        // A null membership gives a null key, which BuildKeys drops.
        if (membership == null)
        {
            return null;
        }
        // For membership 123, suffix 01 and key "Profile" this gives
        // "123_memberNumber01_memberNumberProfile".
        return $"{membership.MembershipNumber}_memberNumber{membership.Suffix}_memberNumber{key}";
    }
    private string[] BuildKeys(IEnumerable<string> keys, IMembershipIdentifier membership)
    {
        List<string> list = new List<string>();
        foreach (string item in keys)
        {
            if (IsExcluded(item))
            {
                list.Add(item);
                continue;
            }
            string text = BuildKey(item, membership);
            // Keys that cannot be scoped are skipped, so the result can be shorter than the input.
            if (!string.IsNullOrEmpty(text))
            {
                list.Add(text);
            }
        }
        return list.ToArray();
    }
    private bool IsExcluded(string key)
    {
        // The match ignores case, so "PROFILE" matches "profile".
        return nonMembershipSpecificKeys.Any((string x) => string.Equals(key, x, StringComparison.InvariantCultureIgnoreCase));
    }
    private string AppendKeySuffix(string key)
    {
        // For "Profile" this gives "Profile_expiry".
        return key + "_expiry";
    }
    static CacheService()
    {
        DefaultExpiry = TimeSpan.FromHours(4.0);
        RetrieverTasks = new ConcurrentDictionary<string, Task>();
        // An initial count of one lets only one caller hold the lock at a time.
        ConnectivityLock = new SemaphoreSlim(1);
        Semaphores = new ConcurrentDictionary<string, SemaphoreSlim>();
    }
    private class KeyedLoader<TArg, TResult>
    {
        private readonly TArg key;
        private readonly Func<TArg, CancellationToken, Task<TResult>> loader;
        public KeyedLoader(TArg key, Func<TArg, CancellationToken, Task<TResult>> loader)
        {
            this.key = key;
            this.loader = loader;
        }
        public TArg Key => key;
        public Func<TArg, CancellationToken, Task<TResult>> Loader => loader;
    }
}
