/*
 * Part of a cache service that keeps entries per membership identifier in a data store and shares
 * in-flight loads through a dictionary of pending tasks. The expiry check and the get call both
 * resolve the current membership identifier when none is given, then delegate to the overloads
 * that take one. Concurrent loads for a key are serialized by a semaphore, so only one pending
 * task is stored per key.
 */
namespace App.Claims;

using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

internal sealed partial class CacheService : ICacheService
{
    private sealed partial class DelayedCall<TRequest, TResult>
    {
        internal async Task<TResult> RunDelayed(TRequest request, CancellationToken cancellationToken)
        {
            return await Callback(Argument);
        }
    }

    private sealed class FactoryClosure<TResult>
    {
        /// <summary>
        /// Must be assigned before InvokeFactory runs, which passes it only the cancellation token.
        /// </summary>
        public Func<CancellationToken, Task<TResult>> Factory;

        internal Task<TResult> InvokeFactory(object state, CancellationToken cancellationToken)
            => Factory(cancellationToken);
    }

    private sealed class ExclusionFilter
    {
        public string Key;

        /// <summary>
        /// Ordinal, case-sensitive comparison against the stored key.
        /// </summary>
        internal bool MatchesKey(string key)
            => key.Equals(Key);
    }

    private async Task<bool> ExistsAsync(string key)
    {
        string storedValue = await ((IDataStore)_dataStore.Value).GetStringAsync(key);
        DateTime? expiry = await ((IDataStore)_dataStore.Value).GetDateTimeAsync(AppendKeySuffix(key));
        // An entry counts as present only when both the value and its expiry, stored under the
        // suffixed key, are found.
        return storedValue != null && expiry.HasValue;
    }

    public async Task<bool> CheckHasExpiredAsync(string key)
    {
        IMembershipIdentifier identifier = await _membershipIdentifierProvider.Value.GetCurrentAsync();
        return await CheckHasExpiredAsync(key, identifier);
    }

    public async Task<bool> CheckHasExpiredAsync(string key, IMembershipIdentifier identifier)
    {
        string fullKey = BuildKey(key, identifier);
        // With no usable key there is nothing to check, so the result is false.
        if (string.IsNullOrEmpty(fullKey))
        {
            return false;
        }

        return await TryRemoveAsync(fullKey);
    }

    private async Task<Task<TResult>> GetOrAddTaskAsync<TRequest, TResult>(
        string key,
        KeyedLoader<TRequest, TResult> loader,
        TimeSpan timeout,
        bool bypassCache,
        CancellationToken cancellationToken)
    {
        await _semaphore.WaitAsync(cancellationToken);
        try
        {
            // Checked again after waiting, since the token may have been cancelled while queued.
            cancellationToken.ThrowIfCancellationRequested();
            RemoveCompletedTask(key);
            if (bypassCache && _pendingTasks.ContainsKey(key))
            {
                // Null tells the caller that a bypassing request found a load already running.
                return null;
            }

            return (Task<TResult>)_pendingTasks.GetOrAdd(key, LoadAsync(key, loader, timeout, cancellationToken));
        }
        finally
        {
            // Released in finally so a thrown or cancelled call never leaves the semaphore held.
            _semaphore.Release();
        }
    }

    public async Task<TResult> GetAsync<TRequest, TResult>(
        string key,
        TRequest request,
        Func<TRequest, CancellationToken, Task<TResult>> factory,
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        IMembershipIdentifier identifier = await _membershipIdentifierProvider.Value.GetCurrentAsync();
        return await GetForPolicyAsync<TRequest, TResult>(key, identifier, request, factory, timeout, cancellationToken);
    }
}
