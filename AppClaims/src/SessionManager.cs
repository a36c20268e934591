/*
 * Coordinates sign-in, registration, forced logout, session lookup and policy linking for the app,
 * backed by about two dozen services that are each wrapped in Lazy so none is built until first
 * used. Public members mostly pass straight through to private steps, while the keyed
 * GetSessionAsync overload adds per-customer locking and cancellation around a fetch-or-cache
 * decision. Per-key state is kept in three dictionaries keyed by MembershipKey: cancellation
 * sources, async locks, and cached entries read for their PolicyId. Initialization starts in the
 * constructor, and errors are logged before any navigation to an error page.
 */
namespace App.Claims;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Handlers;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using CommunityToolkit.Mvvm.Messaging;

internal sealed partial class SessionManager : ISessionService, IPolicyLinking
{
    private const string SignInLabel = "Sign in";
    private const string CreateAccountLabel = "Create Account";
    /// <summary>
    /// Static, so these counts are shared by every SessionManager instance in the process.
    /// </summary>
    private static int loginAttemptCount;
    private static int logoutAttemptCount;
    private readonly Lazy<IMembershipSession> lazyAccountService;
    private readonly Lazy<IStorageService> lazyStorageService;
    private readonly Lazy<FallbackStoreFactory> lazyLoginService;
    private readonly Lazy<IAuthService> lazySessionStore;
    private readonly Lazy<IIdentityManagementApi> lazyIdentityApi;
    private readonly Lazy<INavigationService> lazyPolicyService;
    private readonly Lazy<IUserFeedbackService> lazySyncService;
    private readonly Lazy<IAnalyticsService> analyticsService;
    private readonly Lazy<INotificationService> lazyTokenProvider;
    private readonly Lazy<IExceptionLogger> lazyDeviceRegistry;
    private readonly Lazy<IConfigurationService> configurationService;
    private readonly Lazy<IUploadQueue> lazyPreferenceStore;
    private readonly Lazy<IRetryQueue<ClaimItem2>> lazySessionCache;
    private readonly Lazy<IDeviceService> lazyRetryPolicy;
    private readonly Lazy<IEventPublisher> lazyEventPublisher;
    private readonly Lazy<IPushNotificationRegistration> lazyUserProfileService;
    private readonly Lazy<ICacheService2> lazyConnectivityMonitor;
    private readonly Lazy<ISavedClaimStore> lazyLogSink;
    private readonly Lazy<IMessagingService> lazyClock;
    private readonly Lazy<IInboxClient> lazyAppState;
    private readonly Lazy<IObvetraSurvey> lazyNavigationService;
    private readonly Lazy<IPolicyService> lazyDataMigrator;
    private readonly Lazy<IMainThreadDispatcher> lazyConfigurationProvider;
    private readonly Lazy<IAppLockService> lazyFeatureFlags;
    private readonly Lazy<Task<int>> lazyPendingCount;
    private readonly Lazy<Task<int>> lazySyncCount;
    private readonly Task initializationTask;
    private readonly Lazy<IMessenger> lazyMessenger;
    private bool isGuestSession;
    private bool isRegistering;
    private bool isLoggingOut;
    /// <summary>
    /// Cached entries read by the keyed GetSessionAsync, which returns the PolicyId of the entry
    /// under each MembershipKey.
    /// </summary>
    private readonly EntryDictionary sessionLock2 = new EntryDictionary();
    /// <summary>
    /// One cancellation source per customer and item pair, reused through
    /// GetOrCreateCancellationToken so every lookup for the same pair gets the same token.
    /// </summary>
    private readonly ConcurrentDictionary<MembershipKey, CancellationTokenSource> cancellationSources = new ConcurrentDictionary<MembershipKey, CancellationTokenSource>();
    /// <summary>
    /// One AsyncLock per customer and item pair, so concurrent lookups for the same pair run one at
    /// a time while different pairs proceed in parallel.
    /// </summary>
    private readonly ConcurrentDictionary<MembershipKey, AsyncLock> cacheEntries = new ConcurrentDictionary<MembershipKey, AsyncLock>();
    /// <summary>
    /// Fixed at 20 minutes (1200 seconds) for the life of the instance.
    /// </summary>
    private readonly TimeSpan sessionTimeout = TimeSpan.FromMinutes(20d);

