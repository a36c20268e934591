using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WeakEvent;

namespace App.Claims
{
    internal sealed partial class CacheStore : ICacheService2
    {
        private static readonly TimeSpan ExpiryWindow;
        private static readonly ConcurrentDictionary<string, Task?> pendingLoads = new();
        private static readonly SemaphoreSlim gate = new(1);
        /// <summary>
        /// Holds one semaphore per distinct key string, created on first use with a count of 1. The
        /// shown code never removes entries, so the map grows with the number of distinct keys,
        /// including each policy-scoped form.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> keyGates = new();

        private readonly Lazy<IStorageService> keyBuilder;
        private readonly Lazy<IExceptionLogger> clock;
        private readonly Lazy<IConnectivity> serializer;
        private readonly Lazy<ICurrentUserProvider> logger;

        /// <summary>
        /// Subscribers are held through WeakEvent, so subscribing does not keep a handler's owner
        /// alive.
        /// </summary>
        private readonly WeakEventSource<CacheChangedEventArgs> valueChangedSource = new();

        private readonly string[] excludedKeys = new[]
        {
            CacheKeyConstants.AustraliaPolicyHolderInformation,
            CacheKeyConstants.OverseasPolicyHolderInformation,
            CacheKeyConstants.CommonwealthPolicyHolderInformation,
            CacheKeyConstants.AustraliaAchProviderDetails,
            CacheKeyConstants.SearchProvider,
        };

        public CacheStore(
            Lazy<IStorageService> storageService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IConnectivity> connectivity,
            Lazy<ICurrentUserProvider> currentUserProvider)
        {
            keyBuilder = storageService;
            clock = exceptionLogger;
            serializer = connectivity;
            logger = currentUserProvider;
        }

        public event EventHandler<CacheChangedEventArgs> ValueChanged
        {
            add => this.valueChangedSource.Subscribe(value);
            remove => this.valueChangedSource.Unsubscribe(value);
        }

        public Task<TReturn?> GetAsync<TReturn>(
            string cacheKey,
            Func<Task<TReturn?>> execution)
        {
            // All GetAsync overloads funnel into the six-argument form, which holds the per-key
            // lock. Overloads without a duration use ExpiryWindow, and those without a token use
            // CancellationToken.None.
            return this.GetAsync<object, TReturn>(cacheKey, null, (_, _) => execution(), ExpiryWindow, CancellationToken.None);
        }

        public Task<TReturn?> GetAsync<TArg, TReturn>(
            string cacheKey,
            TArg? args,
            Func<TArg?, Task<TReturn?>> execution)
        {
            return this.GetAsync<TArg, TReturn>(cacheKey, args, (arg, _) => execution(arg), ExpiryWindow, CancellationToken.None);
        }

        public Task<TReturn?> GetAsync<TReturn>(
            string cacheKey,
            Func<CancellationToken, Task<TReturn?>> execution,
            CancellationToken cancellationToken = default)
        {
            return this.GetAsync<object, TReturn>(cacheKey, null, (_, token) => execution(token), ExpiryWindow, cancellationToken);
        }

        public Task<TReturn?> GetAsync<TArg, TReturn>(
            string cacheKey,
            TArg? args,
            Func<TArg?, CancellationToken, Task<TReturn?>> execution,
            CancellationToken cancellationToken = default)
        {
            return this.GetAsync(cacheKey, args, execution, ExpiryWindow, cancellationToken);
        }

        public Task<TReturn?> GetAsync<TReturn>(
            string cacheKey,
            Func<Task<TReturn?>> execution,
            TimeSpan cacheDuration)
        {
            return this.GetAsync<object, TReturn>(cacheKey, null, (_, _) => execution(), cacheDuration, CancellationToken.None);
        }

        public Task<TReturn?> GetAsync<TArg, TReturn>(
            string cacheKey,
            TArg? args,
            Func<TArg?, Task<TReturn?>> execution,
            TimeSpan cacheDuration)
        {
            var dispatch = System.Threading.CancellationToken.None;

            // Forwards the captured args instead of the lambda parameter. The value is the same
            // because GetAsync hands args straight through.
            return this.GetAsync<TArg, TReturn>(cacheKey, args, (_, _) => execution(args), cacheDuration, dispatch);
        }

