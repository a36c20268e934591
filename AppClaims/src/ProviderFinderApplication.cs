/*
 * Sets up the Android application process: it builds the dependency container once, starts crash
 * reporting, a session, app lock and push-token registration, and watches every activity through
 * lifecycle callbacks. Services are held in Lazy wrappers that resolve from
 * ContainerBootstrap.Container on first use, so EnsureInitialised must have run before any of them
 * is read; OnCreate, OnActivityCreated and OnActivityResumed each call it first. The started and
 * stopped callbacks keep a count of visible activities, which drives delayed push-token work. Each
 * resume starts a background version check that may clear the membership session and show a
 * blocking update prompt on the main thread.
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
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Services.Constants;
using AndroidActivity = Android.App.Activity;
using AndroidApplication = Android.App.Application;

namespace App.Claims
{
    /// <summary>
    /// Registered as the process Application and as its own activity lifecycle listener, so one
    /// instance owns startup work and also receives callbacks for every activity.
    /// </summary>
    [Application(
        Label = "@string/AppName",
        Debuggable = false,
        HardwareAccelerated = true,
        NetworkSecurityConfig = "@xml/security_config")]
    [UsesLibrary("org.apache.http.legacy", false)]
    [MetaData("com.google.android.gms.version", Value = "@integer/google_play_services_version")]
    [Register("bravavel.providerfinder.AndroidApp")]
    public class ProviderFinderApplication :
        AndroidApplication,
        AndroidApplication.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// 0 while no caller is inside EnsureInitialised and 1 while one is; it is changed only
        /// through Interlocked, so two threads cannot both enter the build.
        /// </summary>
        private static int initialisationStatus;
        /// <summary>
        /// Set by the constructor, read by Current and passed to the container build, so the
        /// runtime must have constructed the application before EnsureInitialised runs.
        /// </summary>
        private static AndroidApplication instance;

        /// <summary>
        /// Each Lazy resolves its service on the first read of Value rather than at construction,
        /// because the constructor runs before OnCreate builds the container.
        /// </summary>
        private readonly Lazy<IVersionChecker> lazyVersionChecker;
        private readonly Lazy<IConfigurationService> lazyConfigurationService;
        private readonly Lazy<IAnalyticsService> lazyTealiumService;
        private readonly Lazy<IUserFeedbackService> lazyFeedbackService;
        private readonly Lazy<IAppLockService> lazyAppLockService;
        private readonly Lazy<IPushNotificationRegistration> lazyPushNotificationRegistration;
        private readonly Lazy<IDateRefresher> lazyDateRefresher;
        private readonly Lazy<IExceptionLogger> lazyExceptionLogger;
        private readonly Lazy<IJobQueueProcessor> lazyJobQueueProcessor;
        /// <summary>
        /// 1 while a version check runs and 0 otherwise, so overlapping resumes skip instead of
        /// stacking checks.
        /// </summary>
        private int versionCheckRunning;
        private PushTokenRegistrar pushTokenRegistrar;
        /// <summary>
        /// True only until the first version check reads it, so CheckVersionAsync can tell which
        /// call is the first after process start.
        /// </summary>
        private bool isFirstResume;
        /// <summary>
        /// Number of activities between started and stopped; a change from 0 to 1 or from 1 to 0
        /// marks entering or leaving the foreground.
        /// </summary>
        private int activityReferences;
        /// <summary>
        /// Copied from the last stopped activity, so a stop caused by rotation or another
        /// configuration change keeps the following restart from counting as a fresh foreground
        /// entry.
        /// </summary>
        private bool isChangingConfigurations;
        public static AndroidApplication Current => instance;

        public static void EnsureInitialised()
        {
            const int DEPENDENCY_SERVICE_CONTAINER_NOT_INTIALIZED = 0;
            const int DEPENDENCY_SERVICE_CONTAINER_INTIALIZED = 1;
            // CompareExchange returns the old value. 0 means this caller set the flag to 1 and
            // owns the build; 1 means another caller is mid-build, and this one returns at once
            // without waiting.
            var isSomethingState = Interlocked.CompareExchange(ref initialisationStatus, 1, 0);
            var finalSomethingState = isSomethingState switch
            {
                DEPENDENCY_SERVICE_CONTAINER_NOT_INTIALIZED => DEPENDENCY_SERVICE_CONTAINER_NOT_INTIALIZED,
                _ => DEPENDENCY_SERVICE_CONTAINER_INTIALIZED,
            };
            if (finalSomethingState == DEPENDENCY_SERVICE_CONTAINER_INTIALIZED)
            {
                return;
            }

            try
            {
                // Second guard: once a build has finished, later callers find the flag back at 0
                // and stop here, so the container is built once per process.
                if (IsApplicationAlreadyIntialized)
                {
                    return;
                }

                IContainer container = ContainerBootstrap.BuildContainer(instance);
                // Set right after the build and before the services below start, so an exception
                // in them does not cause a rebuild on the next call.
                IsApplicationAlreadyIntialized = true;

                InitialiseCrashReporter();
                StartSession();
                RegisterInAppUpdateManager(container);
            }
            finally
            {
                // Reset to 0 even on exception so later callers are not locked out;
                // IsApplicationAlreadyIntialized, not this flag, records success.
                Interlocked.Exchange(ref initialisationStatus, DEPENDENCY_SERVICE_CONTAINER_NOT_INTIALIZED);
            }
        }

        private static void InitialiseCrashReporter()
        {
            ContainerBootstrap.Container.Resolve<ICrashReporter>().Initialise();
        }

        private static void RegisterInAppUpdateManager(IContainer container)
        {
            // A null container skips update registration instead of failing startup.
            if (container == null)
            {
                return;
            }

            var inAppUpdateManager = container.Resolve<InAppUpdateManager>();
            inAppUpdateManager.RegisterLifecycleObserver();
        }

        /// <summary>
        /// Runtime constructor for a bound Java object. It only creates the Lazy wrappers, since no
        /// container exists yet, and publishes the instance.
        /// </summary>
        public ProviderFinderApplication(IntPtr handle, JniHandleOwnership ownerShip)
            : base(handle, ownerShip)
        {
            this.lazyVersionChecker = new Lazy<IVersionChecker>(() => ContainerBootstrap.Container.Resolve<IVersionChecker>());
            this.lazyConfigurationService = new Lazy<IConfigurationService>(() => ContainerBootstrap.Container.Resolve<IConfigurationService>());
            this.lazyTealiumService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            this.lazyFeedbackService = new Lazy<IUserFeedbackService>(() => ContainerBootstrap.Container.Resolve<IUserFeedbackService>());
            this.lazyAppLockService = new Lazy<IAppLockService>(() => ContainerBootstrap.Container.Resolve<IAppLockService>());
            // These four use ?. so a read while Container is null gives null instead of throwing
            // at resolution.
            this.lazyPushNotificationRegistration = new Lazy<IPushNotificationRegistration>(() => ContainerBootstrap.Container?.Resolve<IPushNotificationRegistration>());
            this.lazyDateRefresher = new Lazy<IDateRefresher>(() => ContainerBootstrap.Container?.Resolve<IDateRefresher>());
            this.lazyExceptionLogger = new Lazy<IExceptionLogger>(() => ContainerBootstrap.Container?.Resolve<IExceptionLogger>());
            this.lazyJobQueueProcessor = new Lazy<IJobQueueProcessor>(() => ContainerBootstrap.Container?.Resolve<IJobQueueProcessor>());
            instance = this;
        }

        private static bool IsApplicationAlreadyIntialized { get; set; }

        public override void OnCreate()
        {
            base.OnCreate();

            // Makes the first version check after process creation pass true.
            this.isFirstResume = true;

            // Must run before the app lock service is read below, because that Lazy resolves from
            // the built container.
            EnsureInitialised();

            this.lazyAppLockService.Value.Start();

            // From here on, every activity's lifecycle is reported to this object.
            RegisterActivityLifecycleCallbacks(this);

            NotificationChannels.Create(this, StringTable3.Get(8661), StringTable3.Get(8632));

            Microsoft.Maui.ApplicationModel.Platform.Init(this);

            // Created once from the Lazy wrappers, so the registrar resolves its services only
            // when it reads them.
            if (this.pushTokenRegistrar == null)
            {
                this.pushTokenRegistrar = new PushTokenRegistrar(this.lazyPushNotificationRegistration, this.lazyExceptionLogger);
            }

            this.pushTokenRegistrar.Initialize(this.ApplicationContext);

            // Clears the PDF page cache on each process start.
            this.ClearPdfCache();
        }

        public override void OnTerminate()
        {
            // Reverses OnCreate: it stops the callbacks and the app lock, and nulls the registrar
            // so that a later OnCreate would create a new one.
            this.UnregisterActivityLifecycleCallbacks(this);
            this.lazyAppLockService.Value.Stop();

            this.pushTokenRegistrar?.Dispose();
            this.pushTokenRegistrar = null;

            base.OnTerminate();
        }

        public void OnActivityCreated(AndroidActivity activity, Bundle savedInstanceState)
        {
            // Repeated here so that an activity created without a prior successful build triggers
            // one; after the first success it returns at once.
            EnsureInitialised();

            // Only ActivityHost instances have their snackbar dismissed on creation.
            if (IsNativeActivity(activity))
            {
                this.lazyFeedbackService.Value.DismissSnackBar();
            }

            // These claim screens are left without the insets listener.
            if ((activity is ClaimSummaryActivity) ||
                (activity is ReceiptAttachmentsActivity) ||
                (activity is ClaimNumberActivity) ||
                (activity is ReceiptsActivity) ||
                (activity is ClaimRejectedActivity))
            {
                return;
            }

            var rootView = activity != null ? ActivityExtensions.GetContentView(activity) : null;
            if (rootView is null)
            {
                return;
            }

            // The listener holds the application weakly and, on every insets change, updates
            // navigation bar padding for the current activity.
            ViewCompat.SetOnApplyWindowInsetsListener(rootView, new InsetsListener(this));
        }

        public void OnActivityPaused(AndroidActivity activity)
        {
        }

        public void OnActivityResumed(AndroidActivity activity)
        {
            EnsureInitialised();

            // Run on the thread pool and not awaited, so the resume callback returns at once;
            // CheckVerionAsync drops the call if a check is already running.
            Task.Run(() => this.CheckVerionAsync()).ConfigureAwait(false);
        }

        public void OnActivitySaveInstanceState(AndroidActivity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(AndroidActivity activity)
        {
            // Trace: at first launch the count goes from 0 to 1 with the flag false, so
            // registration is scheduled. After a rotation, the stop left the flag true, so the
            // restart from 0 to 1 schedules nothing.
            if (++this.activityReferences == 1 && !this.isChangingConfigurations)
            {
                this.SchedulePushTokenRegistration();
            }

            // Runs on every start, not only on foreground entry.
            this.RefreshDate();
        }

        public void OnActivityStopped(AndroidActivity activity)
        {
            // Read before the decrement so the check below can tell a configuration change from
            // the user leaving.
            this.isChangingConfigurations = activity.IsChangingConfigurations;
            if (--this.activityReferences == 0 && !this.isChangingConfigurations)
            {
                this.TrackLwcEndEvent(activity);
            }

            // Snackbar dismissal applies only to the activity MAUI reports as current, and only
            // after startup has built the services.
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity != activity)
            {
                return;
            }

            if (!IsApplicationAlreadyIntialized)
            {
                return;
            }

            this.lazyFeedbackService.Value.DismissSnackBar();
        }

        public void OnActivityPostCreated(AndroidActivity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityPostDestroyed(AndroidActivity activity)
        {
        }

        public void OnActivityPostPaused(AndroidActivity activity)
        {
        }

        public void OnActivityPostResumed(AndroidActivity activity)
        {
        }

        public void OnActivityPostSaveInstanceState(AndroidActivity activity, Bundle outState)
        {
        }

        public void OnActivityPostStarted(AndroidActivity activity)
        {
        }

        public void OnActivityPostStopped(AndroidActivity activity)
        {
        }

        public void OnActivityPreCreated(AndroidActivity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityPreDestroyed(AndroidActivity activity)
        {
        }

        public void OnActivityPrePaused(AndroidActivity activity)
        {
        }

        public void OnActivityPreResumed(AndroidActivity activity)
        {
        }

        public void OnActivityPreSaveInstanceState(AndroidActivity activity, Bundle outState)
        {
        }

        public void OnActivityPreStarted(AndroidActivity activity)
        {
        }

        public void OnActivityPreStopped(AndroidActivity activity)
        {
        }

        public void OnActivityDestroyed(AndroidActivity activity)
        {
        }

        private void SchedulePushTokenRegistration()
        {
            Task.Run(async () =>
            {
                // Waits 2000 ms on the thread pool before queuing the work; the caller does not
                // wait for it.
                await Task.Delay(2000).ConfigureAwait(false);
                EnqueuePushTokenRegistration();
            }).ConfigureAwait(false);
        }

        private static void EnqueuePushTokenRegistration()
        {
            var workManager = WorkManager.GetInstance(AndroidApplication.Context);
            var constraints = new Constraints.Builder().SetRequiredNetworkType(NetworkType.Connected).Build();
            var requestBuilder = OneTimeWorkRequest.Builder.From<ForegroundQueueWorker>().SetConstraints(constraints);
            var myWorkRequest = requestBuilder.Build();
            // Unique work with Keep: if work of this name is still pending or running, the new
            // request is dropped, so repeated foreground entries queue at most one registration.
            workManager.EnqueueUniqueWork(TagTypes.FCM_PUSH_TOKEN_REGISTRATION, ExistingWorkPolicy.Keep, myWorkRequest);
        }

        private void TrackLwcEndEvent(AndroidActivity activity)
        {
        }

        private static void StartSession()
        {
            ContainerBootstrap.Container.Resolve<ISessionStarter>().Start();
        }

        private void RefreshDate()
        {
            // Started on the thread pool and not awaited, so a failure inside does not reach the
            // lifecycle callback.
            Task.Run(this.lazyDateRefresher.Value.RefreshDateAsync).ConfigureAwait(false);
        }

        private bool IsNativeActivity(AndroidActivity activity)
        {
            return activity is ActivityHost;
        }

        private async Task CheckVerionAsync()
        {
            // Only the caller that changes the flag from 0 to 1 runs the check; the others return.
            if (Interlocked.CompareExchange(ref this.versionCheckRunning, 1, 0) != 0)
            {
                return;
            }

            try
            {
                try
                {
                    // Read and cleared together, so only the first check after start gets true.
                    bool isFirst = this.isFirstResume;
                    this.isFirstResume = false;
                    bool showUpdateMessage = await this.lazyVersionChecker.Value.CheckVersionAsync(isFirst);

                    if (!showUpdateMessage)
                    {
                        return;
                    }

                    // The membership session is cleared before the prompt is shown.
                    await ContainerBootstrap.Container.Resolve<IMembershipSession>().ClearAsync();

                    // The prompt touches UI, so it is posted to the main looper ahead of the
                    // messages already queued.
                    new Handler(Looper.MainLooper).PostAtFrontOfQueue(
                         () =>
                         {
                             this.ShowUpdateMessage();
                         });
                }
                catch (Exception ex)
                {
                    // A failure in the check, the session clear or the posting is logged and not
                    // rethrown.
                    await this.lazyExceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                // Released in finally so a failed check does not block all later ones.
                Interlocked.Exchange(ref this.versionCheckRunning, 0);
            }
        }

        private void ClearPdfCache()
        {
            var pdfPageCache = new PdfPageCache();
            pdfPageCache.ClearCache();
        }

        private AndroidX.Core.View.WindowInsetsCompat OnApplyWindowInsets(AndroidX.Core.View.WindowInsetsCompat insets)
        {
            // Works on the current activity rather than the view the insets arrived for, and
            // returns the insets as received.
            NavigationBarExtensions.UpdateNavigationBarPadding(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);

            return insets;
        }

        private async Task HandleSoftUpdatePromptAsync(bool showAlertIfNewVersionIfAvaiable)
        {
            // False means the user declined, and nothing happens.
            if (!showAlertIfNewVersionIfAvaiable)
            {
                return;
            }

            // The store URL comes from configuration; the current activity opens it in a viewer
            // and then finishes itself, and nothing happens if there is no current activity.
            var url = await this.lazyConfigurationService.Value.GetStringAsync(ConfigurationKeys.AndroidAppStoreUrl);
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity != null)
            {
                activity.StartActivity(intent);
                activity.Finish();
            }
        }

        private void ShowUpdateMessage()
        {
            string updateMessage = this.GetString(Resource.String.update_prompt_message);
            string updateNow = this.GetString(Resource.String.update_now);
            string anotherTime = this.GetString(Resource.String.anot_time);
            // HandleSoftUpdate receives the user's choice from the blocking message as a bool.
            this.lazyFeedbackService.Value.ShowBlockingMessage(updateMessage, updateNow, anotherTime, this.HandleSoftUpdate);
        }

        /// <summary>
        /// async void adapts the Task-returning handler to the bool callback that
        /// ShowBlockingMessage takes.
        /// </summary>
        private async void HandleSoftUpdate(bool confirmed)
        {
            await this.HandleSoftUpdatePromptAsync(confirmed);
        }

        /// <summary>
        /// Java-side insets listener that forwards to the application's private
        /// OnApplyWindowInsets.
        /// </summary>
        private class InsetsListener : Java.Lang.Object, AndroidX.Core.View.IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// Weak, so a listener attached to each root view does not keep the application object
            /// reachable from those views.
            /// </summary>
            private readonly WeakReference<ProviderFinderApplication> weakReference;

            public InsetsListener(ProviderFinderApplication reference)
            {
                this.weakReference = new WeakReference<ProviderFinderApplication>(reference);
            }

            /// <summary>
            /// Used when the runtime wraps an existing Java object; weakReference stays null, which
            /// OnApplyWindowInsets handles.
            /// </summary>
            public InsetsListener(IntPtr handle, JniHandleOwnership ownerShip)
                : base(handle, ownerShip)
            {
            }

            public AndroidX.Core.View.WindowInsetsCompat OnApplyWindowInsets(
                Android.Views.View view,
                AndroidX.Core.View.WindowInsetsCompat insets)
            {
                // With no reference or a collected target, the insets are returned as received.
                if (this.weakReference is not null && this.weakReference.TryGetTarget(out var target))
                {
                    return target.OnApplyWindowInsets(insets);
                }

                return insets;
            }
        }
    }
}
