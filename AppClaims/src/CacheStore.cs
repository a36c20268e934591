/*
 * Adapts every GetAsync and GetForPolicyAsync overload to one loader shape, a function of argument
 * and cancellation token, and fills in ExpiryWindow or CancellationToken.None when the caller
 * gives no duration or token. It also holds the state the other methods share. Static fields
 * (expiry window, pending loads, the gate and per-key semaphores) are common to every instance in
 * the process. Instance fields hold the lazily resolved services, the list of keys stored without
 * member scoping, and the change event that StoreAsync raises after each save.
 */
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
        /// <summary>
        /// Set to four hours in the static constructor. StoreAsync saves UtcNow plus the lifetime,
        /// and IsExpiredAsync treats an expiry at or before now as expired, so a value stored at
        /// 10:00 UTC with this window reads as expired from 14:00 UTC.
        /// </summary>
        private static readonly TimeSpan ExpiryWindow;
        /// <summary>
        /// Maps a full cache key to its in-flight load task. GetOrLoadAsync reads and changes it
        /// only while holding gate, and finished tasks are dropped before a new load is added. The
        /// static constructor runs after this initializer and assigns a fresh dictionary.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Task?> pendingLoads = new();
        /// <summary>
        /// A count of 1 lets only one caller at a time check and update pendingLoads, across all
        /// keys and all instances. The static constructor also assigns it.
        /// </summary>
        private static readonly SemaphoreSlim gate = new(1);
        /// <summary>
        /// Holds one semaphore per distinct key string, created on first use with a count of 1. The
        /// shown code never removes entries, so the map grows with the number of distinct keys,
        /// including each policy-scoped form.
        /// </summary>
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> keyGates = new();

        /// <summary>
        /// Each service is resolved on its first Value access, not at construction. keyBuilder does
        /// every storage read, write and delete, clock logs load failures in GetOrCreateAsync, and
        /// logger supplies the current member for overloads that take no identity.
        /// </summary>
        private readonly Lazy<IStorageService> keyBuilder;
        private readonly Lazy<IExceptionLogger> clock;
        private readonly Lazy<IConnectivity> serializer;
        private readonly Lazy<ICurrentUserProvider> logger;

        /// <summary>
        /// Subscribers are held through WeakEvent, so subscribing does not keep a handler's owner
        /// alive.
        /// </summary>
        private readonly WeakEventSource<CacheChangedEventArgs> valueChangedSource = new();

        /// <summary>
        /// IsExcluded matches these by exact string equality. BuildKey returns such a key unchanged
        /// before it checks the member, so these entries are stored and removed even when the
        /// identity is null.
        /// </summary>
        private readonly string[] excludedKeys = new[]
        {
            CacheKeyConstants.AustraliaPolicyHolderInformation,
            CacheKeyConstants.OverseasPolicyHolderInformation,
            CacheKeyConstants.CommonwealthPolicyHolderInformation,
            CacheKeyConstants.AustraliaAchProviderDetails,
            CacheKeyConstants.SearchProvider,
            // The account's memberships come before any member is chosen, so they are not kept per member.
            StorageKeys.CachedMemberships,
            StorageKeys.LongRunCachedMemberships,
        };

        /// <summary>
        /// Only keeps the Lazy wrappers, so none of the services is created while the cache store
        /// is being built.
        /// </summary>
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

        /// <summary>
        /// StoreAsync raises this after each save, passing the storage key, the value previously
        /// read for it and the new value.
        /// </summary>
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

        /// <summary>
        /// The token that the inner call supplies is discarded, so execution cannot observe
        /// cancellation; here it is always CancellationToken.None in any case.
        /// </summary>
        public Task<TReturn?> GetAsync<TArg, TReturn>(
            string cacheKey,
            TArg? args,
            Func<TArg?, Task<TReturn?>> execution)
        {
            return this.GetAsync<TArg, TReturn>(cacheKey, args, (arg, _) => execution(arg), ExpiryWindow, CancellationToken.None);
        }

        /// <summary>
        /// A default token never cancels, so such a call behaves like the token-less overloads
        /// unless the caller passes one.
        /// </summary>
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
            // Adding the TimeSpan argument selects the six-argument GetAsync, the one that takes
            // the member and loads through the lock.
            return this.GetAsync(cacheKey, args, execution, ExpiryWindow, cancellationToken);
        }

        public Task<TReturn?> GetAsync<TReturn>(
            string cacheKey,
            Func<Task<TReturn?>> execution,
            TimeSpan cacheDuration)
        {
            // Same as the first overload except that the caller's duration replaces ExpiryWindow
            // as the stored entry's lifetime.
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
            // Both the duration and the token come from the caller; args is null and the delegate
            // ignores it.
            return this.GetAsync<object, TReturn>(cacheKey, null, (_, token) => execution(token), cacheDuration, cancellationToken);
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
            // As in the matching GetAsync overload, the inner token is dropped and
            // CancellationToken.None is used.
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
            // The TimeSpan argument routes this call to the seven-argument overload below.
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
            // Hands off with the arguments in a different order: key, identity, duration, token,
            // args, then execution.
            return this.TimeCheckedSendAsync(cacheKey, cacheType, cacheDuration, cancellationToken, args, execution);
        }

        public Task SetAsync<T>(
            string cacheKey,
            T? data,
            IMemberIdentity cacheType)
        {
            // Uses ExpiryWindow as the lifetime. For a key that is not excluded, a null identity
            // makes BuildKey return null, so nothing is stored and no ValueChanged event is
            // raised.
            return this.SetAsync<T>(cacheKey, data, ExpiryWindow, cacheType);
        }
    }
}
