/*
 * Shows the sign-in intro screen and toggles between its content and a status label according to
 * the view model's IsAuthLoading flag. OnCreateView sets the screen name and finds the views,
 * OnActivityCreated installs the toolbar and configures the action button, and the toolbar click
 * handler is attached only between OnResume and OnPause. A binding on IsAuthLoading calls
 * OnAuthLoadingChanged on each change, and the action button executes the view model's
 * ContinueCommand.
 */
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace App.Claims
{
    /// <summary>
    /// The View Class for the sign-in intro screen.
    /// </summary>
    public partial class SignInIntroFragment : ViewModelFragment2<DigitalIdentityViewModel>
    {
        /// <summary>
        /// Toolbar.
        /// </summary>
        private Toolbar? toolbar;

        /// <summary>
        /// Action button.
        /// </summary>
        private ActionButtonView? actionButton;

        /// <summary>
        /// Coordinator Layout.
        /// </summary>
        private CoordinatorLayout? layout;

        /// <summary>
        /// Status Label.
        /// </summary>
        private TextView? nrpStatusText;

        /// <summary>
        /// Initializes Constructor for <see cref="SignInIntroFragment"/> class.
        /// </summary>
        public SignInIntroFragment()
         : base()
        {
        }

        /// <summary>
        /// Initializes Constructor for <see cref="SignInIntroFragment"/> class.
        /// </summary>
        /// <param name="javaReference">JavaReference Object.</param>
        /// <param name="transfer">Transfer value.</param>
        public SignInIntroFragment(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
         : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        public override Android.Views.View? OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup? container, Android.OS.Bundle? savedInstanceState)
        {
            // Set before inflation, so the screen name is in place even if a view lookup below
            // yields null.
            ScreenName = StringTable.Text005;
            var view = inflater.Inflate(Resource.Layout.my_bravavel_feature_onboarding_onboarding, container, false);
            toolbar = view?.FindViewById<Toolbar>(Resource.Id.my_bravavel_feature_onboarding_toolbar);
            // Lookups yield null for a missing id, yet later methods use null-forgiving access, so
            // the layout must provide all four ids.
            actionButton = view?.FindViewById<ActionButtonView>(Resource.Id.nrp_my_bravavel_feature_onboarding_progressbar);
            layout = view?.FindViewById<CoordinatorLayout>(Resource.Id.onboarding_layout);
            nrpStatusText = view?.FindViewById<TextView>(Resource.Id.nrp_my_bravavel_feature_onboarding_error_text);
            return view;
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Android.OS.Bundle? savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The toolbar is installed as the action bar only when the host is a HostActivity.
            if (Activity is HostActivity activity)
            {
                toolbar?.SetNavigationIcon(Resource.Drawable.my_bravavel_feature_onboarding_nrp_ic_close_24dp);
                toolbar?.SetTitle(Resource.String.my_bravavel_feature_onboarding_title);
                activity.SetSupportActionBar(toolbar);
            }

            // Assigned here rather than in OnCreateView, so the button's type, text and command
            // are set once the activity exists; pressing it runs OnContinue.
            actionButton!.ButtonType = ReportType.Option1;
            actionButton.Text = GetString(Resource.String.an_login_onboarding_error_try_again);
            actionButton.Command = new ActionCommand(OnContinue, false);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Paired with the removal in OnPause so the handler is attached at most once while the
            // fragment is resumed.
            toolbar!.NavigationClick += OnNavigationClick;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            toolbar!.NavigationClick -= OnNavigationClick;
            base.OnPause();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            // Calls the base bindings first, then adds a binding that only observes the source and
            // reacts through OnAuthLoadingChanged, with false as both fallback values.
            base.AttachBindings();

            this.AddBinding(
                BindingFactory2.CreateBinding(
                    this,
                    () => ViewModel!.IsAuthLoading,
                    BindingMode.Default,
                    false,
                    false)
                .WhenSourceChanges(OnAuthLoadingChanged));
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // Detaches the toolbar from the action bar before disposing it, so the activity is not
            // left holding a disposed toolbar.
            if (Activity is HostActivity activity)
            {
                activity.SetSupportActionBar(default);
            }

            toolbar?.Dispose();
            toolbar = null;
            actionButton?.Dispose();
            actionButton = null;
            layout?.Dispose();
            layout = null;
            nrpStatusText?.Dispose();
            nrpStatusText = null;
            // The base release runs last here, after this class has disposed and nulled its own
            // view fields.
            base.ReleaseAndroidReferences();
        }

        private void OnContinue()
        {
            ViewModel!.ContinueCommand.Execute(null);
        }

        /// <summary>
        /// Relies on layout, actionButton and nrpStatusText having been found; it fails if the
        /// binding fires after they are released.
        /// </summary>
        private void OnAuthLoadingChanged()
        {
            // While authentication is loading, the content and button are hidden and only the
            // status text shows; when it finishes, the content and button return and the text is
            // hidden.
            if (ViewModel!.IsAuthLoading)
            {
                layout!.Visibility = ViewStates.Gone;
                actionButton!.Visibility = ViewStates.Gone;
                nrpStatusText!.Visibility = ViewStates.Visible;
            }
            else
            {
                layout!.Visibility = ViewStates.Visible;
                actionButton!.Visibility = ViewStates.Visible;
                nrpStatusText!.Visibility = ViewStates.Gone;
            }
        }
    }
}
