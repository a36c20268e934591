/*
 * The Android application object that builds the Autofac container once, starts app-wide services,
 * and watches every activity's lifecycle. The service fields are Lazy and resolve from the static
 * ContainerSetup.Container on first use, so they only work once EnsureInitialized has run. Start
 * and stop callbacks keep a count of visible activities to detect moves into the foreground and
 * background. Entering the foreground schedules a WorkManager job that needs a network connection.
 * Each resume runs a background version check; if an update is required, it clears membership data
 * and posts a blocking dialog whose close handler may open the store URL from remote
 * configuration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.Work;
using Autofac;
using Bravavel.Mobile.Framework.Diagnostics.CrashReporting;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Microsoft.Maui.ApplicationModel;
using AndroidApplication = Android.App.Application;
using AndroidActivity = Android.App.Activity;

namespace App.Claims;

[Application(Label = "@string/AppName", Debuggable = false, HardwareAccelerated = true, NetworkSecurityConfig = "@xml/security_config")]
[MetaData("com.google.android.gms.version", Value = "@integer/google_play_services_version")]
[UsesLibrary("org.apache.http.legacy", false)]
[Register("bravavel.providerfinder.AndroidApp")]
public class MainApplication : AndroidApplication, AndroidApplication.IActivityLifecycleCallbacks
{
    /// <summary>
    /// 0 when free and 1 while EnsureInitialized runs, swapped with Interlocked; a caller that
    /// finds 1 returns at once without waiting for the running call to finish.
    /// </summary>
    private static int setContextLock;
    /// <summary>
    /// Set in the constructor and handed to ContainerSetup.Build, so the container gets this
    /// application instance.
    /// </summary>
    private static AndroidApplication? currentApplication;

    /// <summary>
    /// Resolution waits until the first Value read, because the container is only built in
    /// EnsureInitialized, which runs after this constructor.
    /// </summary>
    private readonly Lazy<IAppLockService> appLockService;
    private readonly Lazy<IRemoteConfiguration> remoteConfigurationClient;
    private readonly Lazy<IExtendedDialogService> dialogHelper;
    private readonly Lazy<PushRegistrationService> pushRegistrationService;
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly Lazy<VersionChecker> versionChecker;
    private readonly Lazy<ILoggingService> loggingService;
    private readonly Lazy<IJobQueueProcessor> jobQueueProcessor;

    /// <summary>
    /// Same 0/1 interlocked pattern as setContextLock, but per instance, and it guards
    /// CheckVersion.
    /// </summary>
    private int versionCheckLock;
    private PushTokenRegistrar? pushTokenRegistrar;
    private bool isFirstResume;
    /// <summary>
    /// Rises in OnActivityStarted and falls in OnActivityStopped; a change from 0 to 1 means
    /// foreground and 1 to 0 means background. Example: A starts (1), B starts (2), A stops (1), so
    /// no transition is reported.
    /// </summary>
    private int activityStackCount;
    /// <summary>
    /// Copied from IsChangingConfigurations of the most recently stopped activity, so a stop and
    /// restart caused by a configuration change is not treated as leaving and re-entering the
    /// foreground.
    /// </summary>
    private bool isProgressUpdateInProgress;

    /// <summary>
    /// JNI-style constructor with a handle and ownership, used when the runtime creates the
    /// application.
    /// </summary>
    public MainApplication(nint handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
        this.versionChecker = new Lazy<VersionChecker>(() => ContainerSetup.Container.Resolve<VersionChecker>());
        this.remoteConfigurationClient = new Lazy<IRemoteConfiguration>(() => ContainerSetup.Container.Resolve<IRemoteConfiguration>());
        this.analyticsTracker = new Lazy<IAnalyticsTracker>(() => ContainerSetup.Container.Resolve<IAnalyticsTracker>());
        this.dialogHelper = new Lazy<IExtendedDialogService>(() => ContainerSetup.Container.Resolve<IExtendedDialogService>());
        this.appLockService = new Lazy<IAppLockService>(() => ContainerSetup.Container.Resolve<IAppLockService>());
        // These three use ?. and !, so a null container gives a null Value rather than a
        // NullReferenceException inside the factory.
        this.pushRegistrationService = new Lazy<PushRegistrationService>(() => ContainerSetup.Container?.Resolve<PushRegistrationService>()!);
        this.loggingService = new Lazy<ILoggingService>(() => ContainerSetup.Container?.Resolve<ILoggingService>()!);
        this.jobQueueProcessor = new Lazy<IJobQueueProcessor>(() => ContainerSetup.Container?.Resolve<IJobQueueProcessor>()!);

        currentApplication = this;
    }

    public static AndroidApplication? CurrentApplication => currentApplication;

    private static bool IsAppContainerInitialised { get; set; }

    /// <summary>
    /// Called from OnCreate, OnActivityCreated and OnActivityResumed, and does nothing after the
    /// first successful build. If Build throws, the flag stays false and finally releases the lock,
    /// so a later call tries again. The flag is set before the crash logger, services and observer
    /// steps, so if any of those throws, later calls won't repeat them.
    /// </summary>
    public static void EnsureInitialized()
    {
        if (Interlocked.CompareExchange(ref setContextLock, 1, 0) != 0)
        {
            return;
        }

        try
        {
            if (IsAppContainerInitialised)
            {
                return;
            }

            var container = ContainerSetup.Build(currentApplication);

            IsAppContainerInitialised = true;
            InitialiseCrashLogger();
            StartServices();
            InitialiseContainerDependency(container);
        }
        finally
        {
            Interlocked.Exchange(ref setContextLock, 0);
        }
    }

    private static void InitialiseCrashLogger()
    {
        // Resolves through the static ContainerSetup.Container, not through the container that
        // Build returned to EnsureInitialized.
        var crashLogger = ContainerSetup.Container.Resolve<ICrashLoggerService>();
        crashLogger.Initialise(ResourceStrings.GetString(17440));
    }

    private static void InitialiseContainerDependency(IContainer container)
    {
        if (container == null)
        {
            return;
        }

        var updateChecker = container.Resolve<AppUpdateChecker>();
        updateChecker.RegisterLifecycleObserver();
    }

    /// <summary>
    /// isFirstResume is set before anything can trigger a resume. The app lock service starts only
    /// after EnsureInitialized, because its Lazy resolves from the container at that point.
    /// </summary>
    public override void OnCreate()
    {
        base.OnCreate();

        // CheckVersion reads this flag, so the first resume after process start is reported to the
        // version checker as such; CheckVersion clears it once read.
        this.isFirstResume = true;

        EnsureInitialized();

        this.appLockService.Value.Start();

        this.RegisterActivityLifecycleCallbacks(this);

        TypefaceHelper.OverrideDefaultTypeface(this, ResourceStrings.GetString(17542), ResourceStrings.GetString(17568));

        Platform.Init(this);

        // The registrar gets the Lazy wrappers themselves, so those services are resolved only
        // when it uses them; ??= reuses an existing registrar.
        this.pushTokenRegistrar ??= new PushTokenRegistrar(this.pushRegistrationService, this.loggingService);
        this.pushTokenRegistrar.InitializeFirebase(this.ApplicationContext);

        this.ResetPdfPageCache();
    }

    /// <summary>
    /// Called when the application is terminating.
    /// </summary>
    public override void OnTerminate()
    {
        // Undoes the registrations made in OnCreate; the registrar is disposed and cleared, so a
        // later OnCreate would build a new one.
        this.UnregisterActivityLifecycleCallbacks(this);
        this.appLockService.Value.Stop();
        this.pushTokenRegistrar?.Dispose();
        this.pushTokenRegistrar = null;
        base.OnTerminate();
    }

    /// <inheritdoc />
    public void OnActivityCreated(AndroidActivity activity, Bundle? savedInstanceState)
    {
        // Returns immediately once the container exists.
        EnsureInitialized();
        this.IsLoginActivity(activity);

        // These five activities get no insets listener; every other activity with a root view gets
        // one.
        if (activity is ClaimSummaryActivity or ReceiptAttachmentsActivity or ClaimNumberActivity or ReceiptsActivity or ClaimRejectedActivity)
        {
            return;
        }

        var rootView = activity != null ? ActivityUtils.GetRootView(activity) : null;
        if (rootView is null)
        {
            return;
        }

        // The listener holds the application only weakly; see WindowInsetsListener.
        ViewCompat.SetOnApplyWindowInsetsListener(rootView, new WindowInsetsListener(this));
    }

    /// <inheritdoc />
    public void OnActivityPaused(AndroidActivity? activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityResumed(AndroidActivity? activity)
    {
        EnsureInitialized();

        // Do the version check in the background
        _ = Task.Run(this.CheckVersion).ConfigureAwait(false);
    }

    /// <inheritdoc />
    public void OnActivitySaveInstanceState(AndroidActivity? activity, Bundle? outState)
    {
    }

    /// <inheritdoc />
    public void OnActivityStarted(AndroidActivity? activity)
    {
        // Pre-increment, so only the start that takes the count from 0 to 1 counts as entering the
        // foreground.
        if (++this.activityStackCount == 1)
        {
            // Entered Foreground
            if (!this.isProgressUpdateInProgress)
            {
                this.EnteredForeground();
            }
        }

        // Runs on every activity start, not only when entering the foreground.
        this.NavigateToSiteWatcherReceivedMessage();
    }

    /// <inheritdoc />
    public void OnActivityStopped(AndroidActivity? activity)
    {
        // The null-forgiving operator assumes Android always passes the stopped activity.
        var isChangingConfiguration = activity!.IsChangingConfigurations;
        this.isProgressUpdateInProgress = isChangingConfiguration;

        // Pre-decrement, so only the stop that brings the count to 0 counts as entering the
        // background.
        if (--this.activityStackCount == 0)
        {
            // Entered Background
            if (!this.isProgressUpdateInProgress)
            {
                this.ResetTimeoutTimer(activity);
            }
        }
    }

    /// <inheritdoc />
    public void OnActivityPostCreated(AndroidActivity activity, Bundle? savedInstanceState)
    {
    }

    /// <inheritdoc />
    public void OnActivityPostDestroyed(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPostPaused(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPostResumed(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPostSaveInstanceState(AndroidActivity activity, Bundle? outState)
    {
    }

    /// <inheritdoc />
    public void OnActivityPostStarted(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPostStopped(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPreCreated(AndroidActivity activity, Bundle? savedInstanceState)
    {
    }

    /// <inheritdoc />
    public void OnActivityPreDestroyed(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPrePaused(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPreResumed(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPreSaveInstanceState(AndroidActivity activity, Bundle? outState)
    {
    }

    /// <inheritdoc />
    public void OnActivityPreStarted(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityPreStopped(AndroidActivity activity)
    {
    }

    /// <inheritdoc />
    public void OnActivityDestroyed(AndroidActivity activity)
    {
    }

    /// <summary>
    /// Waits 2000 ms on a thread-pool task and then enqueues the work; the task is not awaited.
    /// </summary>
    private void EnteredForeground()
    {
        _ = Task.Run(async () =>
        {
            await Task.Delay(2000).ConfigureAwait(false);
            EnqueueForegroundQueueWork();
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Enqueues the foreground queue worker to run once a network connection is available.
    /// </summary>
    private static void EnqueueForegroundQueueWork()
    {
        var workManager = WorkManager.GetInstance(AndroidApplication.Context);
        // The worker runs only while the device reports a connected network.
        var constraints = new Constraints.Builder()
            .SetRequiredNetworkType(NetworkType.Connected)
            .Build();

        var updateRequest = OneTimeWorkRequest.Builder.From<ForegroundQueueWorker>()
            .SetConstraints(constraints!)
            .Build();

        // With ExistingWorkPolicy.Keep, a request is dropped while work under the same unique name
        // is still pending or running, so repeated foreground entries don't pile up jobs.
        workManager.EnqueueUniqueWork(ResourceStrings.GetString(17631), ExistingWorkPolicy.Keep, updateRequest!);
    }

    private void ResetTimeoutTimer(AndroidActivity? activity)
    {
    }

    private static void StartServices()
    {
        var serviceStarter = ContainerSetup.Container.Resolve<IServiceStarter>();
        serviceStarter.Start();
    }

    private void NavigateToSiteWatcherReceivedMessage()
    {
        // The push registration check runs on the thread pool and its task is discarded.
        _ = Task.Run(this.pushRegistrationService.Value.CheckPushRegistrationAsync).ConfigureAwait(false);
    }

    private bool IsLoginActivity(AndroidActivity? activity)
    {
        return activity is LoginActivity;
    }

    /// <summary>
    /// The outer finally releases versionCheckLock even if logging the exception throws, so later
    /// resumes can check again. Example: two resumes close together run one check, and the second
    /// returns at the CompareExchange.
    /// </summary>
    private async Task CheckVersion()
    {
        if (Interlocked.CompareExchange(ref this.versionCheckLock, 1, 0) != 0)
        {
            return;
        }

        try
        {
            try
            {
                // Read and cleared while the check lock is held, so only one thread touches the flag.
                var isFirst = this.isFirstResume;
                this.isFirstResume = false;
                // isFirst is true only for the first check after OnCreate, because the flag is
                // cleared just before this call.
                var isUpdateRequired = await this.versionChecker.Value.CheckVersionAsync(isFirst);
                if (!isUpdateRequired)
                {
                    return;
                }

                // Membership data is cleared before the dialog is queued, so it is gone even if
                // the dialog never shows.
                await ContainerSetup.Container.Resolve<MembershipService>().ClearAsync();
                // The dialog must run on the main thread; PostAtFrontOfQueue puts it ahead of
                // main-thread work that is already queued.
                new Handler(Looper.MainLooper).PostAtFrontOfQueue(this.ShowUpdateRequiredMessage);
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }
        finally
        {
            Interlocked.Exchange(ref this.versionCheckLock, 0);
        }
    }

    private void ResetPdfPageCache()
    {
        // A new instance is reset once per process start, from OnCreate.
        var pageCache = new PdfPageCache();
        pageCache.Reset();
    }

    /// <summary>
    /// Applies the bottom inset to the current activity.
    /// </summary>
    /// <returns>The <see cref="WindowInsetsCompat"/> that was passed in.</returns>
    private WindowInsetsCompat ApplyWindowInsets(WindowInsetsCompat insets)
    {
        // Uses Platform.CurrentActivity rather than the view the insets were sent to, and returns
        // the same insets object to the caller.
        var activity = Platform.CurrentActivity;
        NavigationBarExtensions.ApplyBottomInset(activity);
        return insets;
    }

    /// <summary>
    /// With openStore false, nothing happens. Otherwise the URL is read from remote configuration
    /// and the intent is started from the current activity, which is then finished; with no current
    /// activity, nothing is launched.
    /// </summary>
    private async Task OpenAppStore(bool openStore)
    {
        if (openStore)
        {
            var getUri = await this.remoteConfigurationClient.Value.GetStringAsync(ConfigurationKeys.AndroidAppStoreUrl);
            var uriParsed = Android.Net.Uri.Parse(getUri);

            var currentActivity = Platform.CurrentActivity;

            var intent = new Intent(ResourceStrings.GetString(17477), uriParsed);

            if (currentActivity != null)
            {
                currentActivity.StartActivity(intent);
                currentActivity.Finish();
            }
        }
    }

    /// <summary>
    /// The title, message and button text come from app string resources; closing the dialog leads
    /// to OnBlockingMessageClosed.
    /// </summary>
    private void ShowUpdateRequiredMessage()
    {
        var title = this.GetString(2131951694);
        var message = this.GetString(2131951695);
        var buttonText = this.GetString(2131951696);
        this.dialogHelper.Value.ShowBlockingMessage(title, message, buttonText, this.OnBlockingMessageClosed);
    }

    /// <summary>
    /// async void so it can serve as the dialog's close callback; the bool from the dialog is
    /// passed on as openStore.
    /// </summary>
    private async void OnBlockingMessageClosed(bool dismissed)
    {
        await this.OpenAppStore(dismissed);
    }

    /// <summary>
    /// Derives from Java.Lang.Object so it can be handed to ViewCompat. If the weak target has been
    /// collected, or the instance came from the JNI constructor and has no owner, insets are
    /// returned unchanged.
    /// </summary>
    private class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
    {
        private readonly WeakReference<MainApplication>? owner;

        public WindowInsetsListener(MainApplication application)
        {
            this.owner = new WeakReference<MainApplication>(application);
        }

        /// <summary>
        /// Leaves owner null, so OnApplyWindowInsets just passes insets through.
        /// </summary>
        public WindowInsetsListener(nint handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        public WindowInsetsCompat OnApplyWindowInsets(View view, WindowInsetsCompat insets)
        {
            if (this.owner == null || !this.owner.TryGetTarget(out var application))
            {
                return insets;
            }

            return application.ApplyWindowInsets(insets);
        }
    }
}
