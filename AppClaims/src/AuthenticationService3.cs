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

    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService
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
        private readonly System.Lazy<IUploadQueue> sessionTimer;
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
        public AuthenticationService3(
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
            System.Lazy<IUploadQueue> nonFatalExceptionService,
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
        public System.Threading.Tasks.Task LoginAsync()
        {
            // The body stands in RefreshLoginStateAsync.
            return this.RefreshLoginStateAsync();
        }

        /// <summary>
        /// This method will register the user.
        /// </summary>
        /// <returns>Returns the awaitable task.</returns>
        public System.Threading.Tasks.Task RegisterAsync()
        {
            // The body stands in CompleteLoginAsync.
            return this.CompleteLoginAsync();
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
        public System.Threading.Tasks.Task<LookupResult> GetSessionAsync(
            long constituentId,
            int resourceServerIndex,
            bool forceRefresh = false)
        {
            // The body stands in GetAccessToken.
            return this.GetAccessToken(constituentId, resourceServerIndex, forceRefresh);
        }

        public System.Threading.Tasks.Task UpdateLastSuccessfulNetworkTimeAsync(
            System.Guid calleeType,
            System.DateTime dateTime)
        {
            // The body stands in UpdateLastUsedSession.
            return this.UpdateLastUsedSession(calleeType, dateTime);
        }

        /// <summary>
        /// This method handles policy linking process.
        /// </summary>
        /// <param name="refreshRules">
        /// Indicates whether to forcefully retrieve the rules.
        /// </param>
        /// <returns>Returns the awaitable task.</returns>
        public System.Threading.Tasks.Task DoPolicyLinkingAsync(bool refreshRules = false)
        {
            // The body stands in ShowLoadingAsync.
            return this.ShowLoadingAsync(refreshRules);
        }

        /// <summary>
        /// This returns the flag without synchronisation. A logout that is just starting or just
        /// finishing may not be reflected yet.
        /// </summary>
        public bool IsLoggingOut()
        {
            return this.isLoggingOut;
        }

        private System.Threading.Tasks.Task CleanUpPendingSessionAsync()
        {
            // The body stands in RestoreCachedEntriesAsync.
            return this.RestoreCachedEntriesAsync();
        }

        private System.Threading.Tasks.Task ResetSessionStateAsync()
        {
            // The body stands in WaitUntilReadyAsync.
            return this.WaitUntilReadyAsync();
        }

        private System.Threading.Tasks.Task CheckLoginStateAsync(bool isForced)
        {
            // The body stands in RestoreLoginAsync.
            return this.RestoreLoginAsync(isForced);
        }

        private System.Threading.Tasks.Task ClearCachedSessionsAsync(bool forceReset = false)
        {
            // The body stands in VerifySessionAsync.
            return this.VerifySessionAsync(forceReset);
        }

        /// <param name="constituentId"> Indicates current constituent ID for
        /// which the session should be fetched.</param>
        /// <param name="resourceServerIndex">Indicates the resource server index
        /// whose session infomation should be generated.</param>
        /// <param name="cancellationToken">The cancellation token to link.</param>
        private System.Threading.Tasks.Task<PermissionStatus2> FetchSessionByIdAsync(
            long constituentId,
            int resourceServerIndex,
            System.Threading.CancellationToken cancellationToken)
        {
            // The body stands in RefreshPolicySessionAsync.
            return this.RefreshPolicySessionAsync(constituentId, resourceServerIndex, cancellationToken);
        }

        /// <param name="constituentId"> Indicates current constituent ID for
        /// which the session should be fetched.</param>
        /// <param name="resourceServerIndex">Indicates the resource server index
        /// whose session infomation should be generated.</param>
        /// <param name="cancellationToken">The cancellation token to link.</param>
        private System.Threading.Tasks.Task<bool> ValidateSessionAsync(
            long constituentId,
            int resourceServerIndex,
            System.Threading.CancellationToken cancellationToken)
        {
            // The body stands in IsSessionValidAsync.
            return this.IsSessionValidAsync(constituentId, resourceServerIndex, cancellationToken);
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
                pair => pair.MembershipId == constituentId &&
                        pair.Suffix == resourceServerIndex) ??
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