        public Task<TReturn?> GetAsync<TReturn>(
            string cacheKey,
            Func<CancellationToken, Task<TReturn?>> execution,
            TimeSpan cacheDuration,
            CancellationToken cancellationToken)
        {
            return this.GetAsync<object, TReturn>(cacheKey, null, (_, token) => execution(token), cacheDuration, cancellationToken);
        }

        public async Task<TReturn?> GetAsync<TArg, TReturn>(
            string cacheKey,
            TArg? args,
            Func<TArg?, CancellationToken, Task<TReturn?>> execution,
            TimeSpan cacheDuration,
            CancellationToken cancellationToken)
        {
            // Get cache key lock
            var loadingSemaphore = keyGates.GetOrAdd(cacheKey, _ => new SemaphoreSlim(1));

            // Wait for cache key lock
            await loadingSemaphore.WaitAsync(CancellationToken.None).ConfigureAwait(false);

            // Loads for the same key run one at a time because each waits on that key's semaphore
            // first. A second caller for the key starts only after the first has stored or
            // returned its result. The wait uses CancellationToken.None, so the caller's token
            // never ends the wait. It is passed only to the inner lookup and the loader.
            try
            {
                // Get from cache or execute delegate
                return await this.GetInternalAsync(cacheKey, args, execution, cacheDuration, cancellationToken)
                    .ConfigureAwait(false);
            }
            finally
            {
                // Release cache key lock
                loadingSemaphore.Release();
            }
        }

        public Task<TReturn?> GetForPolicyAsync<TReturn>(
            string cacheKey,
            IMemberIdentity cacheType,
            Func<Task<TReturn?>> execution)
        {
            // All GetForPolicyAsync overloads reduce to the seven-argument form, which composes
            // the key and then calls GetAsync.
            return this.GetForPolicyAsync<object, TReturn>(cacheKey, cacheType, null, (_, _) => execution(), ExpiryWindow, CancellationToken.None);
        }

        public Task<TReturn?> GetForPolicyAsync<TArg, TReturn>(
            string cacheKey,
            IMemberIdentity cacheType,
            TArg? args,
            Func<TArg?, Task<TReturn?>> execution)
        {
            return this.GetForPolicyAsync<TArg, TReturn>(cacheKey, cacheType, args, (arg, _) => execution(arg), ExpiryWindow, CancellationToken.None);
        }

        public Task<TReturn?> GetForPolicyAsync<TReturn>(
            string cacheKey,
            IMemberIdentity cacheType,
            Func<CancellationToken, Task<TReturn?>> execution,
            CancellationToken cancellationToken = default)
        {
            return this.GetForPolicyAsync<object, TReturn>(cacheKey, cacheType, null, (_, token) => execution(token), ExpiryWindow, cancellationToken);
        }

        public Task<TReturn?> GetForPolicyAsync<TArg, TReturn>(
            string cacheKey,
            IMemberIdentity cacheType,
            TArg? args,
            Func<TArg?, CancellationToken, Task<TReturn?>> execution,
            CancellationToken cancellationToken = default)
        {
            return this.GetForPolicyAsync(cacheKey, cacheType, args, execution, ExpiryWindow, cancellationToken);
        }

        public Task<TReturn?> GetForPolicyAsync<TReturn>(
            string cacheKey,
            IMemberIdentity cacheType,
            Func<Task<TReturn?>> execution,
            TimeSpan cacheDuration)
        {
            return this.GetForPolicyAsync<object, TReturn>(cacheKey, cacheType, null, (_, _) => execution(), cacheDuration, CancellationToken.None);
        }

        public Task<TReturn?> GetForPolicyAsync<TArg, TReturn>(
            string cacheKey,
            IMemberIdentity cacheType,
            TArg? args,
            Func<TArg?, Task<TReturn?>> execution,
            TimeSpan cacheDuration)
        {
            return this.GetForPolicyAsync<TArg, TReturn>(cacheKey, cacheType, args, (_, _) => execution(args), cacheDuration, CancellationToken.None);
        }