    public SessionManager(
        Lazy<IAuthService> authService,
        Lazy<IMembershipSession> membershipSession,
        Lazy<IStorageService> storageService,
        Lazy<FallbackStoreFactory> fallbackStoreFactory,
        Lazy<IIdentityManagementApi> identityApi,
        Lazy<INavigationService> navigationService,
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<INotificationService> notificationService,
        Lazy<IExceptionLogger> exceptionLogger,
        Lazy<IConfigurationService> configurationService,
        Lazy<IUploadQueue> uploadQueue,
        Lazy<IRetryQueue<ClaimItem2>> retryQueue,
        Lazy<IDeviceService> deviceService,
        Lazy<IEventPublisher> eventPublisher,
        Lazy<IPushNotificationRegistration> pushNotificationRegistration,
        Lazy<ICacheService2> cacheService,
        Lazy<ISavedClaimStore> savedClaimStore,
        Lazy<IMessagingService> messagingService,
        Lazy<IInboxClient> inboxClient,
        Lazy<IPolicyService> policyService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<IAppLockService> appLockService,
        Lazy<IMessenger> messenger,
        Lazy<IObvetraSurvey> obvetraSurvey)
    {
        // Only the Lazy wrappers are stored here and no service is created yet; note which field
        // receives which service, e.g. authService goes to lazySessionStore and navigationService
        // to lazyPolicyService.
        this.lazySessionStore = authService;
        this.lazyAccountService = membershipSession;
        this.lazyStorageService = storageService;
        this.lazyLoginService = fallbackStoreFactory;
        this.lazyIdentityApi = identityApi;
        this.lazyPolicyService = navigationService;
        this.lazySyncService = userFeedbackService;
        this.analyticsService = analyticsService;
        this.lazyTokenProvider = notificationService;
        this.lazyDeviceRegistry = exceptionLogger;
        this.configurationService = configurationService;
        this.lazyPreferenceStore = uploadQueue;
        this.lazySessionCache = retryQueue;
        this.lazyRetryPolicy = deviceService;
        this.lazyEventPublisher = eventPublisher;
        this.lazyUserProfileService = pushNotificationRegistration;
        this.lazyConnectivityMonitor = cacheService;
        this.lazyLogSink = savedClaimStore;
        this.lazyClock = messagingService;
        this.lazyAppState = inboxClient;
        this.lazyNavigationService = obvetraSurvey;
        this.lazyDataMigrator = policyService;
        this.lazyConfigurationProvider = mainThreadDispatcher;
        this.lazyFeatureFlags = appLockService;
        this.lazyMessenger = messenger;
        // Wrapping a Task in Lazy means the async read starts on the first Value access and later
        // callers await that same task instead of starting another.
        this.lazyPendingCount = new Lazy<Task<int>>(this.GetMaxIdleSecondsAsync);
        this.lazySyncCount = new Lazy<Task<int>>(this.GetIdleToleranceSecondsAsync);
        // Initialization begins immediately and is not awaited here, so any exception it throws
        // surfaces only when this stored task is awaited.
        this.initializationTask = this.InitializeAsync();
    }

    public Task LoginAsync()
    {
        return this.StartLoginAsync();
    }

    public Task RegisterAsync()
    {
        return this.MarkReadyAsync();
    }

    public Task ForceLogoutAsync(BenefitType mode)
    {
        return this.LoginPageLaunchRequest(mode);
    }

    public Task<LookupResult> GetSessionAsync(bool forceRefresh = false)
    {
        return this.GetSessionTokenAsync(forceRefresh);
    }

