using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface ICacheService2
    {
        /// <summary>
        /// Occurs when a value is changed.
        /// </summary>
        event EventHandler<CacheChangedEventArgs> ValueChanged;

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="request">The request.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetAsync<TReturn>(string key, Func<Task<TReturn>> request);

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="TArg">The request argument type.</typeparam>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="requestArg">The request argument.</param>
        /// <param name="request">The request.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg requestArg, Func<TArg, Task<TReturn>> request);

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetAsync<TReturn>(string key, Func<CancellationToken, Task<TReturn>> request, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="TArg">The request argument type.</typeparam>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="requestArg">The request argument.</param>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg requestArg, Func<TArg, CancellationToken, Task<TReturn>> request, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="request">The request.</param>
        /// <param name="cacheDuration">The cache duration.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetAsync<TReturn>(string key, Func<Task<TReturn>> request, TimeSpan cacheDuration);

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="TArg">The request argument type.</typeparam>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="requestArg">The request argument.</param>
        /// <param name="request">The request.</param>
        /// <param name="cacheDuration">The cache duration.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg requestArg, Func<TArg, Task<TReturn>> request, TimeSpan cacheDuration);

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="request">The request.</param>
        /// <param name="cacheDuration">The cache duration.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetAsync<TReturn>(string key, Func<CancellationToken, Task<TReturn>> request, TimeSpan cacheDuration, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the specified value.
        /// </summary>
        /// <typeparam name="TArg">The request argument type.</typeparam>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="requestArg">The request argument.</param>
        /// <param name="request">The request.</param>
        /// <param name="cacheDuration">The cache duration.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg requestArg, Func<TArg, CancellationToken, Task<TReturn>> request, TimeSpan cacheDuration, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the specified value, using the given options.
        /// </summary>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="options">The options to use when retrieving and setting the data.</param>
        /// <param name="request">The request.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMemberIdentity options, Func<Task<TReturn>> request);

        /// <summary>
        /// Gets the specified value, using the given options.
        /// </summary>
        /// <typeparam name="TArg">The request argument type.</typeparam>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="options">The options to use when retrieving and setting the data.</param>
        /// <param name="requestArg">The request argument.</param>
        /// <param name="request">The request.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMemberIdentity options, TArg requestArg, Func<TArg, Task<TReturn>> request);

        /// <summary>
        /// Gets the specified value, using the given options.
        /// </summary>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="options">The options to use when retrieving and setting the data.</param>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMemberIdentity options, Func<CancellationToken, Task<TReturn>> request, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the specified value, using the given options.
        /// </summary>
        /// <typeparam name="TArg">The request argument type.</typeparam>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="options">The options to use when retrieving and setting the data.</param>
        /// <param name="requestArg">The request argument.</param>
        /// <param name="request">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMemberIdentity options, TArg requestArg, Func<TArg, CancellationToken, Task<TReturn>> request, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the specified value, using the given options.
        /// </summary>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="options">The options to use when retrieving and setting the data.</param>
        /// <param name="request">The request.</param>
        /// <param name="cacheDuration">The cache duration.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMemberIdentity options, Func<Task<TReturn>> request, TimeSpan cacheDuration);

        /// <summary>
        /// Gets the specified value, using the given options.
        /// </summary>
        /// <typeparam name="TArg">The request argument type.</typeparam>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="options">The options to use when retrieving and setting the data.</param>
        /// <param name="requestArg">The request argument.</param>
        /// <param name="request">The request.</param>
        /// <param name="cacheDuration">The cache duration.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMemberIdentity options, TArg requestArg, Func<TArg, Task<TReturn>> request, TimeSpan cacheDuration);

        /// <summary>
        /// Gets the specified value, using the given options.
        /// </summary>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="options">The options to use when retrieving and setting the data.</param>
        /// <param name="request">The request.</param>
        /// <param name="cacheDuration">The cache duration.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMemberIdentity options, Func<CancellationToken, Task<TReturn>> request, TimeSpan cacheDuration, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the specified value, using the given options.
        /// </summary>
        /// <typeparam name="TArg">The request argument type.</typeparam>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="options">The options to use when retrieving and setting the data.</param>
        /// <param name="requestArg">The request argument.</param>
        /// <param name="request">The request.</param>
        /// <param name="cacheDuration">The cache duration.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A <see cref="Task" />.</returns>
        Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMemberIdentity options, TArg requestArg, Func<TArg, CancellationToken, Task<TReturn>> request, TimeSpan cacheDuration, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the cached specific type for a given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <returns> Task that may contain data. </returns>
        Task<TReturn> GetCachedValueAsync<TReturn>(string key);

        /// <summary>
        /// Returns the cached specific type for a given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="options">The options specified.</param>
        /// <typeparam name="TReturn">The return type.</typeparam>
        /// <returns> Task that may contain data. </returns>
        Task<TReturn> GetCachedValueAsync<TReturn>(string key, IMemberIdentity options);

        /// <summary>
        /// Checks whether a value of this key exists in the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns> Task that will determine result. </returns>
        Task<bool> HasCachedValueAsync(string key);

        /// <summary>
        /// Checks whether a value of this key exists in the cache.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="options">The options specified.</param>
        /// <returns> Task that will determine result. </returns>
        Task<bool> HasCachedValueAsync(string key, IMemberIdentity options);

        /// <summary>
        /// Checks if a value in cache has expired.
        /// </summary>
        /// <param name="key"> The key to perform check. </param>
        /// <returns> An awaitable task that returns if it has expired. </returns>
        Task<bool> CheckHasExpiredAsync(string key);

        /// <summary>
        /// Checks if a value in cache has expired.
        /// </summary>
        /// <param name="key"> The key to perform check. </param>
        /// <param name="options"> The options specified. </param>
        /// <returns> An awaitable task that returns if it has expired. </returns>
        Task<bool> CheckHasExpiredAsync(string key, IMemberIdentity options);

        /// <summary>
        /// Expires the values in the cache relating to the specific keys.
        /// </summary>
        /// <param name="keys">The keys.</param>
        /// <returns>An awaitable task.</returns>
        Task SetExpiredAsync(params string[] keys);

        /// <summary>
        /// Expires the values in the cache relating to the specific keys.
        /// </summary>
        /// <param name="options"> The options specified. </param>
        /// <param name="keys">The keys.</param>
        /// <returns>An awaitable task.</returns>
        Task SetExpiredAsync(IMemberIdentity options, params string[] keys);

        /// <summary>
        /// Sets the specified item in the cache with the default settings.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        Task SetAsync<T>(string key, T value);

        /// <summary>
        /// Sets the specified item in the cache with the specified options.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="options">The options specified.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        Task SetAsync<T>(string key, T value, IMemberIdentity options);

        /// <summary>
        /// Sets the specified item in the cache with the default settings, but a specific cache length.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="length">The length of time to have the item cached.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        Task SetAsync<T>(string key, T value, TimeSpan length);

        /// <summary>
        /// Sets the specified item in the cache with the specified options, but a specific cache length.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="length">The length of time to have the item cached.</param>
        /// <param name="options">The options specified.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        Task SetAsync<T>(string key, T value, TimeSpan length, IMemberIdentity options);

        /// <summary>
        /// Clears the cache.
        /// </summary>
        /// <returns> Task that may be awaited. </returns>
        Task ClearCacheAsync();

        /// <summary>
        /// Removes the specific keys from the cache.
        /// </summary>
        /// <param name="keys">The keys to remove.</param>
        /// <returns> Task that may be awaited. </returns>
        Task RemoveAsync(params string[] keys);

        /// <summary>
        /// Removes the specific keys from the cache.
        /// </summary>
        /// <param name="options"> The options specified. </param>
        /// <param name="keys">The keys to remove.</param>
        /// <returns> Task that may be awaited. </returns>
        Task RemoveAsync(IMemberIdentity options, params string[] keys);
    }
}
