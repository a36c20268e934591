namespace App.Claims
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;

    internal sealed partial class AuthenticationService : ILogoutService, IAuthenticationService
    {
        private const string SignInTitle = "Sign in";
        private const string CreateAccountLabel = "Create Account";
        /// <summary>
        /// This counter is static, so every instance of the service shares it.
        /// </summary>
        private static int lazyInitCount;
        /// <summary>
        /// This counter is also static and is shared across all instances.
        /// </summary>
        private static int activeInstanceCount;

        /// <summary>
        /// Every dependency is held as a Lazy, so the constructor only stores the wrappers. Each
        /// service is resolved on the first access of Value.
        /// </summary>
        private readonly System.Lazy<MembershipService> configurationProvider;
        private readonly System.Lazy<ISecureKeyStore> secureKeyStore;
        private readonly System.Lazy<IAppLifetimeSharedKeystore> appLifetimeKeystore;

        private readonly System.Lazy<IAuthenticationService2> authenticationEndpoints;

        private readonly System.Lazy<IIdentityManagementApi> identityApi;
        private readonly System.Lazy<NavigationService> navigationService;
        private readonly System.Lazy<IExtendedDialogService> policyLinker;

        private readonly System.Lazy<IAnalyticsTracker> analyticsService;
        private readonly System.Lazy<INotificationService2> deviceRegistrar;
        private readonly System.Lazy<ILoggingService> logger;
        private readonly System.Lazy<IRemoteConfiguration> accountStateStore;
        private readonly System.Lazy<ISessionService> sessionTimer;
        private readonly System.Lazy<IRetryableQueue<SyncRecord>> requestHandler;
        private readonly System.Lazy<IDeviceCapabilities> loginCoordinator;
        private readonly System.Lazy<IInsecureKeyStore> insecureKeyStore;
        private readonly System.Lazy<ICacheService> signOutHandler;
        private readonly System.Lazy<ISavedClaimStore> forcedLogoutHandler;
        private readonly System.Lazy<IInboxService> SignInLabel;
        private readonly System.Lazy<ExtrasCatalogService> policyRepository;
        private readonly System.Lazy<IChatService> tokenRefresher;
        private readonly System.Lazy<PolicyService> loginStateStore;
        private readonly System.Lazy<IMainThreadDispatcher> registrationHandler;
        private readonly System.Lazy<IAppLockService> startupTracker;
        private readonly System.Lazy<Task<int>> initialisationTask;
        private readonly System.Lazy<Task<int>> sessionLoadTask;
        private readonly Task pendingCleanupTask;
        private readonly System.Lazy<ISharedMessenger> messenger;
        private readonly PolicyDictionary sessionTokenHolder = new PolicyDictionary();

        /// <summary>
        /// This holds one cancellation source per member and resource server pair. Entries are
        /// added through GetOrCreateCancellationToken.
        /// </summary>
        private readonly ConcurrentDictionary<MembershipKey,
            System.Threading.CancellationTokenSource> cancellationSources =
            new ConcurrentDictionary<MembershipKey,
                System.Threading.CancellationTokenSource>();

        /// <summary>
        /// This holds one lock provider per member and resource server pair, so work on different
        /// pairs does not wait on each other.
        /// </summary>
        private readonly ConcurrentDictionary<MembershipKey, AsyncLockProvider> sessionCache =
            new ConcurrentDictionary<MembershipKey, AsyncLockProvider>();

        /// <summary>
        /// The session lifetime is 20 minutes, which is 1200 seconds.
        /// </summary>
        private readonly System.TimeSpan sessionLifetime = System.TimeSpan.FromMinutes(20);
        /// <summary>
        /// These flags are plain fields with no locking, so a reader on another thread may not see
        /// the latest write at once.
        /// </summary>
        private bool isAuthenticated;
        private bool isRegistering;
        private bool isLoggingOut;

        /// <summary>
        /// Parameter names do not match the fields they are stored in. The assignments below are
        /// the real mapping, so check them when adding or reordering dependencies.
        /// </summary>
        public AuthenticationService(
            System.Lazy<IAuthenticationService2> logoutService,
            System.Lazy<MembershipService> loginService,
            System.Lazy<ISecureKeyStore> secureKeyStore,
            System.Lazy<IAppLifetimeSharedKeystore> appLifetimeSharedKeystore,
            System.Lazy<IIdentityManagementApi> identityManagementService,
            System.Lazy<NavigationService> httpRequestExceptionAdapter,
            System.Lazy<IExtendedDialogService> legacyExceptionService,
            System.Lazy<IAnalyticsTracker> sessionProvider,
            System.Lazy<INotificationService2> localNotificationManager,
            System.Lazy<ILoggingService> loggingService,
            System.Lazy<IRemoteConfiguration> appLifecycleHandler,
            System.Lazy<ISessionService> nonFatalExceptionService,
            System.Lazy<IRetryableQueue<SyncRecord>>
                fatalExceptionService,
            System.Lazy<IDeviceCapabilities> dataMigrationManager,
            System.Lazy<IInsecureKeyStore> insecureKeyStore,
            System.Lazy<ICacheService> secureStorageHubWrapper,
            System.Lazy<ISavedClaimStore> appContainerFactory,
            System.Lazy<IInboxService> secureStorageService,
            System.Lazy<PolicyService> apiAuthenticationHandler,
            System.Lazy<IMainThreadDispatcher> hlthThreatManager,
            System.Lazy<IAppLockService> scannerManager,
            System.Lazy<ISharedMessenger> sharedMessenger,
            System.Lazy<ExtrasCatalogService> remoteConfigService,
            System.Lazy<IChatService> digitalMessageService)
        {
            this.authenticationEndpoints = logoutService;
            this.configurationProvider = loginService;
            this.secureKeyStore = secureKeyStore;
            this.appLifetimeKeystore = appLifetimeSharedKeystore;
            this.identityApi = identityManagementService;
            this.navigationService = httpRequestExceptionAdapter;
            this.policyLinker = legacyExceptionService;
            this.analyticsService = sessionProvider;
            this.deviceRegistrar = localNotificationManager;
            this.logger = loggingService;
            this.accountStateStore = appLifecycleHandler;
            this.sessionTimer = nonFatalExceptionService;
            this.requestHandler = fatalExceptionService;
            this.loginCoordinator = dataMigrationManager;
            this.insecureKeyStore = insecureKeyStore;
            this.signOutHandler = secureStorageHubWrapper;
            this.forcedLogoutHandler = appContainerFactory;
            this.SignInLabel = secureStorageService;
            this.loginStateStore = apiAuthenticationHandler;
            this.registrationHandler = hlthThreatManager;
            this.startupTracker = scannerManager;
            this.messenger = sharedMessenger;
            this.policyRepository = remoteConfigService;
            this.tokenRefresher = digitalMessageService;

            // Wrapping the task factory in a Lazy means GetMaxIdleSecondsAsync runs at most once,
            // on first access of Value, and every caller awaits that same task. A faulted task
            // stays cached, so later callers see the same failure.
            this.initialisationTask = new System.Lazy<Task<int>>(this.GetMaxIdleSecondsAsync);
            // As above, GetIdleToleranceSecondsAsync is started once, on first use, and its single
            // task is shared by all callers.
            this.sessionLoadTask = new System.Lazy<Task<int>>(this.GetIdleToleranceSecondsAsync);
            // Cleanup starts here, during construction, and runs on the constructing thread until
            // its first incomplete await. Any failure is captured in this stored task rather than
            // thrown from the constructor.
            this.pendingCleanupTask = this.CleanUpPendingSessionAsync();
        }

        /// <summary>
        /// This method will launch the login url.
        /// </summary>
        /// <returns>Returns the awaitable task.</returns>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(LoginStateMachine))]
        public System.Threading.Tasks.Task LoginAsync()
        {
            // This and the methods below share one pattern. A state of -1 marks the state machine
            // as not started. Start runs the body synchronously until the first await that does
            // not complete at once, and then the builder's Task is returned to the caller.
            LoginStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<LoginStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// This method will register the user.
        /// </summary>
        /// <returns>Returns the awaitable task.</returns>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(RegisterStateMachine))]
        public System.Threading.Tasks.Task RegisterAsync()
        {
            RegisterStateMachine stateMachine = default;
            stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start<RegisterStateMachine>(ref stateMachine);
            return stateMachine.builder.Task;
        }

        /// <summary>
        /// This method will expire the current session and logout the
        /// app.
        /// </summary>
        /// <returns>Returns an awaitable task.</returns>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(GuardedOperation))]
        public System.Threading.Tasks.Task LogoutAsync()
        {
            GuardedOperation stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<GuardedOperation>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// This method will expire the current session and logout the
        /// app.
        /// </summary>
        /// <param name="method">
        /// The service category whose request failed to authenticate.
        /// </param>
        /// <returns>Returns an awaitable task.</returns>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ForceLogoutStateMachine))]
        public System.Threading.Tasks.Task ForceLogoutAsync(ServiceCategory method)
        {
            ForceLogoutStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            // The failed service category is copied into the state machine before Start, because
            // the body reads it as soon as it begins.
            stateMachine.Method = method;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ForceLogoutStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// This method will return the session info.
        /// </summary>
        /// <param name="forceRefresh">Indicates whether need to get a new
        /// session or not.</param>
        /// <returns>LookupResult instance.</returns>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(GetSessionStateMachine))]
        public System.Threading.Tasks.Task<LookupResult> GetSessionAsync(
            bool forceRefresh = false)
        {
            GetSessionStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LookupResult>.Create();
            // The refresh flag is set before Start, since Start may run the body up to its first
            // await straight away.
            stateMachine.ForceRefresh = forceRefresh;
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<GetSessionStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// This method will return the session info based on the given resource server
        /// index.
        /// </summary>
        /// <param name="constituentId"> Indicates current constituent ID for
        /// which the session should be fetched.</param>
        /// <param name="resourceServerIndex">Indicates the resource server index
        /// whose session infomation should be generated.</param>
        /// <param name="forceRefresh">Indicates whether need to get a new
        /// session or not.</param>
        /// <returns>LookupResult instance.</returns>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(GetSessionWithIdStateMachine))]
        public System.Threading.Tasks.Task<LookupResult> GetSessionAsync(
            long constituentId,
            int resourceServerIndex,
            bool forceRefresh = false)
        {
            GetSessionWithIdStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LookupResult>.Create();
            stateMachine.ForceRefresh = forceRefresh;
            stateMachine.Owner = this;
            // The constituent ID and resource server index are copied in before Start, for the
            // same reason.
            stateMachine.ConstituentId = constituentId;
            stateMachine.ResourceServerIndex = resourceServerIndex;
            stateMachine.State = -1;
            stateMachine.Builder.Start<GetSessionWithIdStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(UpdateEntryStateMachine))]
        public System.Threading.Tasks.Task UpdateLastSuccessfulNetworkTimeAsync(
            System.Guid calleeType,
            System.DateTime dateTime)
        {
            UpdateEntryStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            // The policy ID and timestamp must be set before Start, because the body can read them
            // synchronously.
            stateMachine.PolicyId = calleeType;
            stateMachine.Timestamp = dateTime;
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<UpdateEntryStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// This method handles policy linking process.
        /// </summary>
        /// <param name="refreshRules">
        /// Indicates whether to forcefully retrieve the rules.
        /// </param>
        /// <returns>Returns the awaitable task.</returns>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(PolicyLinkingStateMachine))]
        public System.Threading.Tasks.Task DoPolicyLinkingAsync(bool refreshRules = false)
        {
            PolicyLinkingStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            // The rules flag is assigned before Start, so the synchronous part of the body already
            // sees it.
            stateMachine.RefreshRules = refreshRules;
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<PolicyLinkingStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// This returns the flag without synchronisation. A logout that is just starting or just
        /// finishing may not be reflected yet.
        /// </summary>
        public bool IsLoggingOut()
        {
            return this.isLoggingOut;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(InitializeStateMachine))]
        private System.Threading.Tasks.Task CleanUpPendingSessionAsync()
        {
            InitializeStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<InitializeStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ReadyCheckStateMachine))]
        private System.Threading.Tasks.Task ResetSessionStateAsync()
        {
            ReadyCheckStateMachine stateMachine = default;
            stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start<ReadyCheckStateMachine>(ref stateMachine);
            return stateMachine.builder.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CheckStateMachine))]
        private System.Threading.Tasks.Task CheckLoginStateAsync(bool isForced)
        {
            CheckStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            // The forced flag is assigned before Start, for the same reason.
            stateMachine.IsForced = isForced;
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<CheckStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ClearStateMachine))]
        private System.Threading.Tasks.Task ClearCachedSessionsAsync(bool forceReset = false)
        {
            ClearStateMachine stateMachine = default;
            stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            // The reset flag is set before the machine starts running.
            stateMachine.forceReset = forceReset;
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start<ClearStateMachine>(ref stateMachine);
            return stateMachine.builder.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SyncStateMachine))]
        private System.Threading.Tasks.Task SyncAccountStateAsync()
        {
            SyncStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<SyncStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(FetchStateMachine))]
        private System.Threading.Tasks.Task<LookupOutcome> FetchSessionAsync(
            Policy2[] policies,
            Policy2 policy,
            System.Threading.CancellationToken cancellationToken)
        {
            FetchStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LookupOutcome>.Create();
            // The token and both policy arguments are stored before Start. The body may use them
            // before the caller gets the task back.
            stateMachine.CancellationToken = cancellationToken;
            stateMachine.Policies = policies;
            stateMachine.Policy = policy;
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start<FetchStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <param name="constituentId"> Indicates current constituent ID for
        /// which the session should be fetched.</param>
        /// <param name="resourceServerIndex">Indicates the resource server index
        /// whose session infomation should be generated.</param>
        /// <param name="cancellationToken">The cancellation token to link.</param>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(FetchByIdStateMachine))]
        private System.Threading.Tasks.Task<LookupOutcome> FetchSessionByIdAsync(
            long constituentId,
            int resourceServerIndex,
            System.Threading.CancellationToken cancellationToken)
        {
            FetchByIdStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<LookupOutcome>.Create();
            stateMachine.Owner = this;
            // The ID, server index and token are copied into the state machine before it starts.
            stateMachine.Id = constituentId;
            stateMachine.Sequence = resourceServerIndex;
            stateMachine.Cancellation = cancellationToken;
            stateMachine.State = -1;
            stateMachine.Builder.Start<FetchByIdStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <param name="constituentId"> Indicates current constituent ID for
        /// which the session should be fetched.</param>
        /// <param name="resourceServerIndex">Indicates the resource server index
        /// whose session infomation should be generated.</param>
        /// <param name="cancellationToken">The cancellation token to link.</param>
        [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ValidateStateMachine))]
        private System.Threading.Tasks.Task<bool> ValidateSessionAsync(
            long constituentId,
            int resourceServerIndex,
            System.Threading.CancellationToken cancellationToken)
        {
            ValidateStateMachine stateMachine = default;
            stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<bool>.Create();
            stateMachine.Owner = this;
            // All three arguments are set before Start, so validation sees them from its first
            // step.
            stateMachine.CancellationToken = cancellationToken;
            stateMachine.ConstituentId = constituentId;
            stateMachine.ResourceServerIndex = resourceServerIndex;
            stateMachine.State = -1;
            stateMachine.Builder.Start<ValidateStateMachine>(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        /// <summary>
        /// This method will apply the cancellation token to the list.
        /// </summary>
        /// <param name="constituentId">Indicates the constituent ID.</param>
        /// <param name="resourceServerIndex">Indicates the resource server
        /// index.</param>
        /// <returns>The cancellation token to link.</returns>
        private System.Threading.CancellationToken GetOrCreateCancellationToken(long constituentId, int resourceServerIndex)
        {
            // The existing key instance is looked up by its field values first, so a later
            // GetOrAdd hits the stored entry. A new MembershipKey is built only when no stored key
            // has this constituent ID and resource server index. The scan is linear in the number
            // of stored keys.
            var task = this.cancellationSources.Keys.FirstOrDefault(
                pair => pair.ConstituentId == constituentId &&
                        pair.ResourceServerIndex == resourceServerIndex) ??
                       new MembershipKey(
                           constituentId,
                           resourceServerIndex);

            // The factory runs only when the key is absent, so repeated calls for the same member
            // and server return the token of one shared source. Cancelling that source cancels
            // every operation holding its token.
            return this.cancellationSources.GetOrAdd(task, key => new System.Threading.CancellationTokenSource())
                .Token;
        }
    }
}
