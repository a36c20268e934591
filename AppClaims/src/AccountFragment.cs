/*
 * Runs the account-management screen: it inflates its layout, wires the bottom bar's primary
 * action to account deletion and its secondary action to leaving the screen, and installs the
 * toolbar as the activity's action bar. OnResume and OnPause are a matched pair: one subscribes
 * the toolbar handler and makes part of the account text tappable, the other undoes both, so
 * repeated resume cycles never stack handlers. Every exit path (back press, toolbar arrow,
 * secondary button) goes through GotoHomeFragment, which runs the view model's back command, pops
 * the fragment stack and logs an analytics event.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Utility;

namespace App.Claims
{
    public class AccountFragment : BaseFragment<AccountManageViewModel>, IBackPressHandler
    {
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private TextView accountNameText;
        private BottomButtonBar bottomButtonBar;
        /// <summary>
        /// Resolved from the container only on first use, which happens in GotoHomeFragment, so
        /// creating the fragment does no container lookup.
        /// </summary>
        private readonly Lazy<IAnalyticsService> analytics;

        public AccountFragment()
        {
            this.analytics = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
        }

        public AccountFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this.analytics = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_my_account, container, false);
            this.toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(DroidConstants.NoCoverageDetailsToolbar);
            this.accountNameText = view?.FindViewById<TextView>(DroidConstants.AccountNameText);
            this.bottomButtonBar = view?.FindViewById<BottomButtonBar>(DroidConstants.MyAccountListView);
            // The click commands are attached only when the layout actually contains the bar.
            if (this.bottomButtonBar != null)
            {
                this.bottomButtonBar.PrimaryClick = new ActionCommand(this.OnDeleteAccountItemTapped, false);
                this.bottomButtonBar.SecondaryClick = new ActionCommand(this.GotoHomeFragment, false);
            }

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Assigned before calling base so the value is already set while the base method runs.
            this.ScreenName = StringTable2.Text057;
            base.OnActivityCreated(savedInstanceState);
            InitializeToolbar();
        }

        public override void OnResume()
        {
            base.OnResume();
            this.toolbar.NavigationClick += this.OnToolBarNavigationClicked;
            if (this.accountNameText != null)
            {
                // Turns part of the text into a tappable span that opens contact-us; OnPause
                // removes it again.
                SpannableTextExtensions.SetClickableText(this.accountNameText, 2131952134, Resource.Color.purple, this.OnContactUsTapped);
            }

            this.ViewModel.AppResumedCommand.Execute(null);
        }

        public override void OnPause()
        {
            this.toolbar.NavigationClick -= this.OnToolBarNavigationClicked;
            if (this.accountNameText != null)
            {
                SpannableTextExtensions.RemoveClickableSpans(this.accountNameText);
                // After the spans are stripped the view gets back a plain label, so the paused
                // screen holds no callback into this fragment.
                this.accountNameText.Text = GetString(Resource.String.MyAccount_SettingActionLabel);
            }

            base.OnPause();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            // Only the references are dropped here; ReleaseAndroidReferences uses null-conditional
            // disposal, so fields already cleared are skipped.
            this.accountNameText = null;
            this.bottomButtonBar = null;
            this.toolbar = null;
        }

        public void BackPressed()
        {
            this.GotoHomeFragment();
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                // Detaches this fragment's toolbar from the activity before the toolbar is
                // disposed.
                appCompatActivity.SetSupportActionBar(null);
            }

            this.toolbar?.Dispose();
            this.toolbar = null;
            this.accountNameText?.Dispose();
            this.accountNameText = null;
            this.bottomButtonBar?.Dispose();
            this.bottomButtonBar = null;
        }

        private void InitializeToolbar()
        {
            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                if (this.toolbar != null)
                {
                    this.toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_left);
                    this.toolbar.SetNavigationContentDescription(Resource.String.content_description_back_button);
                    this.toolbar.SetTitle(Resource.String.MyPlanDigitalCardSettingsFragment_Title);
                }

                // Runs even when no toolbar was found, in which case the support action bar is set
                // to null.
                appCompatActivity.SetSupportActionBar(this.toolbar);
            }
        }

        private void OnContactUsTapped()
            => this.ViewModel.ContactUsCommand.Execute(null);

        private void OnDeleteAccountItemTapped()
            => this.ViewModel.DeleteAccountCommand.Execute(null);

        private void OnToolBarNavigationClicked(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            this.GotoHomeFragment();
        }

        /// <summary>
        /// Shared by BackPressed, the toolbar navigation handler and the secondary bottom-bar
        /// button, so all three leave the screen the same way.
        /// </summary>
        private void GotoHomeFragment()
        {
            this.ViewModel.GoBackCommand.Execute(null);
            this.Activity?.SupportFragmentManager.PopBackStackImmediate();
            this.analytics.Value.LogEvent(StringTable.Text226, null, false, false, null);
        }
    }
}
