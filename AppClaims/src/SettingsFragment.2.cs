/*
 * Hosts the settings screen around a SettingsViewModel. OnCreateView inflates the layout and
 * caches its views in fields, which OnActivityCreated then uses to bind five link buttons to
 * LinkTappedCommand, install the toolbar as action bar and attach a SettingsAdapter over the view
 * model's sections, so that order must hold. OnResume and OnPause pair the toolbar navigation
 * handler, and each resume reloads the settings. AttachBindings pushes AppVersion into its text
 * view. ReleaseAndroidReferences disposes the adapter, views and toolbar and clears their fields.
 */
using System;
using Android.Accessibilityservice;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Debug = System.Diagnostics.Debug;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public class SettingsFragment : ViewModelFragment<SettingsViewModel>, INavigationButtonTitles, ITitleProvider
    {
        /// <summary>
        /// View references found in OnCreateView and disposed and cleared in
        /// ReleaseAndroidReferences.
        /// </summary>
        private Button _newJourneyButton;
        private Button _preferenceCentreButton;
        private Button _termAndConditionsButton;
        private Button _privacyPolicyButton;
        private Button _logOutButton;
        private TextView _appVersion;
        private Toolbar _toolbar;
        private RecyclerView _recyclerView;
        private SettingsAdapter _settingsSectionRecyclerViewAdapter;

        public SettingsFragment(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public SettingsFragment()
        {
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.ScreenName = StringTable.Text054;
            var view = inflater.Inflate(2131558811, container, false);

            // Without an inflated view the method returns null before any field is set.
            if (view == null)
            {
                return null;
            }
            this._toolbar = view.FindViewById<Toolbar>(2131362017);
            this._appVersion = view.FindViewById<TextView>(2131363727);
            this._privacyPolicyButton = view.FindViewById<Button>(2131363737);
            this._newJourneyButton = view.FindViewById<Button>(2131363753);
            this._termAndConditionsButton = view.FindViewById<Button>(2131363748);
            this._logOutButton = view.FindViewById<Button>(2131363729);
            this._preferenceCentreButton = view.FindViewById<Button>(2131363728);

            this._recyclerView = view.FindViewById<RecyclerView>(2131363739);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // All five buttons run the same command, and only the SettingsLink argument tells the
            // view model which link was tapped.
            BindingFactory2.SetCommand(this._newJourneyButton, this.ViewModel.LinkTappedCommand, SettingsLink.NewJourney);
            BindingFactory2.SetCommand(this._preferenceCentreButton, this.ViewModel.LinkTappedCommand, SettingsLink.PreferenceCentre);
            BindingFactory2.SetCommand(this._termAndConditionsButton, this.ViewModel.LinkTappedCommand, SettingsLink.TermsAndConditions);
            BindingFactory2.SetCommand(this._privacyPolicyButton, this.ViewModel.LinkTappedCommand, SettingsLink.PrivacyPolicy);
            BindingFactory2.SetCommand(this._logOutButton, this.ViewModel.LinkTappedCommand, SettingsLink.LogOut);
            // Toolbar and title setup happen only when the host is an AppCompatActivity. The title
            // uses the same resource that GetTitle returns.
            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                appCompatActivity.Title = this.GetString(2131953544);
                appCompatActivity.SetSupportActionBar(this._toolbar);
                this._toolbar?.SetNavigationIcon(2131231066);
                this._toolbar?.SetNavigationContentDescription(2131951714);
                this._toolbar?.SetCollapsible(false);
                appCompatActivity.SupportActionBar?.SetDisplayShowTitleEnabled(true);
            }

            // The adapter gets the view model's own Sections collection, plus the view model
            // itself so it can follow property changes and run the tap command.
            this._settingsSectionRecyclerViewAdapter = new SettingsAdapter(this.ViewModel)
            {
                Sections = this.ViewModel.Sections
            };
            this._recyclerView.SetAdapter(this._settingsSectionRecyclerViewAdapter);
            this._recyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in OnPause keeps a single handler attached while
            // the fragment is resumed, so repeated resumes do not stack handlers.
            this._toolbar.NavigationClick += this.OnCloseButtonClick;
            // Settings are reloaded every time the screen returns to the foreground.
            this.ViewModel.ReloadSettings();
        }

        public override void OnPause()
        {
            this._toolbar.NavigationClick -= this.OnCloseButtonClick;
            base.OnPause();
        }

        /// <summary>
        /// Clears references to views that belonged to the destroyed view hierarchy.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();
            this._toolbar = null;
            this._preferenceCentreButton = null;
            this._newJourneyButton = null;
            this._termAndConditionsButton = null;
            this._appVersion = null;
            this._recyclerView = null;
        }

        /// <inheritdoc/>
        public string GetPreviousButtonTitle()
        {
            return string.Empty;
        }

        /// <inheritdoc/>
        public string GetTitle()
        {
            return this.GetString(2131953544);
        }

        /// <inheritdoc/>
        public string GetNextButtonTitle()
        {
            return string.Empty;
        }

        /// <summary>
        /// Order matters here. The adapter is detached from the RecyclerView before either is
        /// disposed, and the activity's support action bar is cleared before the toolbar it points
        /// to is disposed.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            this._recyclerView?.GetLayoutManager()?.Dispose();
            this._recyclerView?.SetAdapter(null);
            this._recyclerView?.Dispose();
            this._recyclerView = null;
            // Disposing the adapter also removes its PropertyChanged and SelectionChanged
            // subscriptions.
            this._settingsSectionRecyclerViewAdapter?.Dispose();
            this._settingsSectionRecyclerViewAdapter = null;
            this._newJourneyButton?.Dispose();
            this._newJourneyButton = null;
            this._preferenceCentreButton?.Dispose();
            this._preferenceCentreButton = null;
            this._privacyPolicyButton?.Dispose();
            this._privacyPolicyButton = null;
            this._termAndConditionsButton?.Dispose();
            this._termAndConditionsButton = null;
            this._logOutButton?.Dispose();
            this._logOutButton = null;
            this._appVersion?.Dispose();
            this._appVersion = null;
            if (this.Activity is AppCompatActivity appCompatActivity)
            {
                appCompatActivity.SetSupportActionBar(null);
            }

            this._toolbar?.Dispose();
            this._toolbar = null;
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // One-way binding, so AppVersion changes are written into the version text view and
            // edits to the view never flow back.
            this.AddBinding(BindingFactory2.CreateBinding(this, () => this.ViewModel.AppVersion, () => this._appVersion.Text, BindingMode.OneWay, null, null));
        }

        /// <inheritdoc/>
        protected override void OnFieldValidated(string propertyName, string errorMessage, bool hideErrorView, ref bool valueChanged)
        {
        }

        /// <summary>
        /// The toolbar navigation icon acts as a back press on the host activity, and nothing
        /// happens if the host is not an AppCompatActivity.
        /// </summary>
        private void OnCloseButtonClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            var activity = this.Activity as AppCompatActivity;
            activity?.OnBackPressed();
        }
    }
}
