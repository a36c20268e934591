/*
 * Hosts the app's single fragment frame and decides which screen the user sees. It turns launch
 * intents, deep links, notifications, saved state and an async startup lookup into fragment
 * transactions on the main frame. OnCreate tries these sources in a fixed order and stops at the
 * first that handles the launch, while OnNewIntent sends later intents through the same
 * ProcessIntent routing. Route strings become fragments through one factory, which NavigateTo,
 * DisplayFragment and RestoreBackStack all use to build the back stack. The shared state is the
 * current ViewState, which is saved across process death and controls navigation visibility,
 * together with a weak reference to the shown fragment and the last window insets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Newtonsoft.Json;
using WeakEvent;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace App.Claims
{
    /// <summary>
    /// Registers the activity for view links on the custom scheme and for https links on the two
    /// listed hosts. AutoVerify asks the system to verify those hosts so https links open here
    /// without a chooser. Only links on the first host count as deep links in IsDeepLinkIntent.
    /// </summary>
    [IntentFilter(
        new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "healthmember")]
    [IntentFilter(
        new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataScheme = "https",
        DataHosts = new[] { "app.healthmember.example", "www.healthmember.example" },
        AutoVerify = true
    )]
    public class MainActivity : ResultTrackingActivity, IPermissionRequester
    {
        // Bundle key under which OnSaveInstanceState stores the ViewState as an int; OnCreate
        // reads it back and casts it to ViewState.
        private const string AppStateKey = "apphost.state";

        // Each service is wrapped in Lazy, so the container resolves it on first use rather than
        // while the activity is being constructed.
        private readonly Lazy<IStorageService> localStorage;
        private readonly Lazy<IUrlClickRouter> urlClickRouter;
        private readonly Lazy<IAppLockService> appLockService;
        private readonly Lazy<IStartupDestinationProvider> startupDestinationProvider;
        private readonly Lazy<IParameterStore> parameterStore;
        private readonly Lazy<IStatusHubLogger> statusHubLogger;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IAuthFlowBrowser> authFlowBrowser;
        private readonly Lazy<IMessenger> messenger;
        // Held weakly so a replaced fragment can still be collected. NavigateTo reads it so an
        // incoming fragment's overlay policy can inspect what is shown.
        private readonly WeakReference<Fragment> currentFragment = new WeakReference<Fragment>(null);
        // Holds subscribers weakly, so listeners of PermissionsRequested can be collected without
        // unsubscribing.
        private readonly WeakEventSource<PermissionsResultEventArgs> permissionsEventSource = new();
        
        // Null until a descriptor fragment, a restored bundle or a route sets it. Any value here
        // stops StartStartupNavigation from running.
        private ViewState? appState;
        // Non-null once startup navigation has begun, which also marks it as started. OnDestroy
        // cancels and disposes it.
        private CancellationTokenSource appStateMonitor;
        private IOnApplyWindowInsetsListener onApplyWindowInsetsListener;
        // Last insets handled by ApplyWindowInsets, compared against new insets to skip
        // redispatching equal ones.
        private WindowInsetsCompat lastInsets;
        private View containerView;
        
        // Constructor used for a normal launch; it only sets up the lazy service lookups.
        public MainActivity() : base()
        {
            this.localStorage = new Lazy<IStorageService>(() => ContainerBootstrap.Container.Resolve<IStorageService>());
            this.urlClickRouter = new Lazy<IUrlClickRouter>(() => ContainerBootstrap.Container.Resolve<IUrlClickRouter>());
            this.appLockService = new Lazy<IAppLockService>(() => ContainerBootstrap.Container.Resolve<IAppLockService>());
            this.startupDestinationProvider = new Lazy<IStartupDestinationProvider>(() => ContainerBootstrap.Container.Resolve<IStartupDestinationProvider>());
            this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            this.statusHubLogger = new Lazy<IStatusHubLogger>(() => ContainerBootstrap.Container.Resolve<IStatusHubLogger>());
            this.analyticsService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            this.authFlowBrowser = new Lazy<IAuthFlowBrowser>(() => ContainerBootstrap.Container.Resolve<IAuthFlowBrowser>());
            this.messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        }

        // Constructor the .NET Android runtime uses to wrap an existing Java instance. It repeats
        // the lazy initialisers because readonly fields can only be assigned in a constructor.
        public MainActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
            this.localStorage = new Lazy<IStorageService>(() => ContainerBootstrap.Container.Resolve<IStorageService>());
            this.urlClickRouter = new Lazy<IUrlClickRouter>(() => ContainerBootstrap.Container.Resolve<IUrlClickRouter>());
            this.appLockService = new Lazy<IAppLockService>(() => ContainerBootstrap.Container.Resolve<IAppLockService>());
            this.startupDestinationProvider = new Lazy<IStartupDestinationProvider>(() => ContainerBootstrap.Container.Resolve<IStartupDestinationProvider>());
            this.parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            this.statusHubLogger = new Lazy<IStatusHubLogger>(() => ContainerBootstrap.Container.Resolve<IStatusHubLogger>());
            this.analyticsService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            this.authFlowBrowser = new Lazy<IAuthFlowBrowser>(() => ContainerBootstrap.Container.Resolve<IAuthFlowBrowser>());
            this.messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        }

        // Raised for every permission result, whichever request produced it, so subscribers must
        // filter by request code.
        public event EventHandler<PermissionsResultEventArgs> PermissionsRequested
        {
            add => this.permissionsEventSource.Subscribe(value);
            remove => this.permissionsEventSource.Unsubscribe(value);
        }

        /// <summary>
        /// Returns a value that indicates whether the navigation is visible.
        /// </summary>
        public bool IsNavigationVisible { get; private set; }

        // Receives the results of requests made through IPermissionRequester and of the
        // notification request made in AskForNotificationPermission.
        public override void OnRequestPermissionsResult(
            int requestCode,
            string[] permissions,
            [GeneratedEnum] Permission[] grantResults)
        {
            // Pass the result of this request into the MAUI platform abstractions.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Subscribers are notified after the MAUI platform has handled the result, and the
            // base implementation runs last.
            this.OnPermissionsRequested(
                requestCode,
                permissions,
                grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // When no fragment of type T has this tag yet, shows the new fragment with a shared
        // element transition and a back stack entry named by the tag. When one already exists, a
        // fresh instance replaces it with no transition and no new entry, so repeated calls do not
        // grow the stack.
        public void NavigateToFragmentWithViews<T>(Func<T> fragmentFactory, string tag, params View[] sharedElements)
            where T : Fragment
        {
            Fragment fragment = this.SupportFragmentManager.FindFragmentByTag(tag);

            if (fragment is T)
            {
                // Has already been loaded, replace it without a shared element transition.
                fragment = fragmentFactory();
                this.SupportFragmentManager.BeginTransaction()
                    .Replace(Resource.Id.main, fragment, tag)
                    .Commit();
            }
            else
            {
                // Display a new view using a shared element transition.
                fragment = fragmentFactory();
                // The AndroidX fragment library needs reordering allowed for shared element
                // transitions to run between the old and the new fragment.
                AddSharedElements(this.SupportFragmentManager.BeginTransaction(), sharedElements)
                    .SetReorderingAllowed(true)
                    .Replace(Resource.Id.main, fragment, tag)
                    .AddToBackStack(tag)
                    .Commit();
            }

            // Keeps appState matched to the shown screen, because OnSaveInstanceState and
            // OnBackStackChanged both read it.
            if (fragment is IFragmentDescriptor fragmentContent)
            {
                this.appState = fragmentContent.FragmentViewState;
            }

            this.currentFragment.SetTarget(fragment);
            this.ApplyWindowInsets(this.lastInsets);
        }

        // Replaces the main frame with a new fragment and pushes a back stack entry, after
        // optionally rebuilding the stack beneath it from backStack. The factory runs before any
        // check, so the fragment is built even when its overlay policy then rejects it. reset
        // takes precedence over animate; with neither set, no custom animations are applied.
        public void NavigateTo<T>(Func<T> fragmentFactory, string tag, string backStack, bool animate = true, bool reset = false)
            where T : Fragment
        {
            string stackName = tag;
            T fragment = fragmentFactory();
            IFragmentOverlayPolicy overlayPolicy = fragment as IFragmentOverlayPolicy;

            // An incoming fragment with an overlay policy can refuse to appear over the fragment
            // now shown, and the method then returns with nothing changed.
            if (overlayPolicy != null
                && this.currentFragment.TryGetTarget(out var shownFragment)
                && !overlayPolicy.CanShowFragmentOver(shownFragment, this))
            {
                return;
            }

            // When the descriptor's own tag is not blank, it replaces tag as the name used for the
            // removal lookup below. The Replace call still registers the fragment under tag.
            if (fragment is IFragmentDescriptor fragmentBackstack)
            {
                string fragmentBackstackName = fragmentBackstack.GetFragmentTag(this);

                if (!string.IsNullOrWhiteSpace(fragmentBackstackName))
                {
                    stackName = fragmentBackstackName;
                }
            }

            // Remove fragment if it is the same type as the expected fragment.
            var fragmentToRemove = this.SupportFragmentManager.FindFragmentByTag(stackName);
            // Only a fragment of the same type is removed, so a different screen that happens to
            // share the name stays in place.
            if (fragmentToRemove is T)
            {
                this.SupportFragmentManager.BeginTransaction().Remove(fragmentToRemove).CommitAllowingStateLoss();
            }

            // Runs the removal immediately so that RestoreBackStack and the new transaction see
            // the manager without it.
            this.SupportFragmentManager.ExecutePendingTransactions();

            this.RestoreBackStack(backStack);

            FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            // SetCustomAnimations takes enter, exit, pop enter and pop exit in that order. With
            // reset the screen slides in but fades when popped; with animate it slides both ways.
            if (reset)
            {
                transaction = transaction.SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right, Resource.Animation.fade_in, Resource.Animation.fade_out);
            }
            else if (animate)
            {
                transaction = transaction.SetCustomAnimations(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left, Resource.Animation.slide_out_right, Resource.Animation.slide_in_right);
            }

            transaction = transaction.Replace(Resource.Id.main, fragment, tag);

            // A descriptor with a back stack name labels the entry, and otherwise the entry is
            // unnamed. In both cases Back returns to the screen underneath.
            if (fragment is IFragmentDescriptor backFragment && !string.IsNullOrEmpty(backFragment.BackstackName))
            {
                transaction = transaction.AddToBackStack(backFragment.BackstackName);
            }
            else
            {
                transaction = transaction.AddToBackStack(null);
            }

            transaction.Commit();

            this.currentFragment.SetTarget(fragment);
            this.ApplyWindowInsets(this.lastInsets);
        }

        // A fragment that implements IBackPressHandler takes over Back completely. The base
        // behaviour, which pops the back stack or finishes the activity, runs only for other
        // fragments.
        public override void OnBackPressed()
        {
            if (this.SupportFragmentManager.FindFragmentById(Resource.Id.main) is IBackPressHandler fragmentWithBackButton)
            {
                fragmentWithBackButton.BackPressed();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        // Explicit implementation so code that holds an IPermissionRequester can ask for
        // permissions. The results come back through OnRequestPermissionsResult and the
        // PermissionsRequested event.
        void IPermissionRequester.RequestPermissions(string[] permissions, int requestCode)
        {
            base.RequestPermissions(permissions, requestCode);
        }

        // Chooses the first screen. Each check below returns once it has handled the launch, in
        // this order: a view link on a fresh start, a restored ViewState, a notification,
        // fragments restored by the system, a route with a back stack, and finally the startup
        // destination lookup.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Platform.Init must run before any MAUI API is used, and the content view must exist
            // before fragments can be placed in the main frame.
            Platform.Init(this, savedInstanceState);
            this.SetContentView(Resource.Layout.main_activity_layout);
            this.AskForNotificationPermission();
            this.LogIntentStatus(this.Intent);

            if (this.MaybeHandleOneClickLink(this.Intent, savedInstanceState))
            {
                return;
            }

            // Whenever an AppState key is found in the bundle this means the application was destroyed at some stage and the user
            // state was saved at that time, we should restore that state at this point.
            if (savedInstanceState != null && savedInstanceState.ContainsKey(AppStateKey))
            {
                // Only the ViewState is restored here. The fragment manager restores the fragments
                // themselves from the same bundle, so no navigation starts.
                this.appState = (ViewState)savedInstanceState.GetInt(AppStateKey);
                Android.Util.Log.Debug("Restore App State", this.appState.ToString());
                return;
            }

            // A handled notification skips startup navigation, and that path checks the lock only
            // for the home destination, so the lock is requested here.
            if (this.HandleAppStartFromNotification(this.Intent?.Extras))
            {
                this.RequestLockIfLocked();
                return;
            }

            if (this.HandleAppStateFragments(savedInstanceState))
            {
                return;
            }

            // Both extras are required. An intent with only a route falls through to startup
            // navigation, and & evaluates both bool operands.
            bool hasRoute = this.Intent?.Extras?.ContainsKey("route") ?? false;
            bool hasBackStack = this.Intent?.Extras?.ContainsKey("backStack") ?? false;
            if (hasRoute & hasBackStack)
            {
                this.ProcessIntent(this.Intent);
                return;
            }

            this.StartStartupNavigation();

            // The remaining steps apply only during an auth flow. On a fresh launcher start where
            // this activity is the task root, the browser activity is brought back on top.
            if (!this.authFlowBrowser.Value.IsInAuthFlow)
            {
                return;
            }

            bool isLauncherStart = this.Intent is not null && savedInstanceState == null && this.IsTaskRoot && this.Intent.HasCategory(Intent.CategoryLauncher);
            if (!isLauncherStart)
            {
                return;
            }

            this.BringBrowserToFront();
        }

        // Runs after OnCreate has set the content view, so the main frame can be found at this
        // point.
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            this.ConfigureLayoutForStatusBar();
        }

        // Removing the handler here and adding it in OnResume keeps the subscription balanced, so
        // back stack changes are handled only while the activity is resumed.
        protected override void OnPause()
        {
            // Sends this activity with a backward direction to messenger subscribers; OnResume
            // sends the forward counterpart.
            this.messenger.Value.Send(new ActivityReferenceMessage(this, AnimationDirection.Backward));
            
            this.SupportFragmentManager.BackStackChanged -= this.OnBackStackChanged;
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.messenger.Value.Send(new ActivityReferenceMessage(this, AnimationDirection.Forward));
            this.SupportFragmentManager.BackStackChanged += this.OnBackStackChanged;
            // Runs on every resume because the user can change notification settings in system
            // settings while the app is in the background.
            this.RefreshNotificationSetting();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Only a set ViewState is saved. When it is null the bundle lacks the key, and
            // OnCreate takes its other launch paths.
            if (this.appState.HasValue)
            {
                outState.PutInt(AppStateKey, (int)this.appState.Value);
            }

            base.OnSaveInstanceState(outState);
        }

        protected override void OnDestroy()
        {
            // The inset listener is detached before the view and the listener are disposed, so the
            // view cannot call into released objects.
            if (this.containerView is not null)
            {
                ViewCompat.SetOnApplyWindowInsetsListener(this.containerView, null);
                this.containerView.Dispose();
                this.containerView = null;
            }
            
            this.lastInsets?.Dispose();
            this.lastInsets = null;
            
            this.onApplyWindowInsetsListener?.Dispose();
            this.onApplyWindowInsetsListener = null;
            
            // Cancelling stops a startup navigation that is still waiting on the provider; its
            // task treats the cancellation as a normal exit.
            this.appStateMonitor?.Cancel();
            this.appStateMonitor?.Dispose();
            this.appStateMonitor = null;
            
            base.OnDestroy();
        }

        /// <summary>
        /// This method gets called when a new intent is fired from outside this activity.
        /// If the intent is a deep link and the user is in an auth flow, the link is sent as a message and nothing else happens.
        /// Otherwise the intent is set and processed, and the browser is brought back to the front while an auth flow is running.
        /// </summary>
        /// <param name="intent">The new intent with the possible deep link data.</param>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            if (IsDeepLinkIntent(intent))
            {
                // During an auth flow a deep link is handed to the waiting flow as a message, and
                // the activity's intent and screen stay unchanged.
                if (this.authFlowBrowser.Value.IsInAuthFlow)
                {
                    this.MaybeHandleDeepLinkFromAuthUrl(intent.DataString);

                    return;
                }
            }

            // Replacing Intent means later reads of this.Intent, such as in
            // HandleAppStartFromNotification, see the new extras.
            this.Intent = intent;

            this.ProcessIntent(intent);

            // For any other intent during an auth flow, the browser is reordered to the front
            // after routing, so the flow stays visible.
            if (this.authFlowBrowser.Value.IsInAuthFlow)
            {
                this.BringBrowserToFront();
            }
        }

        /// <summary>
        /// Requests the notification permission on devices that ask for it at runtime.
        /// </summary>
        private void AskForNotificationPermission()
        {
            // The runtime notification permission exists only from API 33. Older versions have no
            // such permission to request, so nothing is asked.
            if ((int)Build.VERSION.SdkInt < 33)
            {
                return;
            }

            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                // Request NotificationsPermission
                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.PostNotifications }, 1001);
            }
        }

        // Matches only the first host of the https filter. Links on the www host or the custom
        // scheme are not treated as deep links here. Requires a non-null intent.
        private static bool IsDeepLinkIntent(Intent intent)
        {
            if (intent.Data is not null && intent.Data.Host == "app.healthmember.example")
            {
                return true;
            }

            return false;
        }

        private void BringBrowserToFront()
        {
            // ReorderToFront moves an existing browser activity in this task to the front instead
            // of starting a second one.
            var intent = new Intent(this, typeof(BrowserActivity));
            intent.AddFlags(ActivityFlags.ReorderToFront);
            this.StartActivity(intent);
        }

        // Handles one intent in this order: request the lock, log push status when a correlation
        // id is present, then open a URL or navigate by the "route" extra. A view action with a
        // "url" extra stops after the URL is handled. A view action without it still continues to
        // route handling. A missing or unlisted route changes nothing.
        private void ProcessIntent(Intent intent)
        {
            if (intent is null)
            {
                return;
            }

            this.RequestLockIfLocked();

            if (intent.Extras?.ContainsKey("correlationId") == true)
            {
                // Status logging runs on the thread pool and is not awaited.
                Task.Run(() => this.LogStatusAsync(intent)).ConfigureAwait(false);
            }

            if (intent.Action == Intent.ActionView && !string.IsNullOrEmpty(intent.GetStringExtra("url")))
            {
                this.ProcessUrl(intent, false);
                return;
            }

            if (intent.Action == Intent.ActionView)
            {
                this.ProcessUrl(intent, false);
            }

            string route = intent.GetStringExtra("route");
            string backStack = intent.GetStringExtra("backStack");

            switch (route)
            {
                case "onboarding":
                    // Moves onboarding work off the UI thread; ResetOnboardingAsync posts the
                    // fragment change back to the UI thread.
                    Task.Run(async () =>
                    {
                        object parameter = this.parameterStore.Value.GetAndRemoveParameter(intent);
                        await this.ResetOnboardingAsync(parameter);
                    });
                    break;
                case "home":
                    this.ShowHomeMenu();
                    break;
                case "setup":
                    this.DisplayFragment(() => this.CreateFragment<SetupFragment>(route), route);
                    break;
                case "device-details":
                case "provider-map":
                case "sections":
                case "get-started":
                case "article":
                case "phone-edit":
                case "benefits":
                case "account":
                case "history":
                case "payment-option":
                case "payment-review":
                case "pin-setup":
                case "nearest-centre":
                case "chat":
                case "contact-details":
                case "digital-card":
                case "preferences":
                case "change-pin":
                case "settings":
                case "feedback":
                case "view-cover":
                case "provider-detail":
                case "direct-debit":
                case "address-entry":
                case "comm-pref-options":
                case "uplifted-payment":
                case "claim-detail":
                case "auth-start":
                case "members":
                case "inbox":
                case "payment-confirmation":
                case "service-detail":
                case "comm-pref-toggle":
                case "account-management":
                case "credit-card-input":
                    // These routes push a screen that slides in and out on top of the rebuilt
                    // stack.
                    this.NavigateTo(() => this.CreateFragment(route), route, backStack, true, false);
                    break;
                case "card-preference":
                case "policy":
                case "policies":
                case "auth-error":
                case "connected-care":
                    // These routes use reset mode: they slide in but fade when popped.
                    this.NavigateTo(() => this.CreateFragment(route), route, backStack, true, true);
                    break;
                case "contact-support":
                {
                    // The stored parameter is consumed even when it is not an ErrorReason; the
                    // screen then opens without a reason.
                    if (this.TryGetParameter(intent, out ErrorViewModel.ErrorReason reason))
                    {
                        this.NavigateTo(() => this.CreateFragment(route, reason), route, backStack, true, false);
                    }
                    else
                    {
                        this.NavigateTo(() => this.CreateFragment(route), route, backStack, true, false);
                    }

                    break;
                }

                case "nfc-card":
                {
                    // A card screen opened from an NFC tag appears without animation; otherwise it
                    // slides in.
                    bool fromNfcTag = intent.GetBooleanExtra("fromNfcTag", false);
                    this.NavigateTo(() => this.CreateFragment(route, fromNfcTag), route, backStack, !fromNfcTag, false);
                    break;
                }

                case "pdf-viewer":
                {
                    // Without a ContentSource this route is skipped, because CreateFragment has no
                    // pdf viewer to return without one.
                    if (this.TryGetParameter(intent, out ContentSource source))
                    {
                        this.NavigateTo(() => this.CreateFragment(route, source), route, backStack, false, true);
                    }

                    break;
                }

                case "popup":
                case "manage-contacts":
                {
                    string presentation = intent.GetStringExtra("presentation");
                    // Example: a presentation of "modal" sets animate to false, so the screen
                    // appears without sliding. Any other value, or no value, slides in.
                    bool isModal = !string.IsNullOrEmpty(presentation) && presentation == "modal";
                    this.NavigateTo(() => this.CreateFragment(route), route, backStack, !isModal, false);
                    break;
                }
            }
        }

        // Fire-and-forget: the lock state is read asynchronously on the thread pool, so callers
        // continue before any lock is requested.
        private void RequestLockIfLocked()
        {
            Task.Run(async () =>
            {
                if (await this.appLockService.Value.IsLockedAsync())
                {
                    this.appLockService.Value.RequestLockNow();
                }
            }).ConfigureAwait(false);
        }

        // Fetches and removes the intent's stored parameter whether or not it matches T. On a
        // mismatch, parameter is default and the method returns false.
        private bool TryGetParameter<T>(Intent intent, out T parameter)
        {
            object value = this.parameterStore.Value.GetAndRemoveParameter(intent);
            if (value is T castValue)
            {
                parameter = castValue;
                return true;
            }

            parameter = default;
            return false;
        }

        // Starts the startup lookup at most once per activity instance, and never once a ViewState
        // is known. Passing the token to Task.Run also keeps the task from starting if it is
        // cancelled first.
        private void StartStartupNavigation()
        {
            if (this.appStateMonitor != null || this.appState.HasValue)
            {
                return;
            }

            this.appStateMonitor = new CancellationTokenSource();
            Task.Run(() => this.NavigateToStartupDestinationAsync(this.appStateMonitor.Token), this.appStateMonitor.Token).ConfigureAwait(false);
        }

        // Runs off the UI thread and posts fragment changes to the UI thread. The "onboarding" and
        // "home" names have their own handling, and every other name goes through CreateFragment.
        // Only cancellation is caught here.
        private async Task NavigateToStartupDestinationAsync(CancellationToken cancellationToken)
        {
            try
            {
                NamedValue destination = await this.startupDestinationProvider.Value.GetStartupDestinationAsync(cancellationToken);
                // Stops here if OnDestroy cancelled the token while the provider was running.
                cancellationToken.ThrowIfCancellationRequested();

                if (destination.Name == "onboarding")
                {
                    await this.ResetOnboardingAsync(destination.Value);
                }
                else if (destination.Name == "home")
                {
                    // The home fragment is created on this background thread and displayed on the
                    // UI thread. The lock check follows without waiting for the display to happen.
                    HomeMenuFragment homeFragment = this.CreateFragment<HomeMenuFragment>("home");
                    this.RunOnUiThread(() => this.DisplayFragment(() => homeFragment, homeFragment.FragmentTag));

                    if (await this.appLockService.Value.IsLockedAsync())
                    {
                        this.appLockService.Value.RequestLockNow();
                    }
                }
                else
                {
                    this.RunOnUiThread(() =>
                    {
                        Fragment fragment = this.CreateFragment(destination.Name);
                        this.DisplayFragment(() => fragment, destination.Name);
                    });
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        // Marks the main state and shows navigation. The secure flag keeps the window out of
        // screenshots and non-secure displays, and nothing in this activity clears it.
        private void ShowHomeMenu()
        {
            this.appState = ViewState.Main;
            this.IsNavigationVisible = true;
            this.Window?.AddFlags(WindowManagerFlags.Secure);

            HomeMenuFragment homeFragment = this.CreateFragment<HomeMenuFragment>("home");
            this.DisplayFragment(() => homeFragment, homeFragment?.FragmentTag);
        }

        // Sets the state on the calling thread, then builds and shows the onboarding fragment on
        // the UI thread. The parameter selects the constructor: a bool, a BenefitType, or the
        // default constructor for anything else.
        private async Task ResetOnboardingAsync(object parameter)
        {
            this.appState = ViewState.Onboarding;
            this.IsNavigationVisible = false;

            this.RunOnUiThread(() =>
            {
                OnboardingFragment onboardingFragment = this.CreateFragment<OnboardingFragment>("onboarding", parameter);
                this.DisplayFragment(() => onboardingFragment, onboardingFragment.FragmentTag);
            });
        }

        // backStack is a JSON array of routes, bottom first. Example: ["home","benefits"] clears
        // the existing stack, puts home in the frame with no entry, then replaces it with benefits
        // and one entry, so Back returns to home. An unlisted route makes CreateFragment throw.
        private void RestoreBackStack(string backStack)
        {
            if (string.IsNullOrEmpty(backStack))
            {
                return;
            }

            if (this.SupportFragmentManager.BackStackEntryCount > 0)
            {
                // Flag 1 is the inclusive pop flag; with a null name it pops every entry on the
                // stack.
                this.SupportFragmentManager.PopBackStack(null, 1);
            }

            // A JSON "null" deserialises to null and is treated as an empty list.
            List<string> routes = JsonConvert.DeserializeObject<List<string>>(backStack) ?? new List<string>();

            foreach (string route in routes)
            {
                FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
                Fragment fragment = this.CreateFragment(route);
                transaction.Replace(Resource.Id.main, fragment, route);

                // These root screens get no entry of their own, so popping the entry above them
                // lands on them and leaves the stack empty.
                if (fragment is MembershipFragment || fragment is HomeMenuFragment)
                {
                    transaction = transaction.DisallowAddToBackStack();
                }
                else
                {
                    transaction = transaction.AddToBackStack(null);
                }

                // Allowing state loss lets the rebuild commit even after the activity has saved
                // its state.
                transaction.CommitAllowingStateLoss();
            }
        }

        // Shows a fragment as the only screen. It removes an earlier same-type fragment with the
        // tag, clears the whole back stack, and replaces the frame with no back stack entry.
        // Commits allow state loss because some callers reach this through RunOnUiThread from
        // background tasks.
        private void DisplayFragment<T>(Func<T> fragmentFactory, string fragmentTag)
            where T : Fragment
        {
            var fragment = this.SupportFragmentManager.FindFragmentByTag(fragmentTag);

            if (fragment is T)
            {
                this.SupportFragmentManager.BeginTransaction().Remove(fragment).CommitAllowingStateLoss();
            }

            if (this.SupportFragmentManager.BackStackEntryCount > 0)
            {
                this.SupportFragmentManager.PopBackStack(null, 1);
            }

            fragment = fragmentFactory();

            if (fragment is IFragmentDescriptor fragmentContent)
            {
                this.appState = fragmentContent.FragmentViewState;
            }

            this.SupportFragmentManager.BeginTransaction().Replace(Resource.Id.main, fragment, fragmentTag).DisallowAddToBackStack().CommitAllowingStateLoss();
            
            this.currentFragment.SetTarget(fragment);
            this.ApplyWindowInsets(this.lastInsets);
        }

        private void ProcessUrl(Intent intent, bool isLaunch = false)
        {
            string path = intent.GetStringExtra("url");
            string url = string.IsNullOrEmpty(path)
                ? intent.Data?.ToString()
                : "https://app.healthmember.example/" + path;

            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            this.urlClickRouter.Value.ProcessUrlClickAsync(url, isLaunch);
        }

        // Builds a push payload from the correlation id and category tag extras and reports it
        // with the current UTC time.
        private async Task LogStatusAsync(Intent intent)
        {
            string correlationId = intent.GetStringExtra("correlationId");
            string categoryTag = intent.GetStringExtra("categoryTag");
            var payload = new PushPayload { CorrelationId = correlationId, CategoryTag = categoryTag };

            await this.statusHubLogger.Value.LogToStatusHubAsync(payload, false, CancellationToken.None, DateTime.UtcNow);
        }

        private void RefreshNotificationSetting()
        {
            // The enabled state is read synchronously here, then stored and reported on the thread
            // pool.
            bool notificationsEnabled = NotificationManagerCompat.From(Android.App.Application.Context).AreNotificationsEnabled();
            Task.Run(() => SettingSync.SyncBoolAsync(notificationsEnabled, this.localStorage.Value, this.analyticsService.Value)).ConfigureAwait(false);
        }

        private void OnPermissionsRequested(int requestCode, string[] permissions, Permission[] grantResults)
        {
            this.permissionsEventSource.Raise(this, new PermissionsResultEventArgs(requestCode, permissions, grantResults));
        }

        // Returns null when the route's fragment is not a T, so callers that use the result
        // directly depend on the route and the type matching.
        private T CreateFragment<T>(string route, object parameter = null)
            where T : Fragment
        {
            return this.CreateFragment(route, parameter) as T;
        }

        // The single map from route strings to fragments. Only onboarding, pdf-viewer, nfc-card
        // and contact-support use the parameter. pdf-viewer has no default, so without a
        // ContentSource it breaks out to the throw, as does any route not listed.
        private Fragment CreateFragment(string route, object parameter = null)
        {
            switch (route)
            {
                case "onboarding":
                    if (parameter is bool showOnboarding)
                    {
                        return new OnboardingFragment(showOnboarding);
                    }

                    if (parameter is BenefitType benefitType)
                    {
                        return new OnboardingFragment(benefitType);
                    }

                    return new OnboardingFragment();
                case "home":
                    return new HomeMenuFragment();
                case "history":
                    return new HistoryFragment();
                case "members":
                    return new MembersFragment();
                case "service-detail":
                    return new ServiceDetailFragment();
                case "benefits":
                    return new BenefitsFragment();
                case "nearest-centre":
                    return new NearestCentreFragment();
                case "provider-map":
                    return new ProviderMapFragment();
                case "provider-detail":
                    return new ProviderDetailFragment();
                case "article":
                    return new ArticleFragment();
                case "contact-details":
                    return new ContactDetailsFragment();
                case "preferences":
                    return new PreferencesFragment();
                case "digital-card":
                    return new DigitalCardFragment();
                case "comm-pref-options":
                    return new CommPrefOptionsFragment();
                case "comm-pref-toggle":
                    return new CommPrefToggleFragment();
                case "settings":
                    return new SettingsFragment();
                case "change-pin":
                    return new ChangePinFragment();
                case "phone-edit":
                    return new PhoneEditFragment();
                case "manage-contacts":
                    return new ManageContactsFragment();
                case "popup":
                    return new PopupScreenFragment();
                case "address-entry":
                    return new AddressEntryFragment();
                case "sections":
                    return new SectionsFragment();
                case "feedback":
                    return new FeedbackFragment();
                case "device-details":
                    return new DeviceDetailsFragment();
                case "inbox":
                    return new InboxFragment();
                case "card-preference":
                    return new CardPreferenceFragment();
                case "view-cover":
                    return new ViewCoverFragment();
                case "payment-review":
                    return new PaymentReviewFragment();
                case "payment-option":
                    return new PaymentOptionFragment();
                case "direct-debit":
                    return new DirectDebitFragment();
                case "payment-confirmation":
                    return new PaymentConfirmationFragment();
                case "credit-card-input":
                    return new CreditCardInputFragment();
                case "uplifted-payment":
                    return new UpliftedPaymentFragment();
                case "claim-detail":
                    return new ClaimDetailFragment();
                case "pdf-viewer":
                    if (parameter is ContentSource source)
                    {
                        return new PdfViewerFragment(source);
                    }

                    break;
                case "pin-setup":
                    return new PinSetupFragment();
                case "auth-error":
                    return new AuthErrorFragment();
                case "policy":
                    return new PolicyFragment();
                case "policies":
                    return new PoliciesFragment();
                case "chat":
                    return new ChatFragment();
                case "setup":
                    return new SetupFragment();
                case "account-management":
                    return new AccountManagementFragment();
                case "account":
                    return new AccountFragment();
                case "get-started":
                    return new GetStartedPage();
                case "auth-start":
                    return new AuthStartFragment();
                case "nfc-card":
                    if (parameter is bool fromNfcTag)
                    {
                        return new NfcCardFragment(fromNfcTag);
                    }

                    return new NfcCardFragment();
                case "contact-support":
                    if (parameter is ErrorViewModel.ErrorReason reason)
                    {
                        return new ContactSupportFragment(reason);
                    }

                    return new ContactSupportFragment();
                case "connected-care":
                    return new ConnectedCareFragment();
            }

            throw new ArgumentException("Unknown route: " + route);
        }

        // Recomputes navigation visibility only when the main frame shows a descriptor fragment.
        // Navigation is hidden for Login and Onboarding and visible otherwise, including when
        // appState is null. When hidden, the home screen's view model is released from the
        // locator.
        private void OnBackStackChanged(object sender, EventArgs e)
        {
            if (this.SupportFragmentManager.FindFragmentById(Resource.Id.main) is IFragmentDescriptor)
            {
                this.IsNavigationVisible = this.appState != ViewState.Login && this.appState != ViewState.Onboarding;

                if (!this.IsNavigationVisible)
                {
                    ViewModelLocator.Instance.Release<HomeScreenViewModel>();
                }
            }
        }

        /// <summary>
        /// Attaches an inset listener to the container layout so that window insets are forwarded to the displayed fragment,
        /// and lets the layout draw behind the status bar.
        /// </summary>
        private void ConfigureLayoutForStatusBar()
        {
            // The listener is created once and reused on later calls; OnDestroy detaches and
            // disposes it.
            this.containerView = this.FindViewById<Android.Widget.FrameLayout>(Resource.Id.main);

            if (this.containerView is null)
            {
                return;
            }
            
            this.onApplyWindowInsetsListener ??= new WindowInsetsListener(this);
            ViewCompat.SetOnApplyWindowInsetsListener(this.containerView, this.onApplyWindowInsetsListener);
            // LayoutStable together with LayoutFullscreen lets content draw behind the status bar
            // while the layout insets stay stable as system bars show or hide.
            this.containerView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        // Stores the newest insets and dispatches them to the main frame. Insets equal to the
        // stored ones, compared with ObjectsCompat.Equals, return at once, and null is stored but
        // not dispatched. The input is returned unchanged to the listener.
        private WindowInsetsCompat ApplyWindowInsets(WindowInsetsCompat insets)
        {
            if (ObjectsCompat.Equals(this.lastInsets, insets))
            {
                return insets;
            }

            this.lastInsets = insets;

            if (insets is null)
            {
                return insets;
            }

            var view = this.FindViewById<Android.Widget.FrameLayout>(Resource.Id.main);

            view?.DispatchApplyWindowInsets(insets.ToWindowInsets());

            return insets;
        }

        private void LogIntentStatus(Intent intent)
        {
            // Only intents that carry a correlation id are logged, and the logging runs on the
            // thread pool.
            if (!(intent?.Extras?.ContainsKey("correlationId") ?? false))
            {
                return;
            }

            Task.Run(() => this.LogStatusAsync(this.Intent)).ConfigureAwait(false);
        }

        // Returns true only for a view action on a fresh start with no saved bundle, after routing
        // its URL as a launch and requesting the lock. A deep link during an auth flow is
        // forwarded to the flow but returns false, so OnCreate goes on with its other checks.
        private bool MaybeHandleOneClickLink(Intent intent, Bundle bundle)
        {
            if (IsDeepLinkIntent(intent) && bundle == null && this.authFlowBrowser.Value.IsInAuthFlow)
            {
                this.MaybeHandleDeepLinkFromAuthUrl(intent.DataString);
                return false;
            }

            bool isLaunchUrl = intent?.Action == Intent.ActionView && bundle == null;
            if (isLaunchUrl)
            {
                this.ProcessUrl(this.Intent, true);
                this.RequestLockIfLocked();
            }

            return isLaunchUrl;
        }

        /// <summary>
        /// Sends the url that was received while the user is in an auth flow as a result message.
        /// </summary>
        /// <param name="jsonData">The url data that was received.</param>
        private void MaybeHandleDeepLinkFromAuthUrl(string jsonData)
        {
            // The received string is published to messenger subscribers as a successful operation
            // result.
            this.messenger.Value.Send(OperationResultMessage.Success(jsonData));
        }

        // When the system restored state, returns true so OnCreate stops. Startup navigation
        // begins only if no fragments came back with that state.
        private bool HandleAppStateFragments(Bundle savedInstanceState)
        {
            if (savedInstanceState is null)
            {
                return false;
            }

            if (this.SupportFragmentManager?.Fragments?.Any() != true)
            {
                this.StartStartupNavigation();
            }

            return true;
        }

        /// <summary>
        /// Opens the screen named by the notification that opened the app.
        /// </summary>
        /// <param name="extras">The Extras passed from the notification that opened the app.</param>
        /// <returns>True if the notification was handled.</returns>
        private bool HandleAppStartFromNotification(Bundle extras)
        {
            if (extras is null)
            {
                return false;
            }

            // Known notification types show their screen as the only fragment. An unknown type
            // falls through to the "url" check below.
            if (extras.ContainsKey("fromNotification"))
            {
                string notificationType = extras.GetString("fromNotification");
                switch (notificationType)
                {
                    case "home":
                    {
                        HomeMenuFragment homeFragment = this.CreateFragment<HomeMenuFragment>(notificationType);
                        this.DisplayFragment(() => homeFragment, homeFragment.FragmentTag);
                        return true;
                    }

                    case "popup":
                    {
                        PopupScreenFragment popupFragment = this.CreateFragment<PopupScreenFragment>(notificationType);
                        this.DisplayFragment(() => popupFragment, popupFragment.FragmentTag);
                        return true;
                    }

                    case "manage-contacts":
                    {
                        ManageContactsFragment contactsFragment = this.CreateFragment<ManageContactsFragment>(notificationType);
                        this.DisplayFragment(() => contactsFragment, contactsFragment.FragmentTag);
                        return true;
                    }

                    case "digital-card":
                    {
                        DigitalCardFragment cardFragment = this.CreateFragment<DigitalCardFragment>(notificationType);
                        this.DisplayFragment(() => cardFragment, cardFragment.FragmentTag);
                        return true;
                    }
                }
            }

            if (extras.ContainsKey("url"))
            {
                // A notification that carries a "url" extra is routed as a non-launch URL, like a
                // link tapped inside the app.
                this.ProcessUrl(this.Intent, false);
                return true;
            }

            return false;
        }

        // Adds only non-null views that have a transition name and skips the rest. A null array
        // returns the transaction unchanged.
        private static FragmentTransaction AddSharedElements(FragmentTransaction transaction, View[] sharedElements)
        {
            if (sharedElements == null)
            {
                return transaction;
            }

            foreach (View view in sharedElements)
            {
                string transitionName = view == null ? string.Empty : ViewCompat.GetTransitionName(view);

                if (view != null && !string.IsNullOrEmpty(transitionName))
                {
                    transaction = transaction.AddSharedElement(view, transitionName);
                }
            }

            return transaction;
        }

        // Forwards inset callbacks from the container view to the activity while holding it
        // weakly, so the view's listener does not keep a destroyed activity alive.
        private class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<MainActivity> _activity;

            public WindowInsetsListener(MainActivity activity)
            {
                this._activity = new WeakReference<MainActivity>(activity);
            }

            /// <summary>
            /// This runtime wrapper constructor leaves _activity null, and OnApplyWindowInsets
            /// treats that like a collected activity.
            /// </summary>
            public WindowInsetsListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
            {
            }

            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                // With no live activity the insets pass through unchanged.
                if (this._activity is null || !this._activity.TryGetTarget(out var target))
                {
                    return insets;
                }

                return target.ApplyWindowInsets(insets);
            }
        }
    }
}
