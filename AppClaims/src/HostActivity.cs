/*
 * Hosts the app's single fragment container (MainAppBody) and decides which screen to show from
 * the launch intent, a new intent, saved state or an asynchronous startup lookup. OnCreate runs a
 * chain of handlers (auth-flow link, notification launch, saved view state, navigation extras,
 * restored fragments, tagged deeplink extras), each of which can end it early; if none does, it
 * starts the startup-destination task. Fragment tags are matched against ResourceStrings and
 * turned into fragments by CreateFragmentFromTag. NavigateToFragment, RunOnUi and
 * ShowSharedElementFragment then place those fragments: NavigateToFragment pushes onto the back
 * stack, while RunOnUi resets to a new root. These paths share fragmentViewState, IsSignedIn, a
 * weak reference to the last shown fragment and the last window insets, and services are resolved
 * lazily from the container on first use.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WeakEvent;
using Resource = Bravavel.Mobile.MyBravavel.Droid.Resource;

namespace App.Claims
{
    /// <summary>
    /// Two view filters let the activity receive links: the first accepts the custom scheme with
    /// any host, and the second accepts https links on the listed hosts, with AutoVerify asking
    /// Android to verify them as app links.
    /// </summary>
    [IntentFilter(new[] { Intent.ActionView },
            Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
            DataScheme = "memberapp")]
    [IntentFilter(new[] { Intent.ActionView },
        Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
        DataHosts = new[] { "member-app.example", "member.example" },
        DataScheme = "https",
        AutoVerify = true)]
    public class HostActivity : ResultTrackingActivity, IPermissionRequester
    {
        private const string StateKey = "apphost.state";

        // String resource ids of route tags that HandleDeeplinkIntent navigates to with the
        // default animations and no transition; each id is resolved through ResourceStrings at
        // compare time.
        private static readonly int[] StandardRouteTagIds =
        {
            23176, 23299, 23308, 23446, 23494, 23525, 23540, 24583, 24641, 24665, 25609,
            25663, 25678, 25689, 25704, 25725, 25790, 25796, 25816, 25838, 25852, 25893,
            26155, 26160, 26177, 26304, 26324, 26446, 26469, 26494, 26513, 26575, 26596,
        };

        // String resource ids of route tags that navigate with the transition animation set.
        // HandleDeeplinkIntent checks this array before StandardRouteTagIds, so a tag whose string
        // matched both would take this path.
        private static readonly int[] AnimatedRouteTagIds = { 23194, 23462, 23478, 24614, 26196 };

        // Each service is resolved from ContainerBootstrap.Container only on the first Value
        // access, so creating the activity does not touch the container.
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IUrlClickRouter> urlClickHandler;
        private readonly Lazy<IAppLockService> appLockService;
        private readonly Lazy<IStartupDestinationProvider> startupRouter;
        private readonly Lazy<IParameterExtractor> parameterExtractor;
        private readonly Lazy<IStatusHubLogger> statusHub;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IAuthFlowBrowser> authFlowBrowser;
        private readonly Lazy<ISharedMessenger> messageBusSubscriber;
        // Last fragment this activity placed in the container. It is held weakly so a removed
        // fragment can still be collected, and NavigateToFragment reads it to let the new
        // fragment's overlay policy veto being shown on top.
        private readonly WeakReference<AndroidX.Fragment.App.Fragment> currentFragment;
        // Subscribers are held weakly, so a listener of PermissionsRequested is not kept alive by
        // the activity.
        private readonly WeakEventSource<PermissionsResultEventArgs> permissionsRequested;

        // Null until a tagged fragment, ShowHomeScreen, ShowOnboardingAsync or saved state sets
        // it. While it has a value, StartStartupNavigation does nothing and OnSaveInstanceState
        // writes it out as an int.
        private ViewState? fragmentViewState;
        // Non-null once startup navigation has started, which also serves as the guard that keeps
        // it from starting twice; OnDestroy cancels and clears it.
        private CancellationTokenSource cancellationTokenSource;
        private IOnApplyWindowInsetsListener onApplyWindowInsetsListener;
        // Last insets stored by ApplyWindowInsets; it is compared with incoming insets so that
        // only a change is dispatched to the container.
        private WindowInsetsCompat rootWindowInsets;
        // The MainAppBody frame that carries the insets listener; OnDestroy detaches the listener
        // and releases it.
        private Android.Views.View contentView;

        // The explicit accessors forward to the weak event source, so subscribing never creates a
        // strong reference from the activity to the handler.
        public event EventHandler<PermissionsResultEventArgs> PermissionsRequested
        {
            add => permissionsRequested.Subscribe(value);
            remove => permissionsRequested.Unsubscribe(value);
        }

        // Set true by ShowHomeScreen, false by ShowOnboardingAsync, and recomputed from
        // fragmentViewState in OnBackStackChanged.
        public bool IsSignedIn { get; private set; } = false;

        // Used when Android creates the activity. Every field is set up here and again in the JNI
        // constructor below, because only one of the two runs for a given instance.
        public HostActivity()
        {
            this.secureKeyStore = new Lazy<ISecureKeyStore>(() => ContainerBootstrap.Container.Resolve<ISecureKeyStore>());
            this.urlClickHandler = new Lazy<IUrlClickRouter>(() => ContainerBootstrap.Container.Resolve<IUrlClickRouter>());
            this.appLockService = new Lazy<IAppLockService>(() => ContainerBootstrap.Container.Resolve<IAppLockService>());
            this.startupRouter = new Lazy<IStartupDestinationProvider>(() => ContainerBootstrap.Container.Resolve<IStartupDestinationProvider>());
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());
            this.statusHub = new Lazy<IStatusHubLogger>(() => ContainerBootstrap.Container.Resolve<IStatusHubLogger>());
            this.analyticsTracker = new Lazy<IAnalyticsTracker>(() => ContainerBootstrap.Container.Resolve<IAnalyticsTracker>());
            this.authFlowBrowser = new Lazy<IAuthFlowBrowser>(() => ContainerBootstrap.Container.Resolve<IAuthFlowBrowser>());
            this.messageBusSubscriber = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            this.currentFragment = new WeakReference<AndroidX.Fragment.App.Fragment>(null);
            this.permissionsRequested = new WeakEventSource<PermissionsResultEventArgs>();
        }

        // Used when a managed wrapper is created for an existing Java object; it has to build the
        // same lazy services and weak references as the default constructor.
        public HostActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.secureKeyStore = new Lazy<ISecureKeyStore>(() => ContainerBootstrap.Container.Resolve<ISecureKeyStore>());
            this.urlClickHandler = new Lazy<IUrlClickRouter>(() => ContainerBootstrap.Container.Resolve<IUrlClickRouter>());
            this.appLockService = new Lazy<IAppLockService>(() => ContainerBootstrap.Container.Resolve<IAppLockService>());
            this.startupRouter = new Lazy<IStartupDestinationProvider>(() => ContainerBootstrap.Container.Resolve<IStartupDestinationProvider>());
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());
            this.statusHub = new Lazy<IStatusHubLogger>(() => ContainerBootstrap.Container.Resolve<IStatusHubLogger>());
            this.analyticsTracker = new Lazy<IAnalyticsTracker>(() => ContainerBootstrap.Container.Resolve<IAnalyticsTracker>());
            this.authFlowBrowser = new Lazy<IAuthFlowBrowser>(() => ContainerBootstrap.Container.Resolve<IAuthFlowBrowser>());
            this.messageBusSubscriber = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());
            this.currentFragment = new WeakReference<AndroidX.Fragment.App.Fragment>(null);
            this.permissionsRequested = new WeakEventSource<PermissionsResultEventArgs>();
        }

        // Forwards the result to the MAUI platform layer first so its own pending permission
        // requests complete, then raises PermissionsRequested with the same code, names and
        // grants, then lets the base activity handle it.
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            Microsoft.Maui.ApplicationModel.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            permissionsRequested.Raise(this, new PermissionsResultEventArgs(requestCode, permissions, grantResults));
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // If the fragment currently registered under fragmentTag is already a TFragment, it is
        // replaced by a fresh instance with no back-stack entry and no shared elements. Otherwise
        // the new fragment replaces the container with shared-element transitions for the given
        // views and a back-stack entry named fragmentTag.
        public void ShowSharedElementFragment<TFragment>(
            Func<TFragment> fragmentFactory,
            string fragmentTag,
            params View[] transitionElements)
            where TFragment : AndroidX.Fragment.App.Fragment
        {
            AndroidX.Fragment.App.Fragment fragment = SupportFragmentManager.FindFragmentByTag(fragmentTag);

            if (fragment is TFragment)
            {
                fragment = fragmentFactory();
                this.SupportFragmentManager
                    .BeginTransaction()
                    .Replace(Resource.Id.MainAppBody, fragment, fragmentTag)
                    .Commit();
            }
            else
            {
                fragment = fragmentFactory();
                // SetReorderingAllowed lets the fragment manager optimise the transaction, which
                // shared-element transitions between fragments rely on.
                CreateFragmentTransaction(SupportFragmentManager.BeginTransaction(), transitionElements)
                    .SetReorderingAllowed(true)
                    .Replace(Resource.Id.MainAppBody, fragment, fragmentTag)
                    .AddToBackStack(fragmentTag)
                    .Commit();
            }

            // Records the view state the new fragment declares, so the startup guard and
            // OnSaveInstanceState see it.
            if (fragment is IFragmentTagged taggedFragment)
            {
                this.fragmentViewState = taggedFragment.FragmentViewState;
            }

            this.currentFragment.SetTarget(fragment);
            this.ApplyWindowInsets(this.rootWindowInsets);
        }

        // The fragment is built before anything else because its own overlay policy and tag decide
        // whether and how it is shown. After that, an older instance of the same type under the
        // resolved tag is removed, the back stack is rebuilt from backStackTags, and the new
        // fragment replaces the container with a back-stack entry.
        public void NavigateToFragment<TFragment>(
            Func<TFragment> fragmentFactory,
            string fragmentTag,
            string backStackTags,
            bool enableAnimations = true,
            bool enableTransition = false)
            where TFragment : AndroidX.Fragment.App.Fragment
        {
            var tag = fragmentTag;
            var fragment = fragmentFactory();

            // The veto applies only when the new fragment implements IFragmentOverlayPolicy and
            // the last shown fragment is still alive. For example, if the policy returns false for
            // the current fragment, nothing is committed and currentFragment is left unchanged.
            if (fragment is IFragmentOverlayPolicy overlayPolicy &&
                currentFragment.TryGetTarget(out var target) &&
                !overlayPolicy.CanShowFragmentOver(target, this))
            {
                return; // Don't allow a fragment to open another fragment on top of it
            }

            // A tagged fragment may supply its own tag. A null or whitespace result keeps the
            // caller's fragmentTag for the lookup below.
            if (fragment is IFragmentTagged taggedFragment)
            {
                var fragmentTagOfTaggedFragment = taggedFragment.GetFragmentTag(this);

                if (!string.IsNullOrWhiteSpace(fragmentTagOfTaggedFragment))
                {
                    tag = fragmentTagOfTaggedFragment;
                }
            }

            var fragmentOfSameTag = this.SupportFragmentManager.FindFragmentByTag(tag);
            // The existing instance is removed only when it has the same type.
            // CommitAllowingStateLoss keeps this from throwing if state has already been saved.
            if (fragmentOfSameTag is TFragment)
            {
                this.SupportFragmentManager
                    .BeginTransaction()
                    .Remove(fragmentOfSameTag)
                    .CommitAllowingStateLoss();
            }

            // Flushes the removal and any earlier commits synchronously, so RestoreBackStack and
            // the new replace start from the current fragment state.
            this.SupportFragmentManager.ExecutePendingTransactions();
            this.RestoreBackStack(backStackTags);

            var fragmentTransaction = this.SupportFragmentManager.BeginTransaction();

            // The transition set takes precedence over enableAnimations, and with both false no
            // custom animations are set. For example, a PDF route passes (false, true) and gets
            // the transition set. The four values are the enter, exit, pop-enter and pop-exit
            // animation resources.
            if (enableTransition)
            {
                fragmentTransaction = fragmentTransaction.SetCustomAnimations(
                    2130772051,
                    2130772052,
                    2130772008,
                    2130772009);
            }
            else if (enableAnimations)
            {
                fragmentTransaction = fragmentTransaction.SetCustomAnimations(
                    2130772004,
                    2130772006,
                    2130772003,
                    2130772007);
            }

            fragmentTransaction = fragmentTransaction
                .Replace(
                    Resource.Id.MainAppBody,
                    fragment,
                    fragmentTag);

            // The property pattern matches only a non-null BackstackName, and IsNullOrEmpty then
            // excludes "". So a tagged fragment with BackstackName "" still gets the unnamed entry
            // below.
            if (fragment is IFragmentTagged { BackstackName: { } backstackNameOfTaggedFragment } &&
                !string.IsNullOrEmpty(backstackNameOfTaggedFragment))
            {
                // Fragment specifies a name
                fragmentTransaction = fragmentTransaction.AddToBackStack(backstackNameOfTaggedFragment);
            }
            else
            {
                // Allow back navigation to this backstack entry, but don't set a name on it.
                fragmentTransaction = fragmentTransaction.AddToBackStack(null);
            }

            // Commit only schedules the transaction, so currentFragment points at the new fragment
            // before the fragment is attached.
            fragmentTransaction.Commit();
            this.currentFragment.SetTarget(fragment);
            this.ApplyWindowInsets(this.rootWindowInsets);
        }

        // When the fragment in the container implements IBackPressHandler it owns back handling
        // completely: the base is not called, so popping or finishing is up to that fragment.
        public override void OnBackPressed()
        {
            var currentFragment = this.SupportFragmentManager.FindFragmentById(Resource.Id.MainAppBody);

            if (currentFragment is IBackPressHandler backPressHandler)
            {
                backPressHandler.BackPressed();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The MAUI platform layer must be initialised with this activity before any of its
            // APIs, including the permission forwarding above, are used.
            Microsoft.Maui.ApplicationModel.Platform.Init(this, savedInstanceState);
            SetContentView(Resource.Layout.Main);

            this.RequestNotificationPermissionIfRequired();
            // Only logs a notification if the launch intent carries the relevant extra; it never
            // ends OnCreate early.
            this.HandleIntent(this.Intent);

            // Returns true only for a notification launch on a fresh start. An auth-flow link is
            // passed on as an auth result, but that case returns false, so OnCreate continues.
            if (this.HandleUrlDeepLinkWithCachedAuthData(this.Intent, savedInstanceState))
            {
                return;
            }

            // When the saved bundle holds a view state, the enum is rebuilt from its int and
            // OnCreate stops there, leaving the fragments that the base activity restored in
            // place.
            if (savedInstanceState != null)
            {
                // Restore the saved view state
                if (savedInstanceState.ContainsKey(ResourceStrings.GetString(22538)))
                {
                    this.fragmentViewState = (ViewState)savedInstanceState.GetInt(ResourceStrings.GetString(22538));
                    Android.Util.Log.Debug(ResourceStrings.GetString(22548), this.fragmentViewState.ToString());
                    return;
                }
            }

            // A recognised navigation target or notification key in the extras shows that screen
            // and skips startup navigation.
            if (this.HandleNavigationExtras(this.Intent?.Extras))
            {
                return;
            }

            // This returns true whenever savedInstanceState is non-null, so every step below runs
            // only on a fresh launch.
            if (this.RestartFragments(savedInstanceState))
            {
                return;
            }

            // When both keys are present the intent is routed like a deeplink, and the startup
            // lookup is not started.
            if (this.Intent?.Extras?.ContainsKey(ResourceStrings.GetString(22559)) == true
                && this.Intent?.Extras?.ContainsKey(ResourceStrings.GetString(22568)) == true)
            {
                this.HandleDeeplinkIntent(this.Intent);
                return;
            }

            // The lookup runs in the background, so the code below runs before any startup screen
            // is shown.
            this.StartStartupNavigation();

            if (!this.authFlowBrowser.Value.IsInAuthFlow)
            {
                return;
            }

            // The web view is brought back only when there is an intent, this is a fresh launch,
            // this activity is the task root and the intent carries the category from resource
            // 22576; in any other case OnCreate simply ends.
            if (this.Intent == null ||
                (savedInstanceState != null
                    || !this.IsTaskRoot
                    || !this.Intent.HasCategory(ResourceStrings.GetString(22576))))
            {
                return;
            }

            this.ReturnToWebViewActivity();
        }

        private void RequestNotificationPermissionIfRequired()
        {
            // Below API level 33 no runtime request is made.
            if ((int)Android.OS.Build.VERSION.SdkInt < 33)
            {
                return;
            }

            if (Android.Content.PM.Permission.Granted !=
                AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, ResourceStrings.GetString(22722)))
            {
                // Request permission from the user to enable notifications
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new[] { ResourceStrings.GetString(22722) }, 1001);
            }
        }

        protected override void OnPostCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Runs after OnCreate has set the content view, so MainAppBody can be found when the
            // insets listener is attached.
            this.SetupEdgeToEdgeContent();
        }

        protected override void OnPause()
        {
            // Sends an Outbound ActivityReference for this activity, which pairs with the Inbound
            // one sent in OnResume.
            this.messageBusSubscriber.Value.Send(new ActivityReference(this, MessageDirection.Outbound));
            // The back-stack handler is attached only while the activity is resumed, so back-stack
            // changes while paused do not recompute IsSignedIn. Pairing it with the += in OnResume
            // avoids attaching it twice.
            this.SupportFragmentManager.BackStackChanged -= this.OnBackStackChanged;
            base.OnPause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            this.messageBusSubscriber.Value.Send(new ActivityReference(this, MessageDirection.Inbound));
            this.SupportFragmentManager.BackStackChanged += this.OnBackStackChanged;
            // Checks on every resume whether notifications are enabled, since the user may have
            // changed this in system settings while away.
            this.CheckForNotificationsPermission();
        }

        protected override void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            if (this.fragmentViewState.HasValue)
            {
                // The enum is stored as its int and only when set. The base call follows so the
                // fragment state is saved in the same bundle.
                outState.PutInt(ResourceStrings.GetString(22706), (int)this.fragmentViewState);
            }

            base.OnSaveInstanceState(outState);
        }

        protected override void OnDestroy()
        {
            // The listener is detached from the view before the view and listener peers are
            // disposed, so the view holds no reference to a disposed listener.
            if (this.contentView != null)
            {
                ViewCompat.SetOnApplyWindowInsetsListener(this.contentView, null);
                this.contentView.Dispose();
                this.contentView = null;
            }

            this.rootWindowInsets?.Dispose();
            this.rootWindowInsets = null;

            this.onApplyWindowInsetsListener?.Dispose();
            this.onApplyWindowInsetsListener = null;

            // Cancelling stops a startup lookup that is still running from showing a screen after
            // its await, because of the token check in NavigateToStartupDestinationAsync.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource?.Dispose();
            this.cancellationTokenSource = null;

            base.OnDestroy();
        }

        // To get deeplink url/data
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // While an auth flow is in progress, a link whose host matches is sent back as the
            // auth result, and the intent does not become this.Intent.
            if (IsValidDeeplink(intent) &&
                this.authFlowBrowser.Value.IsInAuthFlow)
            {
                this.SendAuthResult(intent.DataString);
                return;
            }

            // Replacing this.Intent means later reads, such as HandleNavigationExtras and
            // RegisterNotification, see the new intent rather than the launch one.
            this.Intent = intent;
            this.HandleDeeplinkIntent(intent);

            if (this.authFlowBrowser.Value.IsInAuthFlow)
            {
                this.ReturnToWebViewActivity();
            }
        }

        // Null data yields false. The host check is an ordinal, case-sensitive string comparison
        // with resource 22929.
        private static bool IsValidDeeplink(Intent intent)
        {
            if (intent.Data == null)
            {
                return false;
            }

            return intent.Data.Host == ResourceStrings.GetString(22929);
        }

        private void ReturnToWebViewActivity()
        {
            var webViewIntent = new Intent(this, typeof(WebViewActivity));
            // ReorderToFront moves an existing WebViewActivity in the task to the front instead of
            // stacking a new instance on top.
            webViewIntent.AddFlags(ActivityFlags.ReorderToFront);
            this.StartActivity(webViewIntent);
        }

        // Routes a tagged intent. It logs notification extras, registers notification URLs, then
        // matches the fragment-tag extra against known routes, each with its own animation choice,
        // and passes the back-stack JSON extra to NavigateToFragment. A null intent or missing tag
        // ends it quietly, and an unmatched tag does nothing.
        private void HandleDeeplinkIntent(Intent intent)
        {
            if (intent == null)
            {
                return;
            }

            if (intent.Extras?.ContainsKey(ResourceStrings.GetString(22938)) == true)
            {
                // The log call runs on the thread pool and is not awaited, so routing carries on
                // right away.
                Task.Run(async () => await this.LogNotificationAsync(intent)).ConfigureAwait(false);
            }

            // For the notification action, the URL is handed to the click router. If the extra
            // from resource 23104 is non-empty, routing stops there and no fragment is shown.
            if (intent.Action == ResourceStrings.GetString(22949))
            {
                this.RegisterNotification(intent);

                if (!string.IsNullOrEmpty(intent.GetStringExtra(ResourceStrings.GetString(23104))))
                {
                    return;
                }
            }

            var fragmentTag = intent.GetStringExtra(ResourceStrings.GetString(23141));
            var backStackTags = intent.GetStringExtra(ResourceStrings.GetString(23149));

            if (fragmentTag == null)
            {
                return;
            }

            if (fragmentTag == ResourceStrings.GetString(23166))
            {
                // Runs off the UI thread. GetAndRemoveParameter takes the parameter out of the
                // intent so it is used only once, and ShowOnboardingAsync moves the fragment work
                // onto the UI thread itself.
                Task.Run(async () =>
                {
                    var parameter = this.parameterExtractor.Value.GetAndRemoveParameter(intent);
                    await this.ShowOnboardingAsync(parameter);
                });
            }
            else if (fragmentTag == ResourceStrings.GetString(23204))
            {
                this.ShowHomeScreen();
            }
            else if (fragmentTag == ResourceStrings.GetString(23286))
            {
                // RunOnUi runs synchronously on the calling thread. Here that is the UI thread,
                // because this method is reached from OnCreate and OnNewIntent.
                this.RunOnUi(() => this.GetAppropriateFragment<SetupFragment>(fragmentTag), fragmentTag);
            }
            else if (fragmentTag == ResourceStrings.GetString(26113))
            {
                // With an error reason the fragment is built with it; if the parameter is missing
                // or of another type, the plain constructor path is used.
                if (this.TryGetResult<OnboardingErrorViewModel.ErrorReason>(intent, out var errorReason))
                {
                    this.NavigateToFragment(() => this.CreateFragmentFromTag(fragmentTag, errorReason), fragmentTag, backStackTags, true, false);
                }
                else
                {
                    this.NavigateToFragment(() => this.CreateFragmentFromTag(fragmentTag), fragmentTag, backStackTags, true, false);
                }
            }
            else if (fragmentTag == ResourceStrings.GetString(26132))
            {
                // The boolean extra both reaches the fragment and turns animations off. For
                // example, true gives enableAnimations = false, and a missing extra defaults to
                // false, which gives an animated navigation.
                var flag = intent.GetBooleanExtra(ResourceStrings.GetString(24707), false);
                this.NavigateToFragment(() => this.CreateFragmentFromTag(fragmentTag, flag), fragmentTag, backStackTags, !flag, false);
            }
            else if (fragmentTag == ResourceStrings.GetString(25810))
            {
                // Without a ContentSource parameter nothing is shown for this tag.
                if (this.TryGetResult<ContentSource>(intent, out var stream))
                {
                    this.NavigateToFragment(() => this.CreateFragmentFromTag(fragmentTag, stream), fragmentTag, backStackTags, false, true);
                }
            }
            else if (fragmentTag == ResourceStrings.GetString(24695) || fragmentTag == ResourceStrings.GetString(26546))
            {
                var mode = intent.GetStringExtra(ResourceStrings.GetString(24725));
                // Only the mode string from resource 24748 counts as silent. A null or other mode
                // gives isSilent false, so the navigation is animated.
                var isSilent = !string.IsNullOrEmpty(mode) && mode == ResourceStrings.GetString(24748);
                this.NavigateToFragment(() => this.CreateFragmentFromTag(fragmentTag), fragmentTag, backStackTags, !isSilent, false);
            }
            else if (MatchesAny(fragmentTag, AnimatedRouteTagIds))
            {
                this.NavigateToFragment(() => this.CreateFragmentFromTag(fragmentTag), fragmentTag, backStackTags, true, true);
            }
            else if (MatchesAny(fragmentTag, StandardRouteTagIds))
            {
                this.NavigateToFragment(() => this.CreateFragmentFromTag(fragmentTag), fragmentTag, backStackTags, true, false);
            }
        }

        private static bool MatchesAny(string value, int[] stringIds)
        {
            // Each id is resolved on every call and the scan stops at the first match; an empty id
            // array never matches.
            return stringIds.Any(id => value == ResourceStrings.GetString(id));
        }

        private void HandleIntent(Intent intent)
        {
            // Only called from OnCreate with this.Intent, so the intent logged is the same one
            // checked.
            if (intent?.Extras?.ContainsKey(ResourceStrings.GetString(30258)) == true)
            {
                Task.Run(async () => await this.LogNotificationAsync(this.Intent)).ConfigureAwait(false);
            }
        }

        private bool HandleUrlDeepLinkWithCachedAuthData(Intent intent, Android.OS.Bundle savedInstanceState)
        {
            // This path applies only when a matching-host link arrives on a fresh start during an
            // auth flow. It sends the URL and returns false, so OnCreate's remaining steps still
            // run.
            if (IsValidDeeplink(intent) &&
                savedInstanceState == null &&
                this.authFlowBrowser.Value.IsInAuthFlow)
            {
                this.SendAuthResult(intent.DataString);
                return false;
            }

            // A launch with the notification action from resource 30269, with no saved state,
            // counts as a notification launch and makes OnCreate stop after registering it.
            var isNotificationLaunch = intent?.Action == ResourceStrings.GetString(30269) && savedInstanceState == null;

            if (isNotificationLaunch)
            {
                // showAlert is true only for this cold-start notification path.
                this.RegisterNotification(this.Intent, true);
            }

            return isNotificationLaunch;
        }

        private void SendAuthResult(string url)
        {
            // Publishes the URL as a successful outcome on the messenger, where the code running
            // the auth flow can pick it up.
            this.messageBusSubscriber.Value.Send(Outcome2.Success(url));
        }

        // With saved state the base activity has already recreated the fragments. Startup
        // navigation starts only if it recreated none, and true is returned in both cases so
        // OnCreate stops.
        private bool RestartFragments(Android.OS.Bundle savedInstanceState)
        {
            if (savedInstanceState == null)
            {
                return false;
            }

            var fragmentManager = this.SupportFragmentManager;
            if (fragmentManager?.Fragments?.Any() != true)
            {
                this.StartStartupNavigation();
            }

            return true;
        }

        // Maps the navigation target extra to one of four screens, shown as a new root through
        // RunOnUi. A target that matches none falls through to the notification key check, and
        // only a match on either returns true.
        private bool HandleNavigationExtras(Android.OS.Bundle extras)
        {
            if (extras == null)
            {
                return false;
            }

            if (extras.ContainsKey(ResourceStrings.GetString(30296)))
            {
                string target = extras.GetString(ResourceStrings.GetString(30296));

                if (target == ResourceStrings.GetString(30304))
                {
                    var home = this.GetAppropriateFragment<HomeFragment2>(target);
                    this.RunOnUi(() => home, home.FragmentTag);
                    return true;
                }

                if (target == ResourceStrings.GetString(30647))
                {
                    var login = this.GetAppropriateFragment<PopupScreenFragment>(target);
                    this.RunOnUi(() => login, login.FragmentTag);
                    return true;
                }

                if (target == ResourceStrings.GetString(30711))
                {
                    var residentialAddress = this.GetAppropriateFragment<ManageContactsFragment>(target);
                    this.RunOnUi(() => residentialAddress, residentialAddress.FragmentTag);
                    return true;
                }

                if (target == ResourceStrings.GetString(28688))
                {
                    var onboarding = this.GetAppropriateFragment<DigitalCardFragment>(target);
                    this.RunOnUi(() => onboarding, onboarding.FragmentTag);
                    return true;
                }
            }

            // The presence of this key alone marks a notification launch. Its URL is registered
            // from this.Intent and no screen is pushed here.
            if (extras.ContainsKey(ResourceStrings.GetString(28720)))
            {
                this.RegisterNotification(this.Intent);
                return true;
            }

            return false;
        }

        // The parameter is always removed from the intent, even when it is not a T. A null result
        // fails the type test, so value is default and false is returned.
        private bool TryGetResult<T>(Intent intent, out T value)
        {
            var result = this.parameterExtractor.Value.GetAndRemoveParameter(intent);
            if (result is T)
            {
                value = (T)result;
                return true;
            }

            value = default(T);
            return false;
        }

        private void StartStartupNavigation()
        {
            // Runs at most once per activity instance, because the source stays non-null after the
            // first start. It is also skipped once a view state is known, for example after
            // ShowHomeScreen.
            if (this.cancellationTokenSource != null ||
                this.fragmentViewState.HasValue)
            {
                return;
            }

            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            // The token is passed both to Task.Run, so a cancel before scheduling skips the work,
            // and to the lookup itself.
            Task.Run(() => this.NavigateToStartupDestinationAsync(this.cancellationTokenSource.Token), this.cancellationTokenSource.Token).ConfigureAwait(false);
        }

        // Runs on the thread pool and moves all fragment work onto the UI thread with
        // RunOnUiThread. A cancellation from the lookup or the check below is swallowed, so a
        // destroyed activity ends the task quietly.
        private async Task NavigateToStartupDestinationAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Navigate to the correct screen
                var destination = await this.startupRouter.Value.GetStartupDestinationAsync(cancellationToken);

                // Stops here if the activity was destroyed while the lookup was in progress, so no
                // screen is shown for a dead activity.
                cancellationToken.ThrowIfCancellationRequested();

                if (destination.Name == ResourceStrings.GetString(24485))
                {
                    await this.ShowOnboardingAsync(destination.Value);
                }
                else if (destination.Name == ResourceStrings.GetString(24527))
                {
                    var home = this.GetAppropriateFragment<HomeFragment2>(ResourceStrings.GetString(24527));
                    RunOnUiThread(() => this.RunOnUi(() => home, home.FragmentTag));

                    // The lock check comes after the home screen has been queued, so a requested
                    // lock is raised over home.
                    if (await this.appLockService.Value.IsLockedAsync())
                    {
                        this.appLockService.Value.RequestLockNow();
                    }
                }
                else
                {
                    // Any other destination name is used directly as a fragment tag.
                    // CreateFragmentFromTag runs inside the UI-thread callback, so its
                    // ArgumentException for an unknown name is raised there, outside this try.
                    RunOnUiThread(() =>
                    {
                        var fragment = this.CreateFragmentFromTag(destination.Name);
                        this.RunOnUi(() => fragment, destination.Name);
                    });
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        // Marks the session as signed in and shows home as the new root. The Secure window flag
        // blocks screenshots and hides the window content in the recents screen.
        private void ShowHomeScreen()
        {
            this.fragmentViewState = ViewState.Main;
            this.IsSignedIn = true;
            this.Window?.AddFlags(WindowManagerFlags.Secure);

            var home = this.GetAppropriateFragment<HomeFragment2>(ResourceStrings.GetString(25387));
            this.RunOnUi(() => home, home?.FragmentTag);
        }

        // The state and sign-in flag are set on the calling thread right away; building and
        // showing the fragment is posted to the UI thread. The method has no await, so its task is
        // already complete when it returns.
        private async Task ShowOnboardingAsync(object parameter)
        {
            this.fragmentViewState = ViewState.Onboarding;
            this.IsSignedIn = false;

            void ShowOnboardingAction()
            {
                var onboarding = this.GetAppropriateFragment<OnboardingFragment>(ResourceStrings.GetString(24437), parameter);
                this.RunOnUi(() => onboarding, onboarding.FragmentTag);
            }

            this.RunOnUiThread(ShowOnboardingAction);
        }

        private void RestoreBackStack(string backStackTags)
        {
            // An empty or null tag list leaves the current back stack untouched.
            if (string.IsNullOrEmpty(backStackTags))
            {
                return;
            }

            if (this.SupportFragmentManager.BackStackEntryCount > 0)
            {
                // A null name with the inclusive flag pops every entry, clearing the stack before
                // it is rebuilt.
                this.SupportFragmentManager.PopBackStack(null, AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive);
            }

            // The tags arrive as a JSON array of strings. A JSON null gives null, which becomes an
            // empty list. Malformed JSON makes Newtonsoft throw, and an unknown tag makes
            // CreateFragmentFromTag throw.
            var stack = JsonConvert.DeserializeObject<List<string>>(backStackTags);

            stack ??= new List<string>();

            // Tags are replayed in order. With ["A","B"], A replaces the container, then B
            // replaces it and is pushed, so back from the fragment NavigateToFragment adds next
            // returns to B.
            foreach (var tag in stack)
            {
                var fragmentTransaction = this.SupportFragmentManager.BeginTransaction();
                var fragmentFromTag = this.CreateFragmentFromTag(tag);
                fragmentTransaction.Replace(Resource.Id.MainAppBody, fragmentFromTag, tag);

                // A home fragment is never given a back-stack entry, so back navigation cannot pop
                // to a state before it.
                if (fragmentFromTag is HomeFragment2)
                {
                    fragmentTransaction = fragmentTransaction.DisallowAddToBackStack();
                }
                else
                {
                    fragmentTransaction = fragmentTransaction.AddToBackStack(null);
                }

                fragmentTransaction.CommitAllowingStateLoss();
            }
        }

        // Despite its name, it runs on the calling thread; callers off the UI thread wrap it in
        // RunOnUiThread. It removes an older instance of the same type under the tag, clears the
        // whole back stack and places the new fragment as a root with no back-stack entry.
        private void RunOnUi<TFragment>(Func<TFragment> fragmentFactory, string fragmentTag) where TFragment : AndroidX.Fragment.App.Fragment
        {
            var existingFragment = this.SupportFragmentManager.FindFragmentByTag(fragmentTag);

            if (existingFragment is TFragment)
            {
                this.SupportFragmentManager.BeginTransaction()
                    .Remove(existingFragment)
                    .CommitAllowingStateLoss();
            }

            if (this.SupportFragmentManager.BackStackEntryCount > 0)
            {
                this.SupportFragmentManager.PopBackStack(null, AndroidX.Fragment.App.FragmentManager.PopBackStackInclusive);
            }

            var fragment = fragmentFactory();
            if (fragment is IFragmentTagged taggedFragment)
            {
                // The root fragment's declared view state replaces the stored one, which affects
                // the startup guard and the next IsSignedIn computation.
                this.fragmentViewState = taggedFragment.FragmentViewState;
            }

            this.SupportFragmentManager
                .BeginTransaction()
                .Replace(Resource.Id.MainAppBody, fragment, fragmentTag)
                .DisallowAddToBackStack()
                .CommitAllowingStateLoss();

            this.currentFragment.SetTarget(fragment);
            this.ApplyWindowInsets(this.rootWindowInsets);
        }

        private void RegisterNotification(Intent intent, bool showAlert = false)
        {
            // The URL is built from the message id when one is present, otherwise from the
            // intent's data URI. For example, message id "42" gives the resource 25478 prefix
            // followed by "42".
            string messageId = intent.GetStringExtra(ResourceStrings.GetString(25445));

            var uri = !string.IsNullOrEmpty(messageId)
                ? ResourceStrings.GetString(25478) + messageId
                : intent.Data?.ToString();

            var offerId = intent.GetStringExtra(ResourceStrings.GetString(25499));

            if (!string.IsNullOrEmpty(offerId))
            {
                // The formatted offer id is appended to whichever URL was chosen. If uri is null
                // at this point, C# concatenation treats it as empty, so the result is just the
                // formatted offer id.
                uri += PhoneFormatter.Format(offerId);
            }

            if (string.IsNullOrEmpty(uri))
            {
                return;
            }

            // The returned task is not awaited, so URL processing continues after this method
            // returns.
            this.urlClickHandler.Value.ProcessUrlClickAsync(uri, showAlert);
        }

        private async Task LogNotificationAsync(Intent intent)
        {
            // Both extras may be missing, in which case the payload simply carries nulls.
            var correlationId = intent.GetStringExtra(ResourceStrings.GetString(22609));
            var categoryTag = intent.GetStringExtra(ResourceStrings.GetString(22624));

            var notificationData = new PushPayload
            {
                CorrelationId = correlationId,
                CategoryTag = categoryTag,
            };

            // Logged with the current UTC time and no cancellation, so the entry is still written
            // if the activity goes away.
            await this.statusHub.Value.LogToStatusHubAsync(notificationData, false, CancellationToken.None, DateTime.UtcNow);
        }

        private void CheckForNotificationsPermission()
        {
            // The enabled state is read on the calling thread, and only the save goes to the
            // thread pool.
            var areNotificationsEnabled = AndroidX.Core.App.NotificationManagerCompat.From(Android.App.Application.Context).AreNotificationsEnabled();

            Task.Run(async () =>
            {
                await FlagSync.SaveFlagAsync(areNotificationsEnabled, this.secureKeyStore.Value, this.analyticsTracker.Value);
            }).ConfigureAwait(false);
        }

        // Returns null when the tag maps to a different fragment type, and throws, via
        // CreateFragmentFromTag, when the tag is unknown.
        private TFragment GetAppropriateFragment<TFragment>(string fragmentTag, object vmParam = null)
            where TFragment : AndroidX.Fragment.App.Fragment
        {
            return this.CreateFragmentFromTag(fragmentTag, vmParam) as TFragment;
        }

        // A linear chain of string comparisons against resource strings where the first match
        // wins. A null tag, or a tag with no match, throws ArgumentException with the tag appended
        // to the message. Some tags produce the same type; for example, FeedbackFragment and
        // HistoryFragment are each returned for two tags.
        private AndroidX.Fragment.App.Fragment CreateFragmentFromTag(string fragmentTag, object vmParam = null)
        {
            if (fragmentTag != null)
            {
                if (fragmentTag == ResourceStrings.GetString(27689))
                {
                    return new HomeFragment2();
                }

                if (fragmentTag == ResourceStrings.GetString(25552))
                {
                    // The onboarding constructor is chosen by the parameter's runtime type: a
                    // bool, a BenefitType, or anything else including null.
                    switch (vmParam)
                    {
                        case bool isEnabled:
                            return new OnboardingFragment(isEnabled);

                        case BenefitType category:
                            return new OnboardingFragment(category);

                        default:
                            return new OnboardingFragment();
                    }
                }

                if (fragmentTag == ResourceStrings.GetString(25569))
                {
                    return new ProviderMapFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27669))
                {
                    return new CardPreferenceFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27874))
                {
                    return new CountryPhoneFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27859))
                {
                    return new BenefitsFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27934))
                {
                    return new FeedbackFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27735))
                {
                    return new ClaimsHistoryFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27900))
                {
                    return new PaymentOptionFragment2();
                }

                if (fragmentTag == ResourceStrings.GetString(27885))
                {
                    return new PaymentReviewFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27919))
                {
                    return new PinSetupFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27983))
                {
                    return new NearestCentreFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28026))
                {
                    return new ChatFragment();
                }

                // This tag matches only together with a ContentSource parameter. Without one the
                // chain continues and, unless another tag matches, ends in the ArgumentException.
                if (fragmentTag == ResourceStrings.GetString(27989) && vmParam is ContentSource stream)
                {
                    return new PdfViewerFragment(stream);
                }

                if (fragmentTag == ResourceStrings.GetString(28142))
                {
                    return new ViewCoverFragment2();
                }

                if (fragmentTag == ResourceStrings.GetString(28159))
                {
                    return new AuthErrorFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28121))
                {
                    return new CommPrefToggleFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28189))
                {
                    return new SectionsFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28248))
                {
                    return new GetStartedFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28216))
                {
                    return new PrivacyPolicyFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28232))
                {
                    return new PinFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28278))
                {
                    return new ContactDetailsFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28292))
                {
                    return new DigitalCardFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28371))
                {
                    return vmParam is OnboardingErrorViewModel.ErrorReason errorReason
                        ? new ContactOptionsFragment(errorReason)
                        : new ContactOptionsFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28329))
                {
                    return new ChangePinFragment2();
                }

                if (fragmentTag == ResourceStrings.GetString(28348))
                {
                    return vmParam is bool showHint
                        ? new MultiCardHintFragment(showHint)
                        : new MultiCardHintFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28314))
                {
                    return new CommunicationPreferencesFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28419))
                {
                    return new ManageContactsFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28390))
                {
                    return new CreditCardInputFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28527))
                {
                    return new DirectDebitFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28494))
                {
                    return new AddressEntryFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(26686))
                {
                    return new SetupFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(26669))
                {
                    return new GetStartedPage();
                }

                if (fragmentTag == ResourceStrings.GetString(27056))
                {
                    return new CommPrefOptionsFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27105))
                {
                    return new ClaimSummaryFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27276))
                {
                    return new ConnectedCareFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27945))
                {
                    return new HistoryFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27956))
                {
                    return new MembersFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28444))
                {
                    return new FeedbackFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28469))
                {
                    return new SettingsFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(28482))
                {
                    return new PopupScreenFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(26699))
                {
                    return new InboxFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(26701))
                {
                    return new HistoryFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27034))
                {
                    return new UpliftedPaymentFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27311))
                {
                    return new AccountManagementFragment();
                }

                if (fragmentTag == ResourceStrings.GetString(27335))
                {
                    return new SignInIntroFragment();
                }
            }

            throw new ArgumentException(ResourceStrings.GetString(27370) + fragmentTag);
        }

        private void OnBackStackChanged(object sender, EventArgs e)
        {
            // Runs only when the container holds a tagged fragment. It uses the last recorded
            // fragmentViewState, so a null state counts as signed in, because null equals neither
            // Login nor Onboarding.
            if (this.SupportFragmentManager.FindFragmentById(Resource.Id.MainAppBody) is IFragmentTagged)
            {
                this.IsSignedIn = this.fragmentViewState != ViewState.Login &&
                    this.fragmentViewState != ViewState.Onboarding;

                if (!IsSignedIn)
                {
                    // When not signed in, the service locator's HomeCoverViewModel is reset.
                    ServiceLocator.Current.Reset<HomeCoverViewModel>();
                }
            }
        }

        private void SetupEdgeToEdgeContent()
        {
            // If the layout has no MainAppBody frame, no insets listener is attached and insets
            // are never stored.
            this.contentView = this.FindViewById<FrameLayout>(Resource.Id.MainAppBody);
            if (this.contentView == null)
            {
                return;
            }

            // ??= keeps a single listener instance if this runs more than once.
            this.onApplyWindowInsetsListener ??= new WindowInsetsListener(this);

            ViewCompat.SetOnApplyWindowInsetsListener(this.contentView, this.onApplyWindowInsetsListener);
            // LayoutStable with LayoutFullscreen lets content draw behind the status bar, which is
            // why the container has to apply the insets itself.
            this.contentView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        private WindowInsetsCompat ApplyWindowInsets(WindowInsetsCompat insets)
        {
            // Insets are stored before the dispatch. If dispatching to MainAppBody brings equal
            // insets back into this method, they match the stored value and are not dispatched a
            // second time.
            if (!ObjectsCompat.Equals(this.rootWindowInsets, insets))
            {
                this.rootWindowInsets = insets;

                if (insets != null)
                {
                    Android.Views.View mainAppBody = this.FindViewById<FrameLayout>(Resource.Id.MainAppBody);
                    mainAppBody?.DispatchApplyWindowInsets(insets.ToWindowInsets());
                }
            }

            // Returns the insets it was given, unchanged, in every case.
            return insets;
        }

        private static AndroidX.Fragment.App.FragmentTransaction CreateFragmentTransaction(
            AndroidX.Fragment.App.FragmentTransaction transaction,
            Android.Views.View[] transitionElements)
        {
            // A null array leaves the transaction as it is. Within the array, null views and views
            // without a transition name are skipped.
            if (transitionElements == null)
            {
                return transaction;
            }

            for (var i = 0; i < transitionElements.Length; i++)
            {
                var transitionElement = transitionElements[i];
                var transitionName = transitionElement != null
                    ? ViewCompat.GetTransitionName(transitionElement)
                    : string.Empty;

                if (transitionElement != null &&
                    !string.IsNullOrEmpty(transitionName))
                {
                    transaction = transaction.AddSharedElement(transitionElement, transitionName);
                }
            }

            return transaction;
        }

        // Exposes the activity's permission request through IPermissionRequester. Results come
        // back through OnRequestPermissionsResult and the PermissionsRequested event.
        void IPermissionRequester.RequestPermissions(string[] permissions, int requestCode)
        {
            base.RequestPermissions(permissions, requestCode);
        }

        // A Java-side insets listener that forwards to the activity. It holds the activity weakly
        // so the view's listener does not keep the activity alive, and once the activity is gone
        // it returns the insets untouched.
        private class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<HostActivity> host;

            public WindowInsetsListener(HostActivity host)
            {
                this.host = new WeakReference<HostActivity>(host);
            }

            /// <summary>
            /// Leaves host null, which the null check in OnApplyWindowInsets handles by passing the
            /// insets through.
            /// </summary>
            public WindowInsetsListener(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            public WindowInsetsCompat OnApplyWindowInsets(Android.Views.View view, WindowInsetsCompat insets)
            {
                if (this.host == null || !this.host.TryGetTarget(out var activity))
                {
                    return insets;
                }

                return activity.ApplyWindowInsets(insets);
            }
        }
    }
}
