/*
 * Shows the result of a payment on an Android confirmation screen, driven by a view model that is
 * loaded from a payment details object. OnCreateView inflates the layout and caches its views,
 * AttachBindings links view model properties to text, content descriptions and visibility
 * handlers, and OnViewCreated loads the data from saved state or from the activity's Intent
 * through the parameter store. The same payment object is written to the saved-state bundle as
 * JSON and read back on recreation. OnResume and OnPause add and remove the clickable feedback
 * link, and ReleaseAndroidReferences disposes every cached view.
 */
using System;
using System.Linq.Expressions;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Autofac;
using Bravavel.Mobile.GarvaRel.Droid;
using Newtonsoft.Json;
using AndroidX.Core.Widget;
namespace App.Claims
{
    public class PaymentConfirmationFragment : BaseFragment<PaymentConfirmationViewModel>, IBackPressHandler
    {
        /// <summary>
        /// Bundle key shared by OnSaveInstanceState, which writes the JSON, and OnViewCreated,
        /// which reads it back.
        /// </summary>
        private const string PaymentConfirmationObject = "payment.confirmationobject";

        private AndroidX.AppCompat.Widget.Toolbar mToolbar;
        private ImageView mAFC_LOGO;
        private TextView mScreenPaymentStatus;
        private TextView mDirectDebitDate;
        private TextView mDueDate;
        private TextView mNextDirectDebitTitle_DD_Updated;
        private TextView mNextDirectDebitDate;
        private ImageView mCatchUpDDIcon;
        private TextView mCatchUpDDAmount;
        private TextView mFeedbackText;
        private BottomButtonBar mBackHome;
        private ImageView mBottonSecure;
        private View mDD_SecondTickView;
        private View mDueDateTickIcon;

        /// <summary>
        /// Resolved from the container on first access of Value, which happens only in
        /// OnViewCreated and only when the host is a MainActivity.
        /// </summary>
        private readonly Lazy<IParameterStore> _parameterStore;

