namespace App.Claims;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using CommunityToolkit.Mvvm.Messaging;

internal sealed partial class SessionManager : ISessionService, IPolicyLinking
{
    private const string SignInLabel = "Sign in";
    private const string CreateAccountLabel = "Create Account";
    /// <summary>
    /// These counters are static, so every instance of this class adds to the same totals.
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
    /// <summary>
    /// Read by IsLoggingOut without any lock, so a caller may see a value that is just about to
    /// change.
    /// </summary>
    private bool isLoggingOut;
    private readonly EntryDictionary sessionLock2 = new EntryDictionary();
    /// <summary>
    /// Holds one cancellation source per membership key. Entries are added on demand through
    /// GetOrCreateCancellationToken.
    /// </summary>
    private readonly ConcurrentDictionary<MembershipKey, CancellationTokenSource> cancellationSources = new ConcurrentDictionary<MembershipKey, CancellationTokenSource>();
    /// <summary>
    /// Holds one async lock per membership key, so work for different memberships does not block
    /// each other.
    /// </summary>
    private readonly ConcurrentDictionary<MembershipKey, AsyncLock> cacheEntries = new ConcurrentDictionary<MembershipKey, AsyncLock>();
    /// <summary>
    /// Fixed at 20 minutes for the lifetime of the instance.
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
        // Each Lazy<Task<int>> is started by the first caller. Later callers share the same task,
        // including its result or fault, so the value is read only once per instance.
        this.lazyPendingCount = new Lazy<Task<int>>(this.GetMaxIdleSecondsAsync);
        this.lazySyncCount = new Lazy<Task<int>>(this.GetIdleToleranceSecondsAsync);
        // Setup begins during construction. It runs synchronously up to its first incomplete
        // await, so building this object already touches the injected services that setup
        // resolves.
        this.initializationTask = this.InitializeAsync();
    }

    public Task LoginAsync()
    {
        // Each public async entry follows the same pattern: set up the state with State -1,
        // meaning not yet started, then Start. Start runs the body on the calling thread until its
        // first incomplete await and hands back the Task that tracks it.
        var stateMachine = default(LoginStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    public Task RegisterAsync()
    {
        var stateMachine = default(MarkReadyStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    public Task LogoutAsync()
    {
        var stateMachine = default(LogoutStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// The mode value is carried into the sign-out flow. Callers choose it; nothing here checks it.
    /// </summary>
    public Task ForceLogoutAsync(BenefitType mode)
    {
        var stateMachine = default(ForceLogoutStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.mode = mode;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// With forceRefresh left false, a previously obtained session may be returned. Pass true to
    /// request a fresh lookup.
    /// </summary>
    public Task<LookupResult> GetSessionAsync(bool forceRefresh = false)
    {
        var stateMachine = default(GetSessionStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<LookupResult>.Create();
        stateMachine.Owner = this;
        stateMachine.forceRefresh = forceRefresh;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Looks up the session for one customer and item index. useCache defaults to false, so by
    /// default a lookup is made.
    /// </summary>
    public Task<LookupResult> GetSessionAsync(long customerId, int itemIndex, bool useCache = false)
    {
        var stateMachine = default(GetSessionByIdStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<LookupResult>.Create();
        stateMachine.Owner = this;
        stateMachine.CustomerId = customerId;
        stateMachine.ItemIndex = itemIndex;
        stateMachine.UseCache = useCache;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Records when network use last succeeded for the given token. The timestamp is stored as
    /// passed, with no conversion here.
    /// </summary>
    public Task UpdateLastSuccessfulNetworkTimeAsync(Guid token, DateTime timestamp)
    {
        var stateMachine = default(UpdateEntryStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.Token = token;
        stateMachine.Timestamp = timestamp;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// isBlocking defaults to false. Callers that must wait for linking to finish pass true.
    /// </summary>
    public Task DoPolicyLinkingAsync(bool isBlocking = false)
    {
        var stateMachine = default(PolicyLinkingStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.IsBlocking = isBlocking;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Gives a snapshot of the flag only. It can change as soon as this returns.
    /// </summary>
    public bool IsLoggingOut()
    {
        return this.isLoggingOut;
    }

    private Task InitializeAsync()
    {
        var stateMachine = default(InitializeStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    private Task RestoreStateAsync()
    {
        var stateMachine = default(ReadyCheckStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// forceDismiss is passed through to the sign-out state change.
    /// </summary>
    private Task SetLoggingOutAsync(bool forceDismiss)
    {
        var stateMachine = default(SetLoggingOutStateMachine);
        stateMachine.builder = AsyncTaskMethodBuilder.Create();
        stateMachine.owner = this;
        stateMachine.forceDismiss = forceDismiss;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    /// <summary>
    /// keepAlive defaults to false.
    /// </summary>
    private Task PrefetchAsync(bool keepAlive = false)
    {
        var stateMachine = default(PrefetchStateMachine);
        stateMachine.builder = AsyncTaskMethodBuilder.Create();
        stateMachine.owner = this;
        stateMachine.keepAlive = keepAlive;
        stateMachine.state = -1;
        stateMachine.builder.Start(ref stateMachine);
        return stateMachine.builder.Task;
    }

    private Task RefreshTokenAsync()
    {
        var stateMachine = default(DelayStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder.Create();
        stateMachine.Owner = this;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Resolves one policy against the full set it belongs to. The token lets the work stop early
    /// when that membership's source is cancelled.
    /// </summary>
    private Task<PermissionStatus2> ResolveSessionAsync(MembershipRecord[] policies, MembershipRecord policy, CancellationToken cancellationToken)
    {
        var stateMachine = default(ResolveSessionStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<PermissionStatus2>.Create();
        stateMachine.Owner = this;
        stateMachine.Policies = policies;
        stateMachine.Policy = policy;
        stateMachine.CancellationToken = cancellationToken;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    private Task<PermissionStatus2> FetchSessionAsync(long membershipId, int suffix, CancellationToken cancellationToken)
    {
        var stateMachine = default(FetchSessionStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<PermissionStatus2>.Create();
        stateMachine.Owner = this;
        stateMachine.MembershipId = membershipId;
        stateMachine.Suffix = suffix;
        stateMachine.CancellationToken = cancellationToken;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Reports whether sync work is still pending for the given membership and suffix.
    /// </summary>
    private Task<bool> HasPendingSyncAsync(long membershipId, int suffix, CancellationToken cancelToken)
    {
        var stateMachine = default(HasPendingSyncStateMachine);
        stateMachine.Builder = AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.Owner = this;
        stateMachine.MembershipId = membershipId;
        stateMachine.Suffix = suffix;
        stateMachine.CancelToken = cancelToken;
        stateMachine.State = -1;
        stateMachine.Builder.Start(ref stateMachine);
        return stateMachine.Builder.Task;
    }

    /// <summary>
    /// Returns the shared cancellation token for a membership and suffix, creating its source on
    /// first use. Cancelling that source affects every operation that obtained the token for the
    /// same pair.
    /// </summary>
    private CancellationToken GetOrCreateCancellationToken(long membershipId, int suffix)
    {
        var keyHelper = new CancellationKeyHelper();
        keyHelper.MembershipId = membershipId;
        keyHelper.Suffix = suffix;
        // Existing keys are scanned first so that a matching key already in the map is reused
        // rather than a new instance being built. The scan is linear in the number of memberships
        // seen.
        var key = this.cancellationSources.Keys.FirstOrDefault(keyHelper.MatchesKey)
            ?? new MembershipKey(keyHelper.MembershipId, keyHelper.Suffix);

        // GetOrAdd returns whichever source ends up stored, so every caller for the same
        // membership shares one token. Under contention the factory may run more than once, but
        // only one source is kept.
        return this.cancellationSources.GetOrAdd(key, DelegateCache.Instance.CreateCancellationSource).Token;
    }
}
