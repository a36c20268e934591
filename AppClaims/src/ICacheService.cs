/*
 * Asynchronous, key-based cache contract that raises ValueChanged. The GetAsync overloads each
 * take a key and a factory. They cover every mix of an optional TArg handed to the factory, an
 * optional expiry and an optional cancellation token. GetForPolicyAsync repeats the same set with
 * an IMembershipIdentifier, which ties the entry to a membership. Separate methods read a cached
 * value, test for presence or expiry, mark keys expired, set values with or without expiry, remove
 * keys and clear the whole cache.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    public interface ICacheService
    {
        /// <summary>
        /// The event argument type, PageChangedEventArgs, comes from the shared storage interfaces
        /// library.
        /// </summary>
        event EventHandler<PageChangedEventArgs> ValueChanged;

        /// <summary>
        /// The overloads differ only in what the factory receives: nothing, a TArg argument, a
        /// CancellationToken, or both.
        /// </summary>
        Task<TReturn> GetAsync<TReturn>(string key, Func<Task<TReturn>> factory);

        Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg argument, Func<TArg, Task<TReturn>> factory);

        Task<TReturn> GetAsync<TReturn>(string key, Func<CancellationToken, Task<TReturn>> factory, CancellationToken cancellationToken);

        Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg argument, Func<TArg, CancellationToken, Task<TReturn>> factory, CancellationToken cancellationToken);

        /// <summary>
        /// These four overloads add an expiry TimeSpan to the same four factory shapes.
        /// </summary>
        Task<TReturn> GetAsync<TReturn>(string key, Func<Task<TReturn>> factory, TimeSpan expiry);

        Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg argument, Func<TArg, Task<TReturn>> factory, TimeSpan expiry);

        Task<TReturn> GetAsync<TReturn>(string key, Func<CancellationToken, Task<TReturn>> factory, TimeSpan expiry, CancellationToken cancellationToken);

        Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg argument, Func<TArg, CancellationToken, Task<TReturn>> factory, TimeSpan expiry, CancellationToken cancellationToken);

        /// <summary>
        /// Each GetForPolicyAsync mirrors a GetAsync overload, with the membership placed right
        /// after the key.
        /// </summary>
        Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMembershipIdentifier membership, Func<Task<TReturn>> factory);

        Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMembershipIdentifier membership, TArg argument, Func<TArg, Task<TReturn>> factory);

        Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMembershipIdentifier membership, Func<CancellationToken, Task<TReturn>> factory, CancellationToken cancellationToken);

        Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMembershipIdentifier membership, TArg argument, Func<TArg, CancellationToken, Task<TReturn>> factory, CancellationToken cancellationToken);

        Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMembershipIdentifier membership, Func<Task<TReturn>> factory, TimeSpan expiry);

        Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMembershipIdentifier membership, TArg argument, Func<TArg, Task<TReturn>> factory, TimeSpan expiry);

        Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMembershipIdentifier membership, Func<CancellationToken, Task<TReturn>> factory, TimeSpan expiry, CancellationToken cancellationToken);

        Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMembershipIdentifier membership, TArg argument, Func<TArg, CancellationToken, Task<TReturn>> factory, TimeSpan expiry, CancellationToken cancellationToken);

        /// <summary>
        /// These take no factory, so they have nothing to call to produce a value for a missing
        /// key.
        /// </summary>
        Task<TReturn> GetCachedValueAsync<TReturn>(string key);

        Task<TReturn> GetCachedValueAsync<TReturn>(string key, IMembershipIdentifier membership);

        Task<bool> HasCachedValueAsync(string key);

        Task<bool> HasCachedValueAsync(string key, IMembershipIdentifier membership);

        Task<bool> CheckHasExpiredAsync(string key);

        Task<bool> CheckHasExpiredAsync(string key, IMembershipIdentifier membership);

        /// <summary>
        /// The keys are a params array, so one call can expire or remove several keys; in the
        /// membership overloads the membership comes first because a params parameter must be last.
        /// </summary>
        Task SetExpiredAsync(params string[] keys);

        Task SetExpiredAsync(IMembershipIdentifier membership, params string[] keys);

        Task SetAsync<T>(string key, T value);

        Task SetAsync<T>(string key, T value, IMembershipIdentifier membership);

        Task SetAsync<T>(string key, T value, TimeSpan expiry);

        Task SetAsync<T>(string key, T value, TimeSpan expiry, IMembershipIdentifier membership);

        Task ClearCacheAsync();

        Task RemoveAsync(params string[] keys);

        Task RemoveAsync(IMembershipIdentifier membership, params string[] keys);
    }
}
