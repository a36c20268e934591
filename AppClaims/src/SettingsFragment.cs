/*
 * Hosts the settings screen: it inflates the layout, keeps references to the toolbar, version
 * label, list and five link buttons, and wires them to SettingsViewModel. OnCreateView must run
 * before OnActivityCreated, which binds each button to LinkTappedCommand with its own ViewState2
 * value. It also installs the toolbar as the activity's action bar and gives the list a
 * SettingsAdapter over ViewModel.Sections. OnResume and OnPause attach and detach the
 * back-navigation handler, with the view model reloaded on each resume, while
 * ReleaseAndroidReferences tears the views and adapter down.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public class SettingsFragment : FormFragment<SettingsViewModel>, IWizardButtonTitles, ITitleProvider
    {
        private Button buttonLegacyBankAccountDetails;
        private Button buttonLegacyGeneralInformation;
        private Button buttonLegacyProtectYourPrivacy;
        private Button buttonLegacyPrivateHealthInformation;
        private Button buttonLegacyManageCookies;
        private TextView textViewVersion;
        private Toolbar toolbar;
        private RecyclerView recyclerViewSettings;
        /// <summary>
        /// Created in OnActivityCreated and disposed in ReleaseAndroidReferences, where disposal
        /// also removes its view-model handlers.
        /// </summary>
        private SettingsAdapter adapter;

        public SettingsFragment()
        {
        }

        public SettingsFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text053;

            var view = inflater.Inflate(Resource.Layout.sac_settings_fragment, container, false);

            if (view == null)
            {
                // A null inflate result leaves every view field null, and later lifecycle methods
                // dereference some of them.
                return null;
            }

            toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            textViewVersion = view.FindViewById<TextView>(Resource.Id.textViewVersion);
            recyclerViewSettings = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewSettings);
            buttonLegacyBankAccountDetails = view.FindViewById<Button>(Resource.Id.buttonLegacyBankAccountDetails);
            buttonLegacyGeneralInformation = view.FindViewById<Button>(Resource.Id.buttonLegacyGeneralInformation);
            buttonLegacyProtectYourPrivacy = view.FindViewById<Button>(Resource.Id.buttonLegacyProtectYourPrivacy);
            buttonLegacyPrivateHealthInformation = view.FindViewById<Button>(Resource.Id.buttonLegacyPrivateHealthInformation);
            buttonLegacyManageCookies = view.FindViewById<Button>(Resource.Id.buttonLegacyManageCookies);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Bind legacy links
            BindingFactory.BindLinkToCommand(buttonLegacyBankAccountDetails, ViewModel.LinkTappedCommand, ViewState2.First);
            BindingFactory.BindLinkToCommand(buttonLegacyGeneralInformation, ViewModel.LinkTappedCommand, ViewState2.Second);
            BindingFactory.BindLinkToCommand(buttonLegacyProtectYourPrivacy, ViewModel.LinkTappedCommand, ViewState2.Third);
            BindingFactory.BindLinkToCommand(buttonLegacyPrivateHealthInformation, ViewModel.LinkTappedCommand, ViewState2.Fourth);
            BindingFactory.BindLinkToCommand(buttonLegacyManageCookies, ViewModel.LinkTappedCommand, ViewState2.Fifth);

            var parentActivity = Activity as AppCompatActivity;
            if (parentActivity != null)
            {
                parentActivity.Title = GetString(Resource.String.SacSDMShareSettings);
                // The toolbar becomes the support action bar before SupportActionBar is used for
                // the title flag; if the host is not an AppCompatActivity, all toolbar setup is
                // skipped.
                parentActivity.SetSupportActionBar(toolbar);

                // Null-conditional calls let setup continue when the layout has no toolbar view.
                toolbar?.SetNavigationIcon(Resource.Drawable.backward_navigation_Icon);
                toolbar?.SetNavigationContentDescription(Resource.String.settingsActionBarBackButtonDescription);
                toolbar?.SetCollapsible(false);
                parentActivity.SupportActionBar?.SetDisplayShowTitleEnabled(true);
            }

            // Sections is assigned once here; later updates reach the list through the adapter's
            // own PropertyChanged handling.
            adapter = new SettingsAdapter(ViewModel)
            {
                Sections = ViewModel.Sections
            };

            // A LinearLayoutManager lays out the section and row items as one vertical list.
            recyclerViewSettings.SetLayoutManager(new LinearLayoutManager(Activity));
            recyclerViewSettings.SetAdapter(adapter);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing on resume and removing on pause keeps one handler attached while the
            // screen is visible; this needs the toolbar found in OnCreateView.
            toolbar.NavigationClick += OnToolbarNavigationClick;
            // Reload runs on every resume, not only the first.
            ViewModel.Reload();
        }

        public override void OnPause()
        {
            toolbar.NavigationClick -= OnToolbarNavigationClick;
            base.OnPause();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            textViewVersion = null;
            buttonLegacyBankAccountDetails = null;
            buttonLegacyGeneralInformation = null;
            buttonLegacyProtectYourPrivacy = null;
            toolbar = null;
            recyclerViewSettings = null;
        }

        /// <summary>
        /// Both wizard button titles are empty strings for this screen.
        /// </summary>
        public string GetPreviousButtonTitle()
        {
            return string.Empty;
        }

        public string GetTitle()
        {
            // Same resource string as the activity title set in OnActivityCreated.
            return GetString(Resource.String.SacSDMShareSettings);
        }

        public string GetNextButtonTitle()
        {
            return string.Empty;
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // The layout manager is disposed and the adapter detached before the RecyclerView
            // itself is disposed, so the list holds neither when it goes.
            recyclerViewSettings?.GetLayoutManager()?.Dispose();
            recyclerViewSettings?.SetAdapter(null);

            recyclerViewSettings?.Dispose();
            recyclerViewSettings = null;

            // Disposing the adapter unsubscribes it from the view model's PropertyChanged and from
            // its own SelectionChanged.
            adapter?.Dispose();
            adapter = null;

            buttonLegacyBankAccountDetails?.Dispose();
            buttonLegacyBankAccountDetails = null;

            buttonLegacyProtectYourPrivacy?.Dispose();
            buttonLegacyProtectYourPrivacy = null;

            buttonLegacyGeneralInformation?.Dispose();
            buttonLegacyGeneralInformation = null;

            buttonLegacyPrivateHealthInformation?.Dispose();
            buttonLegacyPrivateHealthInformation = null;

            buttonLegacyManageCookies?.Dispose();
            buttonLegacyManageCookies = null;

            textViewVersion?.Dispose();
            textViewVersion = null;

            if (Activity is AppCompatActivity appCompatActivity)
            {
                // The action bar is cleared before the toolbar is disposed so the activity no
                // longer holds the toolbar as its action bar.
                appCompatActivity.SetSupportActionBar(null);
            }

            toolbar?.Dispose();
            toolbar = null;
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Pushes ViewModel.AppVersion into the version label found in OnCreateView.
            RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => ViewModel.AppVersion, () => textViewVersion.Text, ListStyle.Third, null, null));
        }

        protected override void OnFieldValidated(string propertyName, string value, bool fieldIsValid, ref bool shouldShowErrorBanner)
        {
        }

        /// <summary>
        /// The toolbar's back arrow acts like the system back button; nothing happens if the host
        /// is not an AppCompatActivity.
        /// </summary>
        private void OnToolbarNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            var activity = Activity as AppCompatActivity;
            activity?.OnBackPressed();
        }
    }
}
