/*
 * Hosts one web page fragment at a time, chosen by a string extra on the launch intent or a new
 * intent: one value shows ResultPageFragment, another shows BrowsePageFragment, and any other
 * non-empty value throws. Each page replaces the container's content and is added to the back
 * stack; pages from OnNewIntent slide in with animations. The back button and the toolbar's close
 * icon both go through OnBackPressed, which pops a browse page or otherwise logs an analytics
 * event, brings MainActivity to the front and finishes. The window is marked secure, and the
 * toolbar is subscribed only between resume and pause.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// The activity is locked to portrait, and because orientation and keyboard changes are
    /// declared as handled, they do not recreate it; the soft keyboard starts hidden and the window
    /// resizes around it.
    /// </summary>
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize)]
    [ActivityLaunch(ActivityFlags.NewTask)]
    public class WebContentActivity : KeyboardAwareActivity2
    {
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        /// <summary>
        /// Resolved from the container when the instance is constructed, through either
        /// constructor.
        /// </summary>
        private IAnalyticsService analyticsService = ContainerBootstrap.Container.Resolve<IAnalyticsService>();

        public WebContentActivity()
        {
        }

        public WebContentActivity(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override void OnBackPressed()
        {
            // A browse page is popped immediately, revealing the previous back stack entry if
            // there is one; any other page leaves the activity.
            if (this.SupportFragmentManager.FindFragmentById(Resource.Id.mylearning_fragmentcontainer) is BrowsePageFragment)
            {
                this.SupportFragmentManager.PopBackStackImmediate();
            }
            else
            {
                this.analyticsService.LogEvent(StringTable.Text178, null, false, false, null);

                var intent = new Intent(this, typeof(MainActivity));
                // ReorderToFront brings a running MainActivity forward instead of creating another
                // one; this activity then finishes.
                intent.AddFlags(ActivityFlags.ReorderToFront);
                this.StartActivity(intent);
                this.Finish();
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (this.Window != null)
            {
                // The secure flag blocks screenshots and hides the window's content in the recent
                // apps list.
                this.Window.AddFlags(WindowManagerFlags.Secure);
            }

            Platform.Init(this, savedInstanceState);

            this.SetContentView(Resource.Layout.my_learning_layout);

            if (this.toolbar == null)
            {
                this.toolbar = this.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.mylearning_toolbar);
            }

            this.toolbar.SetTitle(2131952461);

            this.SetSupportActionBar(this.toolbar);
            this.toolbar.SetNavigationIcon(Resource.Drawable.close_white);
            this.toolbar.SetNavigationContentDescription(Resource.String.accessibility_close_button);

            // After recreation the fragment manager restores the fragments and back stack itself,
            // so handling the intent again would add a duplicate page.
            if (savedInstanceState == null)
            {
                this.HandleIntent(this.Intent, false);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The handler is added here and removed in OnPause, so it is attached once while the
            // activity is in the foreground.
            this.toolbar.NavigationClick += this.OnToolbarNavigationClick;
        }

        protected override void OnPause()
        {
            this.toolbar.NavigationClick -= this.OnToolbarNavigationClick;

            base.OnPause();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Only new intents animate. Intent is replaced afterwards, so a fragment created by
            // the pending transaction that reads Activity.Intent, as BrowsePageFragment does, sees
            // this intent.
            this.HandleIntent(intent, true);
            this.Intent = intent;
        }

        public override bool ReleaseInstance()
        {
            var toolbar = this.toolbar;

            if (toolbar != null)
            {
                toolbar.Dispose();
            }

            // Cleared after disposal so the field no longer refers to the released wrapper.
            this.toolbar = null;

            return base.ReleaseInstance();
        }

        private void HandleIntent(Intent intent, bool newIntent)
        {
            if (intent == null)
            {
                return;
            }

            string pageUrl = intent.GetStringExtra(StringTable3.Get(14338));
            // A missing or empty extra is ignored and leaves the current page in place.
            if (string.IsNullOrEmpty(pageUrl))
            {
                return;
            }

            if (pageUrl == StringTable3.Get(14362))
            {
                this.ShowPage<ResultPageFragment>(new ResultPageFragment(), pageUrl, newIntent);
            }
            else if (pageUrl == StringTable3.Get(14358))
            {
                this.ShowPage<BrowsePageFragment>(new BrowsePageFragment(), pageUrl, newIntent);
            }
            else
            {
                // Any other non-empty value is rejected, with the value appended to the message.
                throw new ArgumentException(StringTable3.Get(15353) + pageUrl);
            }
        }

        private void ShowPage<TFragment>(TFragment screen, string pageUrl, bool animatePageChange)
            where TFragment : AndroidX.Fragment.App.Fragment
        {
            var transaction = this.SupportFragmentManager.BeginTransaction();
            // The four animations are enter, exit, pop-enter and pop-exit: a new page slides in
            // from the right, and going back slides it out the other way.
            if (animatePageChange)
            {
                transaction = transaction.SetCustomAnimations(
                    Resource.Animation.slide_from_right,
                    Resource.Animation.slide_to_left,
                    Resource.Animation.slide_from_left,
                    Resource.Animation.slide_to_right);
            }

            // The page value also serves as the fragment's tag.
            transaction = transaction.Replace(Resource.Id.mylearning_fragmentcontainer, screen, pageUrl);

            // Each page is pushed without a name so that OnBackPressed can pop it.
            transaction = transaction.AddToBackStack(null);
            transaction.Commit();
        }

        private void OnToolbarNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            this.OnBackPressed();
        }
    }
}