        public Task<TReturn?> GetForPolicyAsync<TReturn>(
            string cacheKey,
            IMemberIdentity cacheType,
            Func<CancellationToken, Task<TReturn?>> execution,
            TimeSpan cacheDuration,
            CancellationToken cancellationToken)
        {
            return this.GetForPolicyAsync<object, TReturn>(cacheKey, cacheType, null, (_, token) => execution(token), cacheDuration, cancellationToken);
        }

        public Task<TReturn?> GetForPolicyAsync<TArg, TReturn>(
            string cacheKey,
            IMemberIdentity cacheType,
            TArg? args,
            Func<TArg?, CancellationToken, Task<TReturn?>> execution,
            TimeSpan cacheDuration,
            CancellationToken cancellationToken)
        {
            // The policy-scoped key is built before reaching GetAsync, so the per-key lock is
            // taken on the combined key. The same base key under two identities therefore uses two
            // separate locks and two separate entries.
            return this.GetAsync(
                CacheKeyConstants.CacheKeyWithPolicyType(cacheKey, cacheType),
                args,
                execution,
                cacheDuration,
                cancellationToken);
        }

        public Task<TReturn?> GetCachedValueAsync<TReturn>(
            string cacheKey)
        {
            var dispatch = System.Threading.CancellationToken.None;

            // The loader here always returns default(TReturn), so a miss or an expired entry
            // yields default instead of fetching data. The call still takes the per-key lock, so
            // it waits behind any load already running for the key.
            return this.GetForPolicyAsync<TReturn>(cacheKey, IMemberIdentity.Encrypted, _ => Task.FromResult(default(TReturn)), ExpiryWindow, dispatch);
        }

        public Task<TReturn?> GetCachedValueAsync<TReturn>(
            string cacheKey,
            IMemberIdentity cacheType)
        {
            var dispatch = System.Threading.CancellationToken.None;

            return this.GetForPolicyAsync<TReturn>(cacheKey, cacheType, _ => Task.FromResult(default(TReturn)), ExpiryWindow, dispatch);
        }

        public async Task<bool> HasCachedValueAsync(string cacheKey)
        {
            try
            {
                // Unscoped keys are checked under IMemberIdentity.Encrypted, the same identity
                // GetCachedValueAsync(string) uses.
                return await keyBuilder.Value.IsFutureExpiryDateAsync(cacheKey, IMemberIdentity.Encrypted).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await Shared.Logging.LoggingService.TrackCriticalAsync(
                    "Error in CacheStorage.HasCachedValueAsync", 
                    Shared.Logging.LoggingType.Issue, 
                    ex, 
                    new System.Collections.Generic.Dictionary<string, string> { { "CacheKey", cacheKey } }
                ).ConfigureAwait(false);
                // On any storage error the caller sees "no cached value" rather than an exception.
                return false;
            }
        }

        public async Task<bool> HasCachedValueAsync(string cacheKey, IMemberIdentity cacheType)
        {
            try
            {
                return await keyBuilder.Value.IsFutureExpiryDateAsync(
                    CacheKeyConstants.CacheKeyWithPolicyType(cacheKey, cacheType),
                    cacheType).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await Shared.Logging.LoggingService.TrackCriticalAsync(
                    "Error in CacheStorage.HasCachedValueAsync", 
                    Shared.Logging.LoggingType.Issue, 
                    ex, 
                    new System.Collections.Generic.Dictionary<string, string> { { "CacheKey", cacheKey } }
                ).ConfigureAwait(false);
                return false;
            }
        }

        public async Task<bool> CheckHasExpiredAsync(string cacheKey)
        {
            try
            {
                return !await keyBuilder.Value.IsFutureExpiryDateAsync(cacheKey, IMemberIdentity.Encrypted).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await Shared.Logging.LoggingService.TrackCriticalAsync(
                    "Error in CacheStorage.CheckHasExpiredAsync", 
                    Shared.Logging.LoggingType.Issue, 
                    ex, 
                    new System.Collections.Generic.Dictionary<string, string> { { "CacheKey", cacheKey } }
                ).ConfigureAwait(false);
                // On any storage error this reports "not expired", the opposite default to
                // HasCachedValueAsync. Callers that refresh on expiry will therefore skip the
                // refresh when the check fails.
                return false;
            }
        }