        public PaymentConfirmationFragment()
        {
            _parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// JNI-handle constructor used by the Xamarin.Android runtime when it wraps an existing
        /// Java object; it sets up the same lazy store as the default constructor.
        /// </summary>
        public PaymentConfirmationFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _parameterStore = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        public void BackPressed()
        {
        }

        #region Object Bindings

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Each binding pairs a view model property with a view property or a handler; the
            // handlers run when the source changes and read several flags, so they see whatever
            // values the view model holds at that moment.
            this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.StatusMessage, () => mScreenPaymentStatus.Text, ListStyle.Third, null, null));
            this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty<bool>(this, () => ViewModel.HasCatchupPaymentEnabled, ListStyle.First, false, false).WhenSourceChanges(HandleDirectDebitDates));
            this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.DateProcessed, () => mDirectDebitDate.Text, ListStyle.First, null, null));
            this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty<bool>(this, () => ViewModel.HasCatchupPaymentError, ListStyle.First, false, false).WhenSourceChanges(HandleCatchupPaymentError));

            this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.NextDirectDebitDate, () => mNextDirectDebitDate.Text, ListStyle.First, null, null));
            this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.CatchupPaymentDetails, () => mCatchUpDDAmount.Text, ListStyle.First, null, null));
            this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.DirectDebitDetails, () => mDueDate.Text, ListStyle.First, null, null));
            // Same source as the line above, but a null value is turned into an empty string
            // before it reaches the content description.
            this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.DirectDebitDetails, () => mDueDate.ContentDescription, ListStyle.First, null, null).Convert(strInput => string.IsNullOrEmpty(strInput?.ToString()) ? string.Empty : strInput));

            this.RegisterBinding<bool, bool>(BindingExtensions.BindProperty<bool>(this, () => ViewModel.IsFromOneOffPaymentScreen, ListStyle.First, false, false).WhenSourceChanges(HandleNextDirectDebitDate));

            // The converter wraps the date in a localized sentence for screen readers; an empty or
            // null date gives an empty description.
            this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.NextDirectDebitDate, () => mDueDateTickIcon.ContentDescription, ListStyle.First, null, null).Convert(HandleDirectDexAmountConentDescription));
            this.RegisterBinding<string, string>(BindingExtensions.BindPropertyPair<string, string>(this, () => ViewModel.DateProcessed, () => mDD_SecondTickView.ContentDescription, ListStyle.First, null, null).Convert(HandleDirectDixConentDescription));
        }

        #endregion

        #region Override Methods       

        public override void OnResume()
        {
            base.OnResume();
            // Builds the feedback text with the link portion coloured and wired to
            // FeedbackCommand; OnPause removes the spans, so each resume adds them once.
            SpannableTextExtensions.ApplyColorResourceToText(mFeedbackText, GetString(Resource.String.afc_feedback_message), Resource.Color.hyperlink_colour, FeedbackCommand, GetString(Resource.String.afc_feedback_link));
        }

        public override void OnPause()
        {
            SpannableTextExtensions.RemoveClickableSpans(mFeedbackText);
            base.OnPause();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated without attaching to the container, as a fragment must, and the
            // views are cached before the toolbar is set up because InitializeToolbar uses
            // mToolbar.
            View view = inflater.Inflate(Resource.Layout.afc_payment_confirmation_screen_layout, container, false);
            InitializeViews(view);
            InitializeToolbar();
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Saved state is read only on recreation; an empty string or JSON that deserializes to
            // null leaves the view model as it is.
            if (savedInstanceState != null)
            {
                var paymentConfirmationData = savedInstanceState.GetString(PaymentConfirmationObject);

                if (!string.IsNullOrEmpty(paymentConfirmationData))
                {
                    var paymentConfirmationModel = JsonConvert.DeserializeObject<PaymentDetails6>(paymentConfirmationData);

                    if (paymentConfirmationModel != null)
                    {
                        ViewModel.LoadConfirmation(paymentConfirmationModel);
                    }
                }
            }

            if (mBackHome != null)
            {
                // Default wiring of the primary button; HandleCatchupPaymentError may replace it
                // with the one-off payment command.
                mBackHome.PrimaryClick = new ActionCommand(ConfirmationCommand, false);
            }

            // Outside a MainActivity, the method returns before the Intent parameter is read and
            // before the toolbar and analytics values are set.
            if (!(Activity is MainActivity mainActivity))
            {
                return;
            }

            // Runs after the saved-state restore, so a non-null parameter here is the one the view
            // model is left with.
            var activityParameter = _parameterStore.Value.GetAndRemoveParameter<PaymentDetails6>(Activity.Intent);

            if (activityParameter != null)
            {
                ViewModel.LoadConfirmation(activityParameter);
            }

            mainActivity.SetSupportActionBar(mToolbar);
            // Called again after the toolbar becomes the activity's action bar, so the fragment's
            // title and back-button description are the ones left on it.
            InitializeToolbar();

            // The analytics screen name is chosen from IsFromOneOffPaymentScreen as it stands
            // after loading, and is not updated if the flag changes later.
            ScreenName = ViewModel.IsFromOneOffPaymentScreen ? StringTable2.Text069 : StringTable2.Text076;
            ScreenParameters = ViewModel.AnalyticsContextData;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Stores the current payment model as JSON so OnViewCreated can rebuild the screen
            // from it after process or configuration recreation.
            outState.PutString(PaymentConfirmationObject, JsonConvert.SerializeObject(ViewModel.PaymentConfirmationModel));

            base.OnSaveInstanceState(outState);
        }

        protected override void ReleaseAndroidReferences()
        {
            mToolbar?.Dispose();
            mToolbar = null;

            mAFC_LOGO?.Dispose();
            mAFC_LOGO = null;

            mScreenPaymentStatus?.Dispose();
            mScreenPaymentStatus = null;

            mDirectDebitDate?.Dispose();
            mDirectDebitDate = null;

            mDueDate?.Dispose();
            mDueDate = null;

            mNextDirectDebitDate?.Dispose();
            mNextDirectDebitDate = null;

            mCatchUpDDIcon?.Dispose();
            mCatchUpDDIcon = null;

            mCatchUpDDAmount?.Dispose();
            mCatchUpDDAmount = null;

            mNextDirectDebitTitle_DD_Updated?.Dispose();
            mNextDirectDebitTitle_DD_Updated = null;

            mBottonSecure?.Dispose();
            mBottonSecure = null;

            // Clickable spans are removed before the text view is disposed, matching the cleanup
            // in OnPause.
            SpannableTextExtensions.RemoveClickableSpans(mFeedbackText);
            mFeedbackText?.Dispose();
            mFeedbackText = null;

            mDD_SecondTickView?.Dispose();
            mDD_SecondTickView = null;

            mDueDateTickIcon?.Dispose();
            mDueDateTickIcon = null;

            mBackHome?.Dispose();
            mBackHome = null;

            // Base cleanup runs last, after every field view has been disposed and cleared.
            base.ReleaseAndroidReferences();
        }

        #endregion

        #region Private Methods

        void InitializeToolbar()
        {
            mToolbar.SetNavigationContentDescription(Resource.String.accessibility_back_button);
            mToolbar.SetTitle(Resource.String.afc_confirmation_title);
        }

        void InitializeViews(View view)
        {
            // The null-conditional calls leave every field null if the view is null, and
            // FindViewById leaves a field null when its id is missing from the layout.
            mToolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            mAFC_LOGO = view?.FindViewById<ImageView>(Resource.Id.ImageAFC);
            mScreenPaymentStatus = view?.FindViewById<TextView>(Resource.Id.TextScreenPaymentStatus);
            mDirectDebitDate = view?.FindViewById<TextView>(Resource.Id.TextDirectDebitDate);
            mDueDate = view?.FindViewById<TextView>(Resource.Id.TextDueDate);
            mNextDirectDebitDate = view?.FindViewById<TextView>(Resource.Id.TextNextDirectDebitDate);
            mCatchUpDDIcon = view?.FindViewById<ImageView>(Resource.Id.ImageCatchUpDDIcon);
            mCatchUpDDAmount = view?.FindViewById<TextView>(Resource.Id.TextCatchUpDDAmount);
            mNextDirectDebitTitle_DD_Updated = view?.FindViewById<TextView>(Resource.Id.TextNextDirectDebitTitle);
            mFeedbackText = view?.FindViewById<TextView>(Resource.Id.TextContactUs);
            mBackHome = view?.FindViewById<BottomButtonBar>(Resource.Id.bottom_button_bar);
            mBottonSecure = view?.FindViewById<ImageView>(Resource.Id.ImageBottomSecure);
            mDD_SecondTickView = view?.FindViewById<View>(Resource.Id.DD_SecondTickView);
            mDueDateTickIcon = view?.FindViewById<View>(Resource.Id.DueDateTickIcon);
            // Both icons get the same navy tint; without a Context the tint is skipped and the
            // drawables keep their own colours.
            if (Context != null)
            {
                if (mCatchUpDDIcon != null)
                {
                    ImageViewCompat.SetImageTintList(mCatchUpDDIcon, Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.light_navy_blue_colour))));
                }

                if (mBottonSecure != null)
                {
                    ImageViewCompat.SetImageTintList(mBottonSecure, Android.Content.Res.ColorStateList.ValueOf(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(Context, Resource.Color.light_navy_blue_colour))));
                }
            }
        }

        void FeedbackCommand()
        {
            ViewModel.FeedbackCommand.Execute(null);
        }

        void ConfirmationCommand()
        {
            ViewModel.ConfirmationCommand.Execute(null);
        }

        void HandleDirectDebitDates()
        {
            // Example: with HasCatchupPaymentEnabled true, the catch-up icon and amount become
            // visible and the feedback text is hidden.
            mCatchUpDDIcon.Visibility = mCatchUpDDAmount.Visibility = ViewModel.HasCatchupPaymentEnabled ? ViewStates.Visible : ViewStates.Gone;
            // HandleNextDirectDebitDate uses the same expression, so the feedback text ends in the
            // same state whichever of the two bindings fires last.
            mFeedbackText.Visibility = ViewModel.IsFromOneOffPaymentScreen || ViewModel.HasCatchupPaymentEnabled ? ViewStates.Gone : ViewStates.Visible;
        }

        void HandleCatchupPaymentError()
        {
            Android.Graphics.Color primaryTextColor = default(Android.Graphics.Color);
            // The error layout applies only when catch-up is enabled, there is a catch-up error
            // and the button bar exists; there is no else branch, so once applied these changes
            // stay in place if the flags later clear.
            if (ViewModel.HasCatchupPaymentEnabled && ViewModel.HasCatchupPaymentError && mBackHome != null)
            {
                // The bar switches to two buttons: making a one-off payment becomes the primary
                // action and going home becomes the secondary one, replacing the single
                // confirmation action set in OnViewCreated.
                mBackHome.Style = Priority2.Low;
                mBackHome.PrimaryText = GetString(Resource.String.afc_make_one_off_payment);
                mBackHome.SecondaryText = GetString(Resource.String.afc_back_to_home);
                mBackHome.PrimaryClick = new ActionCommand(OneOffPaymentCommand, false);
                mBackHome.SecondaryClick = new ActionCommand(GoBackHomeCommand, false);
                mAFC_LOGO.SetImageDrawable(Context?.GetDrawable(Resource.Drawable.ic_warning_logo));
                mCatchUpDDIcon.SetImageDrawable(Context?.GetDrawable(Resource.Drawable.ic_warning_icon));
                if (Context != null)
                {
                    // The primary text colour replaces the navy tint set in InitializeViews, so
                    // the warning icon and amount text share one colour.
                    primaryTextColor = new Android.Graphics.Color(Context.GetColor(Resource.Color.primary_text));
                    mCatchUpDDAmount.SetTextColor(primaryTextColor);
                    ImageViewCompat.SetImageTintList(mCatchUpDDIcon, Android.Content.Res.ColorStateList.ValueOf(primaryTextColor));
                }
            }
        }

        void OneOffPaymentCommand()
        {
            ViewModel.OneOffPaymentCommand.Execute(null);
        }

        void GoBackHomeCommand()
        {
            ViewModel.GoBackHomeCommand.Execute(null);
        }

        string HandleDirectDixConentDescription(string strInput)
        {
            // An empty or null date returns an empty description instead of formatting the
            // resource string with a blank.
            if (!string.IsNullOrEmpty(strInput?.ToString()))
            {
                // Example: an input of "X" yields the direct_debit_date_content_description
                // resource with its first placeholder replaced by "X".
                return string.Format(GetString(Resource.String.direct_debit_date_content_description), strInput);
            }

            return string.Empty;
        }

        string HandleDirectDexAmountConentDescription(string strInput)
        {
            if (!string.IsNullOrEmpty(strInput?.ToString()))
            {
                return string.Format(GetString(Resource.String.next_direct_debit_content_description), strInput);
            }

            return string.Empty;
        }

        void HandleNextDirectDebitDate()
        {
            // Coming from the one-off payment screen hides both the next direct debit title and
            // date; otherwise both are shown.
            mNextDirectDebitTitle_DD_Updated.Visibility = mNextDirectDebitDate.Visibility = ViewModel.IsFromOneOffPaymentScreen ? ViewStates.Gone : ViewStates.Visible;
            mFeedbackText.Visibility = ViewModel.IsFromOneOffPaymentScreen || ViewModel.HasCatchupPaymentEnabled ? ViewStates.Gone : ViewStates.Visible;
        }

        #endregion
    }
}