    public async Task<LookupResult> GetSessionAsync(long customerId, int itemIndex, bool useCache = false)
    {
        // The token is obtained before taking the lock, so a lookup still waiting for the lock
        // already holds the pair's shared token.
        var cancellationToken = this.GetOrCreateCancellationToken(customerId, itemIndex);
        using (await this.GetCacheEntry(customerId, itemIndex).LockAsync())
        {
            var key = new MembershipKey(customerId, itemIndex);
            // Short-circuits: with useCache false the fetch always runs and HasPendingSyncAsync is
            // never called; with useCache true, a pending sync (true) skips the fetch and reads
            // the cache, while false triggers a fetch.
            if (!useCache || !await this.HasPendingSyncAsync(customerId, itemIndex, cancellationToken))
            {
                var status = await this.FetchSessionAsync(customerId, itemIndex, cancellationToken);
                // Any status other than First ends the lookup with a null PolicyId and that
                // status, without touching the cache.
                if (status != PermissionStatus2.First)
                {
                    return new LookupResult(null, status);
                }
            }

            // A missing entry still returns status First, only with a null PolicyId.
            return new LookupResult(this.sessionLock2.TryGetValue(key, out var entry) ? entry.PolicyId : null, PermissionStatus2.First);
        }
    }

    public Task UpdateLastSuccessfulNetworkTimeAsync(Guid token, DateTime timestamp)
    {
        return this.EnforceExpiry(token, timestamp);
    }

    public Task DoPolicyLinkingAsync(bool isBlocking = false)
    {
        return this.LinkPoliciesAsync(isBlocking);
    }

    public bool IsLoggingOut()
    {
        return this.isLoggingOut;
    }

    private Task InitializeAsync()
    {
        return this.LoadCachedEntriesAsync();
    }

    private Task RestoreStateAsync()
    {
        return this.ReadyCheckAsync();
    }

    private Task RefreshTokenAsync()
    {
        return this.WaitForInitializationAsync();
    }

    private CancellationToken GetOrCreateCancellationToken(long membershipId, int suffix)
    {
        var keyHelper = new CancellationKeyHelper();
        keyHelper.MembershipId = membershipId;
        keyHelper.Suffix = suffix;
        // Reuses an existing key that MatchesKey accepts, so the dictionary lookup hits the stored
        // instance; only when none matches is a new MembershipKey built from the same two values.
        var key = this.cancellationSources.Keys.FirstOrDefault(keyHelper.MatchesKey)
            ?? new MembershipKey(keyHelper.MembershipId, keyHelper.Suffix);

        // GetOrAdd creates a source through the shared DelegateCache factory only when the key is
        // absent.
        return this.cancellationSources.GetOrAdd(key, DelegateCache.Instance.CreateCancellationSource).Token;
    }

    private async Task<string> GetApiTokenAsync()
    {
        var token = await this.lazyStorageService.Value.GetStringAsync(CoreConstants.MemoryKeys.BffApiResult);
        // Normalizes an empty stored string to null, so callers only need a null check.
        return string.IsNullOrEmpty(token) ? null : token;
    }

    private async Task SaveUserAsync(PolicySet policySet, bool keepAlive)
    {
        // The wait indicator is dismissed before navigating, so it is not left showing over the
        // startup page.
        await this.lazySyncService.Value.DismissWaitAsync();
        this.NavigateToStartup();
    }

    private async Task HandleErrorAsync(Exception exception)
    {
        // Every exception is logged first, including ones that are then ignored below.
        await this.lazyDeviceRegistry.Value.LogHandledExceptionAsync(exception);
        // Handled exceptions and certificate errors that TryHandleCertificateError deals with stop
        // here, so no error page is shown for them.
        if (exception is HandledException || this.TryHandleCertificateError(exception))
        {
            return;
        }

        // All remaining exceptions lead to the error page with TechnicalError as the reason.
        this.lazyPolicyService.Value.NavigateTo(StringTable3.Get(38436), ErrorViewModel.ErrorReason.TechnicalError);
    }
}
