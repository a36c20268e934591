/*
 * Shows a screen with a back-arrow toolbar, a continue button, and spinner and error views, and
 * hands the continue tap to the view model's ContinueCommand. Views are looked up in OnCreateView,
 * and the toolbar and button bar are set up in OnActivityCreated. The toolbar's navigation tap is
 * hooked only between OnResume and OnPause, where it triggers the activity's back handling. A
 * binding on ViewModel.IsAuthLoading switches which views are visible, and
 * ReleaseAndroidReferences disposes and clears every cached view.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims
{
    /// <summary>
    /// Provides UI for the auth case view.
    /// </summary>
    public partial class AuthStartFragment : BaseFragment<DigitalIdentityViewModel>
    {
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private BottomButtonBar bottomButtonBar;
        private CoordinatorLayout spinnerContainer;
        private TextView errorTextView;

        public AuthStartFragment()
        {
        }

        /// <summary>
        /// Used by the Android runtime when it builds a managed wrapper around an existing Java
        /// fragment object.
        /// </summary>
        public AuthStartFragment(nint javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ScreenName = StringTable2.Text005;
            // The layout is inflated without attaching it to the container, because the fragment
            // manager adds the returned view itself; the lookups below use ?. so a null inflate
            // result leaves every view field null.
            var rootView = inflater.Inflate(Resource.Layout.fragment_authentication_challenge, container, false);
            spinnerContainer = rootView?.FindViewById<CoordinatorLayout>(Resource.Id.spinner_container);
            toolbar = rootView?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            bottomButtonBar = rootView?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);
            errorTextView = rootView?.FindViewById<TextView>(Resource.Id.error_text);
            return rootView;
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The toolbar becomes the support action bar only when the host is MainActivity; in
            // any other activity it stays unconfigured, but the button bar below is still set up.
            if (Activity is MainActivity mainActivity)
            {
                if (toolbar != null)
                {
                    toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back);
                }

                if (toolbar != null)
                {
                    toolbar.SetTitle(Resource.String.a11y_back_authentication_start);
                }

                mainActivity.SetSupportActionBar(toolbar);
            }

            bottomButtonBar.Style = Priority2.Lowest;
            bottomButtonBar.PrimaryText = GetString(Resource.String.authentication_start_continue);
            // A tap on the primary button runs OnContinue, which hands off to the view model.
            bottomButtonBar.PrimaryClick = new ActionCommand(OnContinue, false);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // The handler is added here and removed in OnPause, so it is attached once per visible
            // period and does not stack up on repeated resumes.
            toolbar.NavigationClick += ToolbarClick;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            toolbar.NavigationClick -= ToolbarClick;
            base.OnPause();
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // Each view wrapper is disposed and its field cleared; the ?. checks let this run
            // again after the fields are already null.
            spinnerContainer?.Dispose();
            spinnerContainer = null;
            toolbar?.Dispose();
            toolbar = null;
            bottomButtonBar?.Dispose();
            bottomButtonBar = null;
            errorTextView?.Dispose();
            errorTextView = null;
            base.ReleaseAndroidReferences();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();
            // UpdateLoadingState runs whenever ViewModel.IsAuthLoading changes, so view visibility
            // follows the view model's loading flag.
            RegisterBinding(BindingFactory.CreateSourceBinding(this, () => ViewModel.IsAuthLoading, ListStyle.First, false, false)
                .OnChanged(UpdateLoadingState));
        }

        private void ToolbarClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // Routes the toolbar's navigation tap to the activity's normal back handling; nothing
            // happens if the fragment is detached and Activity is null.
            Activity?.OnBackPressed();
        }

        private void OnContinue()
        {
            ViewModel.ContinueCommand.Execute(null);
        }

        private void UpdateLoadingState()
        {
            if (ViewModel.IsAuthLoading)
            {
                spinnerContainer.Visibility = ViewStates.Gone;
                bottomButtonBar.Visibility = ViewStates.Gone;
                errorTextView.Visibility = ViewStates.Visible;
            }
            else
            {
                spinnerContainer.Visibility = ViewStates.Visible;
                bottomButtonBar.Visibility = ViewStates.Visible;
                errorTextView.Visibility = ViewStates.Gone;
            }
        }
    }
}
