/*
 * Hosts a credit card entry web view and passes its results to the view model. On first creation
 * the origin flag is read once from a parameter store keyed by the activity's intent; after a
 * restore it comes from the saved bundle instead. That flag picks the screen name. Web view events
 * are subscribed in OnResume and removed in OnPause. An accepted token or a handled error closes
 * the page by popping the back stack.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// A fragment hosting the credit card entry web page.
    /// </summary>
    public class CreditCardInputFragment : BaseFragment<CreditCardInputViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// Bundle key that carries the origin flag across state saves, so a restored fragment does
        /// not read the parameter store again.
        /// </summary>
        private const string IsFromOneOffScreenKey = "creditcard.input.isfromoneoffscreen";

        /// <summary>
        /// Resolved from the container only on first use, which happens in OnViewCreated when there
        /// is no saved state.
        /// </summary>
        private readonly Lazy<IParameterStore> parameterStoreLazy;
        private CreditCardWebView? creditCardWebView;
        private Toolbar? toolbar;

        public CreditCardInputFragment()
        {
            parameterStoreLazy = new Lazy<IParameterStore>(() =>
            ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// Runtime constructor for a Java peer; it sets up the same lazy store as the default
        /// constructor.
        /// </summary>
        public CreditCardInputFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            parameterStoreLazy = new Lazy<IParameterStore>(() =>
            ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            // attachToRoot is false because the fragment manager attaches the returned view
            // itself.
            var view = inflater.Inflate(Resource.Layout.credit_card_input_screen, container, false);
            // Both lookups leave their fields null when inflation yields no view, and later
            // members check for that.
            toolbar = view?.FindViewById<Toolbar>(Resource.Id.credit_card_input_toolbar);
            creditCardWebView = view?.FindViewById<CreditCardWebView>(Resource.Id.credit_card_input_web_view);
            return view;
        }

        public override void OnPause()
        {
            if (creditCardWebView is not null)
            {
                // Removing the handlers here keeps subscriptions balanced: each resume adds them
                // once, so without this a second resume would raise each event twice.
                creditCardWebView.ErrorOccurred -= OnErrorReceived;
                creditCardWebView.TokenReceived -= OnTokenReceived;
            }

            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            // With no web view found, no events are subscribed.
            if (creditCardWebView is null)
            {
                return;
            }

            creditCardWebView.ErrorOccurred += OnErrorReceived;
            creditCardWebView.TokenReceived += OnTokenReceived;
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            if (savedInstanceState is not null)
            {
                // Saved state wins, because GetAndRemoveParameter consumed the stored value on
                // first creation and would not return it again after a rotation.
                ViewModel.IsFromOneOffScreen = savedInstanceState.GetBoolean(IsFromOneOffScreenKey);
            }
            else if (parameterStoreLazy.Value.GetAndRemoveParameter(Activity.Intent) is bool isFromOneOffScreen)
            {
                // If the stored parameter is missing or not a bool, the flag keeps the view
                // model's current value.
                ViewModel.IsFromOneOffScreen = isFromOneOffScreen;
            }

            // Under any other host activity, both the toolbar setup and the screen name below are
            // skipped.
            if (Activity is not MainActivity mainActivity)
            {
                return;
            }

            mainActivity.SetSupportActionBar(toolbar);
            toolbar.SetNavigationIcon(Resource.Drawable.ic_back_arrow);
            toolbar.SetNavigationContentDescription(Resource.String.accessibility_back);
            toolbar.SetTitle(Resource.String.credit_card_input_title);

            // The flag chooses between two screen name strings.
            ScreenName = ViewModel.IsFromOneOffScreen ? StringTable2.Text079 : StringTable2.Text078;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Written here so the branch in OnViewCreated can restore it.
            outState.PutBoolean(IsFromOneOffScreenKey, ViewModel.IsFromOneOffScreen);
            base.OnSaveInstanceState(outState);
        }

        public void OnClick(View? v)
        {
            Activity?.SupportFragmentManager.PopBackStack();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Binds the view model's PageUrl to the web view's Url property.
            this.RegisterBinding<Uri, Uri>(BindingExtensions.BindPropertyPair<Uri, Uri>(this, () => ViewModel.PageUrl, () => creditCardWebView.Url, ListStyle.Third, null, null));
        }

        protected override void ReleaseAndroidReferences()
        {
            if (creditCardWebView is not null)
            {
                // Each reference is disposed and nulled so the fragment holds no native views
                // after release.
                creditCardWebView.Dispose();
            }

            creditCardWebView = null;

            if (toolbar is not null)
            {
                toolbar.Dispose();
            }

            toolbar = null;

            base.ReleaseAndroidReferences();
        }

        private void OnErrorReceived(object? sender, string message)
        {
            // ClosePage is the callback, so the page closes once the view model has handled the
            // error.
            ViewModel.HandleError(null, message, ClosePage);
        }

        private void OnTokenReceived(object? sender, string token)
        {
            // The page pops only when the view model accepts the token; on false it stays open.
            if (ViewModel.ProcessCreditCardInput(token))
            {
                Activity?.SupportFragmentManager.PopBackStack();
            }
        }

        private void ClosePage()
        {
            Activity?.SupportFragmentManager.PopBackStack();
        }
    }
}