        public async Task<bool> CheckHasExpiredAsync(
            string cacheKey,
            IMemberIdentity cacheType)
        {
            try
            {
                // The scoped key and the identity are both passed, so the lookup depends on both
                // of them matching what was stored.
                return !await keyBuilder.Value.IsFutureExpiryDateAsync(
                    CacheKeyConstants.CacheKeyWithPolicyType(cacheKey, cacheType),
                    cacheType).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await Shared.Logging.LoggingService.TrackCriticalAsync(
                    "Error in CacheStorage.CheckHasExpiredAsync", 
                    Shared.Logging.LoggingType.Issue, 
                    ex, 
                    new System.Collections.Generic.Dictionary<string, string> { { "CacheKey", cacheKey } }
                ).ConfigureAwait(false);
                // Same fallback as the unscoped overload: an error reads as "not expired".
                return false;
            }
        }

        public Task SetExpiredAsync(params string[] cacheKeys)
        {
            return this.SetExpiredExpandedAsync(cacheKeys);
        }

        /// <summary>
        /// Each key is scoped with the same identity before it is expired, so passing unscoped keys
        /// here affects only the scoped entries.
        /// </summary>
        public async Task SetExpiredAsync(
            IMemberIdentity cacheType,
            params string[] cacheKeys)
        {
            try
            {
                var cacheKeysWithPolicy = cacheKeys
                    .Select(cacheKey => CacheKeyConstants.CacheKeyWithPolicyType(cacheKey, cacheType))
                    .ToArray();

                await this.SetExpiredExpandedAsync(cacheKeysWithPolicy).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // SetExpiredExpandedAsync catches its own errors, so this handler covers failures
                // while composing the policy-scoped keys.
                await Shared.Logging.LoggingService.TrackCriticalAsync(
                    "Error in CacheStorage.SetExpiredAsync", 
                    Shared.Logging.LoggingType.Issue, 
                    ex, 
                    new System.Collections.Generic.Dictionary<string, string>()
                ).ConfigureAwait(false);
            }
        }

        public Task SetAsync<T>(
            string cacheKey,
            T? data)
        {
            // Writes use ExpiryWindow when no duration is given, matching the default used by
            // GetAsync.
            return this.SetAsync(cacheKey, data, ExpiryWindow);
        }

        public Task SetAsync<T>(
            string cacheKey,
            T? data,
            IMemberIdentity cacheType)
        {
            return this.SetAsync<T>(cacheKey, data, ExpiryWindow, cacheType);
        }

        /// <summary>
        /// Each key is read and written back through InsertEncryptedDataAsync, and ValueChanged is
        /// raised only after that write finishes. Keys are processed concurrently, so events can
        /// arrive in any order. An empty array completes at once and raises no events.
        /// </summary>
        private async Task SetExpiredExpandedAsync(params string[] cacheKeys)
        {
            try
            {
                var tasks = cacheKeys.Select(
                    async cacheKey =>
                    {
                        var data = await keyBuilder.Value.GetEncryptedDataAsync<object>(cacheKey).ConfigureAwait(false);

                        await keyBuilder.Value.InsertEncryptedDataAsync(cacheKey, data).ConfigureAwait(false);

                        this.valueChangedSource?.Raise(this, new CacheChangedEventArgs(cacheKey));
                    });

                // If any key fails, WhenAll surfaces the exception and it is logged but not
                // rethrown. Other keys may already have been rewritten and announced.
                await Task.WhenAll(tasks).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await Shared.Logging.LoggingService.TrackCriticalAsync(
                    "Error in CacheStorage.SetExpiredExpandedAsync", 
                    Shared.Logging.LoggingType.Issue, 
                    ex, 
                    new System.Collections.Generic.Dictionary<string, string>()
                ).ConfigureAwait(false);
            }
        }
    }
}
