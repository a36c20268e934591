namespace App.Claims
{
    using System;
    using System.Collections.Concurrent;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Core.Exceptions;
    using Bravavel.Mobile.Framework.Shared.Connectivity.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Newtonsoft.Json;
    using WeakEvent;
    using RetrieverTask = System.Threading.Tasks.Task;

    /// <summary>
    /// Provides a secure, local cache of data.
    /// </summary>
    internal sealed partial class CacheService : ICacheService
    {
        private static readonly TimeSpan DefaultCacheExpiry = TimeSpan.FromHours(24);
        /// <summary>
        /// These statics are shared by every CacheService instance, so in-flight fetches and
        /// locks are coordinated per key string across instances. Entries in SemaphoreSlims are
        /// added per key and never removed.
        /// </summary>
        private static readonly ConcurrentDictionary<string, RetrieverTask> RetrieverTasks = new ConcurrentDictionary<string, RetrieverTask>();
        /// <summary>
        /// Initial count 1, so this acts as a single global lock around fallback fetches.
        /// </summary>
        private static readonly SemaphoreSlim ConnectivityLock = new SemaphoreSlim(1);
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> SemaphoreSlims = new ConcurrentDictionary<string, SemaphoreSlim>();

        private readonly Lazy<ISecureKeyStore> secureStore;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IConnectivity> connectivity;
        private readonly Lazy<ICurrentUserProvider> cacheSettings;
        private readonly WeakEventSource<PageChangedEventArgs> valueChangedWeakEventSource = new WeakEventSource<PageChangedEventArgs>();
        private readonly string[] nonMembershipSpecificKeys =
        {
            ResourceStrings.GetString(41684),
            ResourceStrings.GetString(41722),
            ResourceStrings.GetString(41864),
            ResourceStrings.GetString(41894),
            ResourceStrings.GetString(41912)
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="CacheService"/> class.
        /// </summary>
        /// <param name="secureStore">Injected Xamarin.Essentials SecureKeyStore.</param>
        /// <param name="loggingService">Injected logging service.</param>
        /// <param name="connectivity">Injected connectivity service.</param>
        /// <param name="cacheSettings">Injected cache settings.</param>
        public CacheService(Lazy<ISecureKeyStore> secureStore, Lazy<ILoggingService> loggingService, Lazy<IConnectivity> connectivity, Lazy<ICurrentUserProvider> cacheSettings)
        {
            this.secureStore = secureStore;
            this.loggingService = loggingService;
            this.connectivity = connectivity;
            this.cacheSettings = cacheSettings;
        }

        /// <summary>
        /// An event that fires when the value of an item in the storage is changed,
        /// including when a value is added or removed.
        /// </summary>
        public event EventHandler<PageChangedEventArgs> ValueChanged
        {
            // Subscriptions go through a WeakEventSource, so subscribing does not keep the
            // handler's target alive.
            add
            {
                // Handlers are held weakly; a subscriber that is collected stops receiving
                // ValueChanged without unsubscribing.
                this.valueChangedWeakEventSource.Subscribe(value);
            }

            remove
            {
                this.valueChangedWeakEventSource.Unsubscribe(value);
            }
        }

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the provided fallback function.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetAsync<TReturn>(string key, Func<Task<TReturn>> fallbackFunc) => this.GetAsync<object, TReturn>(key, null, (arg, ct) => fallbackFunc(), DefaultCacheExpiry, CancellationToken.None);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the provided fallback function.
        /// </summary>
        /// <typeparam name="TArg">Fallback function parameter type.</typeparam>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="arg">Fallback function method parameter.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg arg, Func<TArg, Task<TReturn>> fallbackFunc) =>
            this.GetAsync(key, arg, (myArg, cts) => fallbackFunc(myArg), DefaultCacheExpiry, CancellationToken.None);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the provided fallback function.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cancellationToken">Token to propagate a cancellation intention.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetAsync<TReturn>(string key, Func<CancellationToken, Task<TReturn>> fallbackFunc, CancellationToken cancellationToken) =>
            this.GetAsync<object, TReturn>(key, null, (arg, ct) => fallbackFunc(ct), DefaultCacheExpiry, cancellationToken);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the provided fallback function.
        /// </summary>
        /// <typeparam name="TArg">Fallback function parameter type.</typeparam>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="arg">Fallback function method parameter.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cancellationToken">Token to propagate a cancellation intention.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg arg, Func<TArg, CancellationToken, Task<TReturn>> fallbackFunc, CancellationToken cancellationToken) =>
            this.GetAsync(key, arg, fallbackFunc, DefaultCacheExpiry, cancellationToken);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cacheExpiry">How long should the cache expire after.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetAsync<TReturn>(string key, Func<Task<TReturn>> fallbackFunc, TimeSpan cacheExpiry) => this.GetAsync<object, TReturn>(key, null, (arg, ct) => fallbackFunc(), cacheExpiry, CancellationToken.None);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TArg">The type of parameter.</typeparam>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="arg">Fallback function method parameter.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cacheExpiry">How long should the cache expire after.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg arg, Func<TArg, Task<TReturn>> fallbackFunc, TimeSpan cacheExpiry) => this.GetAsync(key, arg, (myArg, cts) => fallbackFunc(myArg), cacheExpiry, CancellationToken.None);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cacheExpiry">How long should the cache expire after.</param>
        /// <param name="cancellationToken">Token to propagate a cancellation intention.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetAsync<TReturn>(string key, Func<CancellationToken, Task<TReturn>> fallbackFunc, TimeSpan cacheExpiry, CancellationToken cancellationToken) => this.GetAsync<object, TReturn>(key, null, (arg, ct) => fallbackFunc(ct), cacheExpiry, cancellationToken);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TArg">The type of parameter.</typeparam>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="arg">Fallback function method parameter.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cacheExpiry">How long should the cache expire after.</param>
        /// <param name="cancellationToken">Token to propagate a cancellation intention.</param>
        /// <returns>T value requested.</returns>
        public async Task<TReturn> GetAsync<TArg, TReturn>(string key, TArg arg, Func<TArg, CancellationToken, Task<TReturn>> fallbackFunc, TimeSpan cacheExpiry, CancellationToken cancellationToken)
        {
            // Get the private and public key first
            string privateKey = $"{key}.Private";
            // Each logical key uses two store entries. "{key}.Private" holds the JSON value and
            // "{key}.Public" holds its expiry time.
            string publicKey = $"{key}.Public";

            // Always try to read from the cache first
            var json = await this.secureStore.Value.GetAsync(privateKey, null, cancellationToken).ConfigureAwait(false);
            // Any non-empty stored JSON is returned here without consulting the expiry in the
            // ".Public" entry, so an expired value is still served until something overwrites or
            // removes it. Expiry only matters to callers of HasCachedValueAsync and
            // CheckHasExpiredAsync.
            if (!string.IsNullOrEmpty(json))
            {
                this.loggingService.Value.LogInformation($"Data for {key} has been found in cache");
                return JsonConvert.DeserializeObject<TReturn>(json);
            }

            RetrieverTask task;
            SemaphoreSlim semaphoreSlim;

            // We want to retrieve the semaphore for this key
            // So that we can do some further locking
            semaphoreSlim = SemaphoreSlims.GetOrAdd(privateKey, _ => new SemaphoreSlim(1));

            // Shared by the in-flight join path below.
            TReturn result;
            // If available, this semaphore will be not be locked
            await semaphoreSlim.WaitAsync(cancellationToken);
            try
            {
                // The lookup happens while holding the per-key semaphore, so it cannot interleave
                // with another caller that holds the same semaphore around its own RetrieverTasks
                // checks for this key.
                RetrieverTasks.TryGetValue(privateKey, out task);
            }
            finally
            {
                // If we've gotten far enough,
                // we now know either 1) a task to fetch the remote
                // data is already in progress, or 2) no task is.
                semaphoreSlim.Release();
            }

            // A caller that finds an in-flight fetch waits for that result instead of starting its
            // own. If the result comes back null, execution falls through and this caller may
            // start its own fetch.
            if (task != null)
            {
                // Someone's already fetching it; return their result if it's the right type
                result = await this.GetResultFromTaskAsync<TReturn>(key, publicKey, task).ConfigureAwait(false);
                if (result != null)
                {
                    return result;
                }
            }

            // Fallback with function provided
            if (this.connectivity.Value.Current == Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                this.loggingService.Value.LogInformation($"Getting value for {key}...");

                // ConnectivityLock is static and shared by every key, so only one fallback
                // fetch runs at a time across the whole cache. It is always taken before the
                // per-key semaphore; keep that order everywhere to avoid two callers each
                // holding one lock and waiting on the other.
                await ConnectivityLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    await semaphoreSlim.WaitAsync(cancellationToken);
                    // The pattern match only joins a task whose result type is TReturn. A task for
                    // the same key with a different result type does not match, and this caller
                    // starts its own fetch.
                    if (RetrieverTasks.TryGetValue(privateKey, out var otherTask) && otherTask is Task<TReturn> typedTask)
                    {
                        semaphoreSlim.Release();
                        // Someone's already fetching it; return their result
                        return await typedTask.ConfigureAwait(false);
                    }

                    TReturn value;
                    try
                    {
                        // We pass the cancellation token from Cache so
                        // it can cancel it if not connected to internet,
                        // which will produce an exception, and we can return default
                        try
                        {
                            task = fallbackFunc(arg, cancellationToken);
                        }
                        finally
                        {
                            // The per-key semaphore is released as soon as the fetch task exists
                            // or the call fails, so later callers are not blocked for the whole
                            // remote call.
                            semaphoreSlim.Release();
                        }
                        RetrieverTasks.TryAdd(privateKey, task);
                        // The cast holds because the task came from a fallbackFunc that returns
                        // Task<TReturn>.
                        value = await ((Task<TReturn>)task).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // Only let a bravavel exception through, swallow the others
                        this.loggingService.Value.LogInformation($"Cancelled getting value for {key}");
                        // Only an exception whose InnerException is a BravavelException
                        // propagates, and it is rethrown without its wrapper. Every other failure,
                        // including cancellation, is logged and turned into default(TReturn).
                        if (ex.InnerException is BravavelException)
                        {
                            throw ex.InnerException;
                        }

                        // Couldn't get device online, maybe retry
                        return default;
                    }

                    // Null results and results equal to default are not stored, so the next call
                    // fetches again. For example, 0 for an int or false for a bool is never
                    // cached.
                    if (value?.Equals(default(TReturn)) == false)
                    {
                        // Store the retrieved value
                        await this.SetAsync(key, value).ConfigureAwait(false);
                        // This runs after SetAsync, which has already written the standard 24 hour
                        // expiry, and replaces it with the caller's expiry. For example, with
                        // cacheExpiry = 2 hours, "now + 2h" overwrites "now + 24h".
                        await this.secureStore.Value.SetAsync(publicKey, DateTimeOffset.Now.Add(cacheExpiry).ToString()).ConfigureAwait(false);
                    }
                    return value;
                }
                finally
                {
                    // This finally block runs on every exit from the connected branch: the join
                    // path, the swallowed-error path, a rethrow, and a normal return. The
                    // registered task for this key is always removed from RetrieverTasks here.
                    ConnectivityLock.Release();
                    _ = RetrieverTasks.TryRemove(privateKey, out task);
                }
            }

            // This point is reached only when offline and no matching in-flight result was found.
            return default;
        }

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMembershipIdentifier membershipId, Func<Task<TReturn>> fallbackFunc) => this.GetForPolicyAsync<object, TReturn>(key, membershipId, null, (unused, _) => fallbackFunc(), DefaultCacheExpiry, CancellationToken.None);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TArg">Fallback function parameter type.</typeparam>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="arg">Fallback function method parameter.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMembershipIdentifier membershipId, TArg arg, Func<TArg, Task<TReturn>> fallbackFunc) =>
            this.GetForPolicyAsync(key, membershipId, arg, (myArg, cts) => fallbackFunc(myArg), DefaultCacheExpiry, CancellationToken.None);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cancellationToken">Token to propagate a cancellation intention.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMembershipIdentifier membershipId, Func<CancellationToken, Task<TReturn>> fallbackFunc, CancellationToken cancellationToken) =>
            this.GetForPolicyAsync<object, TReturn>(key, membershipId, null, (unused, ct) => fallbackFunc(ct), DefaultCacheExpiry, cancellationToken);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TArg">Fallback function parameter type.</typeparam>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="arg">Fallback function method parameter.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cancellationToken">Token to propagate a cancellation intention.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMembershipIdentifier membershipId, TArg arg, Func<TArg, CancellationToken, Task<TReturn>> fallbackFunc, CancellationToken cancellationToken) =>
            this.GetForPolicyAsync(key, membershipId, arg, fallbackFunc, DefaultCacheExpiry, cancellationToken);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cacheExpiry">How long should the cache expire after.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMembershipIdentifier membershipId, Func<Task<TReturn>> fallbackFunc, TimeSpan cacheExpiry) => this.GetForPolicyAsync<object, TReturn>(key, membershipId, null, (unused, ct) => fallbackFunc(), cacheExpiry, CancellationToken.None);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TArg">The type of parameter.</typeparam>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="arg">Fallback function method parameter.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cacheExpiry">How long should the cache expire after.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMembershipIdentifier membershipId, TArg arg, Func<TArg, Task<TReturn>> fallbackFunc, TimeSpan cacheExpiry) => this.GetForPolicyAsync(key, membershipId, arg, (myArg, cts) => fallbackFunc(myArg), cacheExpiry, CancellationToken.None);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the defaultValue.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cacheExpiry">How long should the cache expire after.</param>
        /// <param name="cancellationToken">Token to propagate a cancellation intention.</param>
        /// <returns>T value requested.</returns>
        public Task<TReturn> GetForPolicyAsync<TReturn>(string key, IMembershipIdentifier membershipId, Func<CancellationToken, Task<TReturn>> fallbackFunc, TimeSpan cacheExpiry, CancellationToken cancellationToken) => this.GetForPolicyAsync<object, TReturn>(key, membershipId, null, (unused, ct) => fallbackFunc(ct), cacheExpiry, cancellationToken);

        /// <summary>
        /// Gets the cached value of T from the local device cache, or the provided fallback function.
        /// </summary>
        /// <typeparam name="TArg">The type of parameter.</typeparam>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="arg">Fallback function method parameter.</param>
        /// <param name="fallbackFunc">Function call to retrieve item if it cannot be pulled from cache.</param>
        /// <param name="cacheExpiry">How long should the cache expire after.</param>
        /// <param name="cancellationToken">Token to propagate a cancellation intention.</param>
        /// <returns>T value requested.</returns>
        public async Task<TReturn> GetForPolicyAsync<TArg, TReturn>(string key, IMembershipIdentifier membershipId, TArg arg, Func<TArg, CancellationToken, Task<TReturn>> fallbackFunc, TimeSpan cacheExpiry, CancellationToken cancellationToken)
        {
            // Get the private and public key first
            string privateKey = $"{key}.Private";
            string publicKey = $"{key}.Public";

            // Always try to read from the cache first
            var json = await this.secureStore.Value.GetAsync(privateKey, membershipId, cancellationToken).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(json))
            {
                this.loggingService.Value.LogInformation($"Data for {key} has been found in cache");
                return JsonConvert.DeserializeObject<TReturn>(json);
            }

            RetrieverTask task;
            SemaphoreSlim semaphoreSlim;

            // We want to retrieve the semaphore for this key
            // So that we can do some further locking
            semaphoreSlim = SemaphoreSlims.GetOrAdd(privateKey, _ => new SemaphoreSlim(1));

            TReturn result;
            // If available, this semaphore will be not be locked
            await semaphoreSlim.WaitAsync(cancellationToken);
            try
            {
                // Someone's already fetching it; return their result if it's the right type
                RetrieverTasks.TryGetValue(privateKey, out task);
            }
            finally
            {
                // If we've gotten far enough,
                // we now know either 1) a task to fetch the remote
                // data is already in progress, or 2) no task is.
                semaphoreSlim.Release();
            }

            if (task != null)
            {
                // Someone's already fetching it; return their result if it's the right type
                result = await this.GetResultFromTaskAsync<TReturn>(key, publicKey, task).ConfigureAwait(false);
                // A null result from the in-flight task falls through to a fetch of this caller's
                // own.
                if (result != null)
                {
                    return result;
                }
            }

            // Fallback with function provided
            if (this.connectivity.Value.Current == Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                this.loggingService.Value.LogInformation($"Getting value for {key}...");

                await ConnectivityLock.WaitAsync(cancellationToken).ConfigureAwait(false);
                try
                {
                    await semaphoreSlim.WaitAsync(cancellationToken);
                    // This uses the same join rule as GetAsync: only a Task<TReturn> for this key
                    // is awaited.
                    if (RetrieverTasks.TryGetValue(privateKey, out var otherTask) && otherTask is Task<TReturn> typedTask)
                    {
                        semaphoreSlim.Release();
                        // Someone's already fetching it; return their result
                        return await typedTask.ConfigureAwait(false);
                    }

                    TReturn value;
                    try
                    {
                        // We pass the cancellation token from Cache so
                        // it can cancel it if not connected to internet,
                        // which will produce an exception, and we can return default
                        try
                        {
                            task = fallbackFunc(arg, cancellationToken);
                        }
                        finally
                        {
                            semaphoreSlim.Release();
                        }
                        RetrieverTasks.TryAdd(privateKey, task);
                        value = await ((Task<TReturn>)task).ConfigureAwait(false);
                    }
                    catch (Exception ex)
                    {
                        // Only let a bravavel exception through, swallow the others
                        this.loggingService.Value.LogInformation($"Cancelled getting value for {key}");
                        // Only an exception whose inner exception is a BravavelException
                        // propagates; any other failure returns default.
                        if (ex.InnerException is BravavelException)
                        {
                            throw ex.InnerException;
                        }

                        // Couldn't get device online, maybe retry
                        return default;
                    }

                    // Default and null values are not cached for this membership either, so they
                    // are refetched on every call.
                    if (value?.Equals(default(TReturn)) == false)
                    {
                        // Store the retrieved value
                        await this.SetAsync(key, value, membershipId).ConfigureAwait(false);
                        // membershipId is dereferenced here, so it must be non-null whenever a
                        // non-default value is fetched. The caller's expiry overwrites the one
                        // written by the SetAsync above.
                        await this.secureStore.Value.SetAsync(publicKey, DateTimeOffset.Now.Add(cacheExpiry).ToString(), membershipId).ConfigureAwait(false);
                    }
                    return value;
                }
                finally
                {
                    ConnectivityLock.Release();
                    // The in-flight entry is removed on every exit, whether the call succeeds or
                    // fails.
                    _ = RetrieverTasks.TryRemove(privateKey, out task);
                }
            }

            return default;
        }

        /// <summary>
        /// Get a cached value.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <returns>The cached value.</returns>
        public async Task<TReturn> GetCachedValueAsync<TReturn>(string key)
        {
            // The key is used as given, with no ".Private" suffix added, unlike the Get and Has
            // methods. A caller wanting a value stored by SetAsync must pass the suffixed key.
            var json = await this.secureStore.Value.GetAsync(key).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<TReturn>(json);
        }

        /// <summary>
        /// Get a cached value for a specific key, and membership id combination.
        /// </summary>
        /// <typeparam name="TReturn">Return type.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="membershipId">Membership id value to use.</param>
        /// <returns>The cached value.</returns>
        public async Task<TReturn> GetCachedValueAsync<TReturn>(string key, IMembershipIdentifier membershipId)
        {
            // The key is used as given with no ".Private" suffix, scoped by membershipId.
            var json = await this.secureStore.Value.GetAsync(key, membershipId).ConfigureAwait(false);
            return JsonConvert.DeserializeObject<TReturn>(json);
        }

        /// <summary>
        /// Check if value exists in cache.
        /// </summary>
        /// <param name="key">Key value to use.</param>
        /// <returns>True, if the cached value exists.</returns>
        public async Task<bool> HasCachedValueAsync(string key)
        {
            var privateKey = $"{key}.Private";
            var keyExists = !string.IsNullOrEmpty(await this.secureStore.Value.GetAsync(privateKey).ConfigureAwait(false));
            // True only when a value is present and not expired. A missing or unparseable expiry
            // counts as not expired, so a value with no ".Public" entry reports as cached.
            return keyExists && await this.CheckHasExpiredAsync(key) == false;
        }

        /// <summary>
        /// Check if value exists in cache for a specific key, and membership id combination.
        /// </summary>
        /// <param name="key">Key value to use.</param>
        /// <param name="membershipId">Membership id value to use.</param>
        /// <returns>True, if the cached value exists.</returns>
        public async Task<bool> HasCachedValueAsync(string key, IMembershipIdentifier membershipId)
        {
            var privateKey = $"{key}.Private";
            var keyExists = !string.IsNullOrEmpty(await this.secureStore.Value.GetAsync(privateKey, membershipId).ConfigureAwait(false));
            // Same rule as above, with both entries looked up under membershipId.
            return keyExists && await this.CheckHasExpiredAsync(key, membershipId) == false;
        }

        private async Task<TReturn> GetResultFromTaskAsync<TReturn>(string key, string publicKey, RetrieverTask task)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception)
            {
                this.loggingService.Value.LogInformation($"Cancelled getting value for {key}");
                return default;
            }

            return task is Task<TReturn> typedTask ? typedTask.Result : default;
        }

        /// <summary>
        /// Check if the key has expired.
        /// </summary>
        /// <param name="key">Key value to use.</param>
        /// <returns>True, if the expiry time of the key has passed.</returns>
        public async Task<bool> CheckHasExpiredAsync(string key)
        {
            var publicKey = $"{key}.Public";
            var result = await this.secureStore.Value.GetAsync(publicKey);

            // Examine whether the key is still valid or not
            if (DateTimeOffset.TryParse(result, out var time))
            {
                // If expiration date is passed, the cached value has expired
                return time <= DateTimeOffset.Now;
            }

            // A missing or unparseable timestamp is treated as not expired.
            return false;
        }

        /// <summary>
        /// Check if the key has expired for a specific key, and membership id combination.
        /// </summary>
        /// <param name="key">Key value to use.</param>
        /// <param name="membershipId">Membership id value to use.</param>
        /// <returns>True, if the expiry time of the key has passed.</returns>
        public async Task<bool> CheckHasExpiredAsync(string key, IMembershipIdentifier membershipId)
        {
            var publicKey = $"{key}.Public";
            var result = await this.secureStore.Value.GetAsync(publicKey, membershipId);

            // Examine whether the key is still valid or not
            if (DateTimeOffset.TryParse(result, out var time))
            {
                // If expiration date is passed, the cached value has expired
                return time <= DateTimeOffset.Now;
            }

            // A missing or unparseable timestamp is treated as not expired for this membership.
            return false;
        }

        /// <summary>
        /// Expires the keys.
        /// </summary>
        /// <param name="keys">Expires the keys.</param>
        /// <returns>An awaitable task.</returns>
        public async Task SetExpiredAsync(params string[] keys)
        {
            // A null array is a no-op, and an empty array writes nothing. Only the expiry entry is
            // touched: the ".Private" value stays and ValueChanged is not raised.
            if (keys == null)
            {
                return;
            }

            foreach (var key in keys)
            {
                var publicKey = $"{key}.Public";
                // An expiry 30 years in the past, written with ToString in the current culture and
                // read back with DateTimeOffset.TryParse, always compares as passed. For example,
                // now minus 30 years is always <= now.
                var data = DateTimeOffset.Now.AddYears(-30).ToString();
                await this.secureStore.Value.SetAsync(publicKey, data);
            }
        }

        /// <summary>
        /// Expires the keys.
        /// </summary>
        /// <param name="keys">Expires the keys.</param>
        /// <returns>An awaitable task.</returns>
        public async Task SetExpiredAsync(IMembershipIdentifier membershipId, params string[] keys)
        {
            // A null array is a no-op. Only the membership-scoped expiry entries are rewritten.
            if (keys == null)
            {
                return;
            }

            foreach (var key in keys)
            {
                var publicKey = $"{key}.Public";
                // This uses the same past timestamp rule as above, so CheckHasExpiredAsync with
                // this membershipId returns true.
                var data = DateTimeOffset.Now.AddYears(-30).ToString();
                await this.secureStore.Value.SetAsync(publicKey, data, membershipId);
            }
        }

        /// <summary>
        /// Set and overrides to cached value.
        /// </summary>
        /// <typeparam name="T">T value offered.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="value">T value of any type.</param>
        /// <returns>Awaitable task.</returns>
        public async Task SetAsync<T>(string key, T value)
        {
            string privateKey = $"{key}.Private";
            string publicKey = $"{key}.Public";
            // Null serializes to the JSON text "null", which is non-empty, so a stored null still
            // counts as a cache hit in GetAsync.
            var data = JsonConvert.SerializeObject(value);
            await this.secureStore.Value.SetAsync(privateKey, data).ConfigureAwait(false);
            // The default 24 hour expiry is written on every set. GetAsync then overwrites it when
            // a different cacheExpiry was requested.
            await this.secureStore.Value.SetAsync(publicKey, DateTimeOffset.Now.Add(DefaultCacheExpiry).ToString()).ConfigureAwait(false);
            // The event is raised only after both store writes complete, with the unsuffixed key.
            this.valueChangedWeakEventSource.Raise(this, new PageChangedEventArgs(key, null, value));
        }

        /// <summary>
        /// Set and overrides to cached value.
        /// </summary>
        /// <typeparam name="T">T value offered.</typeparam>
        /// <param name="key">Storage key.</param>
        /// <param name="value">T value of any type.</param>
        /// <param name="membershipId">The membership Id object.</param>
        /// <returns>Awaitable task.</returns>
        public Task SetAsync<T>(string key, T value, IMembershipIdentifier membershipId) =>
            this.SetAsync(key, value, DefaultCacheExpiry, membershipId);

        public Task SetAsync<T>(string key, T value, TimeSpan expiry) => this.SetAsync(key, value, expiry, null);

        public async Task SetAsync<T>(string key, T value, TimeSpan expiry, IMembershipIdentifier membershipId)
        {
            await this.secureStore.Value.SetAsync($"{key}.Private", JsonConvert.SerializeObject(value), membershipId).ConfigureAwait(false);
            await this.secureStore.Value.SetAsync($"{key}.Public", DateTimeOffset.Now.Add(expiry).ToString(), membershipId).ConfigureAwait(false);
            this.valueChangedWeakEventSource.Raise(this, new PageChangedEventArgs(key, null, value));
        }

        public Task RemoveAsync(params string[] keys) => this.RemoveAsync(null, keys);

        public async Task RemoveAsync(IMembershipIdentifier membershipId, params string[] keys)
        {
            foreach (var key in keys ?? Array.Empty<string>())
            {
                await this.secureStore.Value.DeleteItemAsync($"{key}.Private", membershipId).ConfigureAwait(false);
                await this.secureStore.Value.DeleteItemAsync($"{key}.Public", membershipId).ConfigureAwait(false);
            }
        }

        public Task ClearCacheAsync() => Task.CompletedTask;
    }
}
