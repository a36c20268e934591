/*
 * Hides an activity's content behind a full-screen white cover view whenever the app may be
 * locked, and marks its window secure. SetContentView attaches the cover, hidden, on top of the
 * content. OnPause shows the cover when the user leaves, and OnResume keeps it up until the app
 * lock service reports the app unlocked or the screen counts as exempt. The shouldTriggerHome flag
 * is shared state: starting another activity or receiving a new intent clears it so in-app
 * navigation does not raise the cover, and each OnResume sets it back to true.
 */
namespace App.Claims
{
    using System;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.App;
    using Autofac;

    /// <summary>
    /// Defines the <see cref="PopupHostActivity" />.
    /// </summary>
    public abstract class PopupHostActivity : AppCompatActivity
    {
        /// <summary>
        /// Fixed id that FindOrCreateCoverView uses to find the cover again, so it must not clash
        /// with any id in a subclass layout.
        /// </summary>
        private const int CoverViewId = 5000;
        private readonly Lazy<IAppLockService> appLockService;
        /// <summary>
        /// True when the next pause should count as leaving the app and raise the cover.
        /// </summary>
        private bool shouldTriggerHome = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupHostActivity"/> class.
        /// </summary>
        protected PopupHostActivity()
        {
            // Resolution is deferred, so the container is first asked for the service when
            // OnResume checks exemptions.
            this.appLockService = new Lazy<IAppLockService>(() => ContainerBootstrap.Container.Resolve<IAppLockService>());
            this.shouldTriggerHome = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupHostActivity"/> class.
        /// </summary>
        /// <param name="handle">Java reference instance.</param>
        /// <param name="transfer">Upcall from Java.</param>
        protected PopupHostActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this.appLockService = new Lazy<IAppLockService>(() => ContainerBootstrap.Container.Resolve<IAppLockService>());
        }

        /// <inheritdoc/>
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var window = this.Window;
            if (window == null)
            {
                return;
            }

            // The secure flag keeps the window's content out of screenshots and off non-secure
            // displays.
            window.AddFlags(WindowManagerFlags.Secure);
        }

        /// <inheritdoc/>
        public override void StartActivity(Android.Content.Intent intent, Android.OS.Bundle options)
        {
            base.StartActivity(intent, options);

            // A null intent, component or class name yields null, and GetValueOrDefault turns that
            // into false, so the flag is cleared. A target whose class name contains
            // SettingsActivity leaves the flag true, so pausing for that screen still raises the
            // cover.
            var screen = intent?.Component?.ClassName?.Contains("SettingsActivity");
            if (screen.GetValueOrDefault())
            {
                return;
            }

            this.shouldTriggerHome = false;
        }

        /// <inheritdoc/>
        public override void StartActivityForResult(Android.Content.Intent intent, int requestCode, Android.OS.Bundle options)
        {
            base.StartActivityForResult(intent, requestCode, options);

            // Unlike StartActivity, every target clears the flag, settings screens included.
            this.shouldTriggerHome = false;
        }

        /// <summary>
        /// Hides the cover view when the current screen is exempt from the app lock.
        /// </summary>
        /// <returns>Whether the cover view was hidden.</returns>
        public bool TryDismissOverlay()
        {
            // Exemptions are checked only when the resolved service is an AppLockManager; with any
            // other implementation the lock check alone decides.
            if (this.appLockService.Value is AppLockManager appLockManager)
            {
                if (appLockManager.IsActivityIgnored(this) || appLockManager.IsFragmentIgnored(this) || this is ActivityHost)
                {
                    this.RemoveCloakView();
                    return true;
                }
            }

            return false;
        }

        /// <inheritdoc/>
        public override void SetContentView(int resId)
        {
            base.SetContentView(resId);
            this.SetUpCloakView();
        }

        /// <inheritdoc/>
        protected override async void OnResume()
        {
            base.OnResume();
            // Exempt screens skip both the cover and the lock query.
            if (this.TryDismissOverlay())
            {
                return;
            }

            // Covering here as well as in OnPause hides the content while the asynchronous lock
            // check runs. After in-app navigation the flag is false and the screen shows at once.
            if (this.shouldTriggerHome)
            {
                this.AddCloakView();
            }

            // Reset before awaiting, so the next pause again counts as leaving unless another
            // navigation clears the flag.
            this.shouldTriggerHome = true;

            // OnResume is async void, so the lifecycle caller continues before this completes and
            // the cover stays up until then.
            bool locked = await this.appLockService.Value.IsLockedAsync();

            // When the app is locked and the screen is not exempt, the cover stays visible.
            if (!locked || this.TryDismissOverlay())
            {
                this.RemoveCloakView();
            }
        }

        /// <inheritdoc/>
        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            // Cleared before the base call, so delivering a new intent to this activity does not
            // count as leaving the app.
            this.shouldTriggerHome = false;

            base.OnNewIntent(intent);
        }

        /// <inheritdoc/>
        protected override void OnPause()
        {
            // No cover when the pause comes from in-app navigation or the activity is finishing.
            if (!this.shouldTriggerHome
                || this.IsFinishing)
            {
                base.OnPause();
                return;
            }

            this.AddCloakView();
            base.OnPause();
        }

        private void AddCloakView()
        {
            var cloakAnnexView = this.FindOrCreateCoverView();
            var rootView = ActivityExtensions.GetContentView(this);
            if (rootView != null)
            {
                // Bringing the cover to the front keeps it above views added after SetUpCloakView.
                rootView.BringChildToFront(cloakAnnexView);
            }

            cloakAnnexView.Visibility = ViewStates.Visible;
        }

        private void RemoveCloakView()
        {
            this.FindOrCreateCoverView().Visibility = ViewStates.Gone;
        }

        private void SetUpCloakView()
        {
            var cloakAnnexView = this.FindOrCreateCoverView();
            ViewGroup root = ActivityExtensions.GetContentView(this);

            // A fresh cover has no parent, so it is added to the content root and hidden; one
            // already in the root is only moved to the top. When the root is null and the cover is
            // fresh, both sides are null and nothing happens.
            if (cloakAnnexView.Parent != root)
            {
                if (root != null)
                {
                    root.AddView(cloakAnnexView);
                }

                if (root != null)
                {
                    root.BringChildToFront(cloakAnnexView);
                }

                cloakAnnexView.Visibility = ViewStates.Gone;
                return;
            }

            if (root != null)
            {
                root.BringChildToFront(cloakAnnexView);
            }
        }

        private View FindOrCreateCoverView()
        {
            // When no view has the id, a new detached white FrameLayout is returned. Only
            // SetUpCloakView adds it to the hierarchy, so changing its visibility before then
            // shows nothing.
            var access = this.FindViewById<View>(CoverViewId);
            if (access != null)
            {
                return access;
            }

            View root = new FrameLayout(this);
            var lparams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            root.LayoutParameters = lparams;
            root.SetBackgroundResource(Resource.Color.white);

            root.Id = CoverViewId;

            return root;
        }
    }
}
