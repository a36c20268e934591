/*
 * Shows a payment review screen that lists either card or bank-account details, the recurring
 * frequency and optional catch-up or cover amounts, then passes the user's confirm, back, menu and
 * agreement-link actions to the view model's commands. OnCreateView inflates the layout and caches
 * its views in fields. OnViewCreated loads a PaymentDetails7 from saved state and then from the
 * activity intent, and OnSaveInstanceState writes the current model back as JSON under the same
 * key. AttachBindings ties view-model properties to label text and to accessibility content
 * descriptions, and change callbacks switch which row groups are visible. OnResume and OnPause are
 * paired, and ReleaseAndroidReferences disposes every cached view.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid;
using Newtonsoft.Json;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// The generic argument sets the type of ViewModel, which every binding, converter and handler
    /// below reads from.
    /// </summary>
    public class PaymentReviewFragment : BaseFragment<PaymentReviewViewModel>
    {
        private const string TrialPaymentScreenEvent = "payment.review";

        /// <summary>
        /// Toolbar found by master_footer_toolbar. OnViewCreated makes it the activity's support
        /// action bar, and its navigation click runs the back command.
        /// </summary>
        private Toolbar _footer;
        private TextView _lblAccountBsb;
        private TextView _lblAccountFirstName;
        private TextView _lblAccountName;
        private TextView _lblAccountNumber;
        private TextView _lblAccountNumberField;
        private TextView _lblBsb;
        private TextView _lblBsbField;
        private TextView _lblCardExpiryDate;
        private TextView _lblCardExpiryDateField;
        private TextView _lblCardHolderName;
        private TextView _lblCardHolderNameField;
        private TextView _lblCardNumber;
        private TextView _lblCardNumberField;
        private TextView _lblCardType;
        private TextView _lblCardTypeField;
        private TextView _lblCatchupPaymentDuration;
        private TextView _lblCatchupPaymentPriceField;
        private TextView _lblErrorMessage;
        private TextView _lblFrequency;
        private TextView _lblFrequencyField;
        private TextView _lblPaymentMethod;
        private TextView _lblPaymentMethodSubtitle;
        private TextView _lblReviewTitle;
        private TextView _lblTotalPrice;
        private TextView _lblTotalPriceField;
        private TextView _lblTotalPriceSecond;
        private TextView _lblTotalPriceFieldSecond;
        /// <summary>
        /// Row that is visible only while HasCatchupPayment is true. Its content description comes
        /// from OpenBracket.
        /// </summary>
        private View _paymentCatchupPaymentLine;
        /// <summary>
        /// The _plusIcon views get no bound text. They only receive accessibility content
        /// descriptions, which the converter methods at the end of the class build.
        /// </summary>
        private View _plusIconBsb;
        private View _plusIconCardExpityDate;
        private View _plusIconCardHolderName;
        private View _plusIconCardNumber;
        private View _plusIconCardType;
        private View _plusIconFisrtName;
        private View _plusIconFrequency;
        private View _plusIconMethodSubtitle;
        private View _plusIconNumber;
        private View _plusIconTotalPrice;
        private View _plusIconTotalPriceSecond;
        /// <summary>
        /// Bottom bar whose primary click confirms the review. Its icon, style and menu change with
        /// HasCatchupPayment.
        /// </summary>
        private BottomButtonBar _showOrderButton;
        /// <summary>
        /// The container lookup runs on the first read of Value in OnViewCreated, not during
        /// construction. Both constructors assign this field, so it is never null.
        /// </summary>
        private readonly Lazy<IParameterStore> frequencyWrapper;

        public PaymentReviewFragment() : base()
        {
            frequencyWrapper = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        /// <summary>
        /// Standard Xamarin.Android constructor for wrapping an existing Java object. It builds the
        /// same lazy lookup as the default constructor, so the field is set whichever way the
        /// fragment is created.
        /// </summary>
        public PaymentReviewFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            frequencyWrapper = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
        }

        public override void OnResume()
        {
            base.OnResume();

            // Starts the view model's direct-debit timer on a thread-pool thread so the call does
            // not hold up OnResume. OnPause disposes the timer, so it only runs while the screen
            // is resumed.
            System.Threading.Tasks.Task.Run(ViewModel.ScheduleDirectDebitTimerAsync);
            // Subscribed here and unsubscribed in OnPause. Keeping the two symmetric stops the
            // handler from being added twice across repeated resume cycles.
            _footer.NavigationClick += OnNavigationClick;

            // Existing spans are cleared before new text goes in, so repeated resumes do not stack
            // clickable spans on the same label.
            SpannableTextExtensions.RemoveClickableSpans(_lblErrorMessage);

            // A one-off payment gets the plain stored-card caption. Any other flow gets the
            // agreement text in the payment_review_link colour, with the link string passed last
            // and clicks wired to OnServiceLevelAgreementClicked.
            if (ViewModel.IsFromOneOffPaymentScreen)
            {
                ShowStoredCardCaption();
            }
            else
            {
                SpannableTextExtensions.ApplyColorResourceToText(
                    _lblErrorMessage,
                    GetString(Resource.String.PaymentReviewServiceLevelAgreement),
                    Resource.Color.payment_review_link,
                    OnServiceLevelAgreementClicked,
                    GetString(Resource.String.PaymentReviewServiceLevelAgreementLink));
            }
        }

        public override void OnPause()
        {
            // Undoes OnResume's work in turn: timer, navigation handler, then spans. The base call
            // comes last.
            ViewModel.DisposeScheduledTimer();

            _footer.NavigationClick -= OnNavigationClick;
            SpannableTextExtensions.RemoveClickableSpans(_lblErrorMessage);

            base.OnPause();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var root = inflater.Inflate(Resource.Layout.fragment_payment_review, container, false);
            // Views must be cached before SetupToolbar runs, because SetupToolbar dereferences
            // _footer.
            OnCreateViewSafe(root);
            SetupToolbar();

            return root;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Saved state is read first. The JSON written by OnSaveInstanceState is parsed back
            // into a PaymentDetails7, and an empty string or a null parse result leaves the view
            // model unchanged.
            if (savedInstanceState != null)
            {
                string json = savedInstanceState.GetString(PaymentReviewBoostrapper.PaymentReviewNextStepKey);

                if (!string.IsNullOrEmpty(json))
                {
                    PaymentDetails7 paymentNextStep = JsonConvert.DeserializeObject<PaymentDetails7>(json);

                    if (paymentNextStep != null)
                    {
                        ViewModel.LoadReviewModel(paymentNextStep);
                    }
                }
            }

            // FindViewById gives null when the layout lacks the id, so the primary command is only
            // set when the button exists.
            if (_showOrderButton != null)
            {
                _showOrderButton.PrimaryClick = new ActionCommand(OnTrialPaymentConfirmed, false);
            }

            // Everything below needs MainActivity. For any other host, the intent parameter,
            // action bar, toolbar setup and analytics name are all skipped.
            if (!(Activity is MainActivity activity))
            {
                return;
            }

            // The intent parameter is loaded after the saved state, so when it is present it
            // overrides the saved state. A null result keeps whatever the saved state loaded.
            PaymentDetails7 paymentNextStepViewModel = frequencyWrapper.Value.GetAndRemoveParameter<PaymentDetails7>(Activity.Intent);

            if (paymentNextStepViewModel != null)
            {
                ViewModel.LoadReviewModel(paymentNextStepViewModel);
            }

            // SetupToolbar runs again here so that icon, description and title are applied after
            // the toolbar has become the support action bar, not only in OnCreateView.
            activity.SetSupportActionBar(_footer);
            SetupToolbar();

            if (ViewModel.IsFromOneOffPaymentScreen)
            {
                // One-off payments choose between two screen names by payment method, Local versus
                // any other value. All other flows use a third name.
                ScreenName = ViewModel.PaymentMethod == ConfigSource.Local ? StringTable2.Text077 : StringTable2.Text080;
            }
            else
            {
                ScreenName = StringTable2.Text075;
            }

            ScreenParameters = ViewModel.AnalyticsContextData;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // Serialises the whole review model under the key that OnViewCreated reads, so a
            // recreated fragment can rebuild the same review. A null model serialises to the JSON
            // text null, which deserialises back to null and is then skipped.
            outState.PutString(PaymentReviewBoostrapper.PaymentReviewNextStepKey,
                               JsonConvert.SerializeObject(ViewModel.PaymentReviewModel));

            base.OnSaveInstanceState(outState);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Text bindings for the bank-account and card rows. Each one pairs a view-model
            // property with a label's Text.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountName, () => _lblAccountFirstName.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountNumber, () => _lblAccountNumberField.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountBsb, () => _lblBsbField.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountBankDetails, () => _lblAccountBsb.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CardholderName, () => _lblCardHolderNameField.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CardNumberMasked, () => _lblCardNumberField.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CardTypeText, () => _lblCardTypeField.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CardExpiryDate, () => _lblCardExpiryDateField.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.DirectDebitFrequencyText, () => _lblFrequencyField.Text, ListStyle.Third, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PaymentMethodSubtitle, () => _lblPaymentMethodSubtitle.Text, ListStyle.Third, null, null));

            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CatchupPaymentPriceText, () => _lblCatchupPaymentPriceField.Text, ListStyle.First, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.DirectDebitFrequencyText, () => _lblFrequencyField.Text, ListStyle.First, null, null));
            // The button's primary text follows PaymentButtonText, so the label can change without
            // touching the click command.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PaymentButtonText, () => _showOrderButton.PrimaryText, ListStyle.First, null, null));
            // These three bindings register change callbacks instead of text targets.
            // HasCatchupPayment drives the catch-up row and button, PaymentMethod swaps the card
            // and bank rows, and IsFromOneOffPaymentScreen changes the title and price rows.
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.HasCatchupPayment, ListStyle.First, false, false).WhenChanged(OnCatchupPaymentChanged));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.PaymentMethod, ListStyle.First, ConfigSource.Local, ConfigSource.Local).WhenChanged(OnPaymentMethodChanged));
            RegisterBinding(BindingExtensions.BindProperty(this, () => ViewModel.IsFromOneOffPaymentScreen, ListStyle.First, false, false).WhenChanged(OnOneOffPaymentScreenChanged));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PayToBeCoveredUntilText, () => _lblTotalPriceField.Text, ListStyle.First, null, null));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PayToBeCoveredUntilAmountText, () => _lblTotalPriceFieldSecond.Text, ListStyle.First, null, null));

            // Content-description bindings. Each converter below turns the bound value into a
            // spoken label, and null or empty input gives an empty description.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PayToBeCoveredUntilText, () => _plusIconTotalPrice.ContentDescription, ListStyle.First, null, null).WithConverter(Coverdetails));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PayToBeCoveredUntilAmountText, () => _plusIconTotalPriceSecond.ContentDescription, ListStyle.First, null, null).WithConverter(GetContentDescriptionAmount));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.PaymentMethodSubtitle, () => _plusIconMethodSubtitle.ContentDescription, ListStyle.First, null, null).WithConverter(GetAccessibilityLabelPaymentMethod));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountNumber, () => _plusIconNumber.ContentDescription, ListStyle.First, null, null).WithConverter(Number));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountName, () => _plusIconFisrtName.ContentDescription, ListStyle.First, null, null).WithConverter(NameAccount));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.AccountBsb, () => _plusIconBsb.ContentDescription, ListStyle.First, null, null).WithConverter(AccessibilityContentBankName));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.DirectDebitFrequencyText, () => _plusIconFrequency.ContentDescription, ListStyle.First, null, null).WithConverter(GetContentDescriptionFrequency));
            // The bound bool goes through OpenBracket, which reads the price and duration text
            // from the view model rather than from the bound value.
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.HasCatchupPayment, () => _paymentCatchupPaymentLine.ContentDescription, ListStyle.First, false, false).WithConverter(OpenBracket));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CardholderName, () => _plusIconCardHolderName.ContentDescription, ListStyle.First, null, null).WithConverter(CardHolderName));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CardNumberMasked, () => _plusIconCardNumber.ContentDescription, ListStyle.First, null, null).WithConverter(Cardnumber));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CardTypeText, () => _plusIconCardType.ContentDescription, ListStyle.First, null, null).WithConverter(AccessibilityLabelCardTypeView));
            RegisterBinding(BindingExtensions.BindPropertyPair(this, () => ViewModel.CardExpiryDate, () => _plusIconCardExpityDate.ContentDescription, ListStyle.First, null, null).WithConverter(ExpiryDate));
        }

        /// <summary>
        /// Each view is disposed and its field set to null, so the fragment no longer holds the
        /// Java views. The null-conditional calls let this run even when a lookup returned null or
        /// the method runs a second time.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            _footer?.Dispose();
            _footer = null;

            _lblReviewTitle?.Dispose();
            _lblReviewTitle = null;

            _lblPaymentMethod?.Dispose();
            _lblPaymentMethod = null;

            _lblPaymentMethodSubtitle?.Dispose();
            _lblPaymentMethodSubtitle = null;

            _lblTotalPrice?.Dispose();
            _lblTotalPrice = null;

            _lblTotalPriceSecond?.Dispose();
            _lblTotalPriceSecond = null;

            _lblTotalPriceField?.Dispose();
            _lblTotalPriceField = null;

            _lblTotalPriceFieldSecond?.Dispose();
            _lblTotalPriceFieldSecond = null;

            _plusIconTotalPrice?.Dispose();
            _plusIconTotalPrice = null;

            _plusIconTotalPriceSecond?.Dispose();
            _plusIconTotalPriceSecond = null;

            _lblAccountName?.Dispose();
            _lblAccountName = null;

            _lblAccountFirstName?.Dispose();
            _lblAccountFirstName = null;

            _lblAccountNumber?.Dispose();
            _lblAccountNumber = null;

            _lblAccountNumberField?.Dispose();
            _lblAccountNumberField = null;

            _lblBsb?.Dispose();
            _lblBsb = null;

            _lblBsbField?.Dispose();
            _lblBsbField = null;

            _lblAccountBsb?.Dispose();
            _lblAccountBsb = null;

            _lblCardHolderName?.Dispose();
            _lblCardHolderName = null;

            _lblCardHolderNameField?.Dispose();
            _lblCardHolderNameField = null;

            _lblCardNumber?.Dispose();
            _lblCardNumber = null;

            _lblCardNumberField?.Dispose();
            _lblCardNumberField = null;

            _lblCardType?.Dispose();
            _lblCardType = null;

            _lblCardTypeField?.Dispose();
            _lblCardTypeField = null;

            _lblCardExpiryDate?.Dispose();
            _lblCardExpiryDate = null;

            _lblCardExpiryDateField?.Dispose();
            _lblCardExpiryDateField = null;

            _lblFrequency?.Dispose();
            _lblFrequency = null;

            _lblFrequencyField?.Dispose();
            _lblFrequencyField = null;

            // Spans are cleared while the label still exists. After the next two lines the field
            // is null and the label can no longer be reached.
            if (_lblErrorMessage != null)
            {
                SpannableTextExtensions.RemoveClickableSpans(_lblErrorMessage);
            }

            _lblErrorMessage?.Dispose();
            _lblErrorMessage = null;

            _paymentCatchupPaymentLine?.Dispose();
            _paymentCatchupPaymentLine = null;

            _lblCatchupPaymentPriceField?.Dispose();
            _lblCatchupPaymentPriceField = null;

            _lblCatchupPaymentDuration?.Dispose();
            _lblCatchupPaymentDuration = null;

            _showOrderButton?.Dispose();
            _showOrderButton = null;

            _plusIconMethodSubtitle?.Dispose();
            _plusIconMethodSubtitle = null;

            _plusIconNumber?.Dispose();
            _plusIconNumber = null;

            _plusIconFisrtName?.Dispose();
            _plusIconFisrtName = null;

            _plusIconBsb?.Dispose();
            _plusIconBsb = null;

            _plusIconFrequency?.Dispose();
            _plusIconFrequency = null;

            _plusIconCardHolderName?.Dispose();
            _plusIconCardHolderName = null;

            _plusIconCardNumber?.Dispose();
            _plusIconCardNumber = null;

            _plusIconCardType?.Dispose();
            _plusIconCardType = null;

            _plusIconCardExpityDate?.Dispose();
            _plusIconCardExpityDate = null;

            // The base release runs last, after every field in this class has been cleared.
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Called from both OnCreateView and OnViewCreated. It needs _footer to be non-null, so
        /// OnCreateViewSafe must already have run.
        /// </summary>
        private void SetupToolbar()
        {
            _footer.SetNavigationIcon(Resource.Drawable.ic_arrow_back_white_24dp);
            _footer.SetNavigationContentDescription(Resource.String.abc_action_bar_up_description);
            _footer.SetTitle(Resource.String.PaymentReviewTitle);
        }

        /// <summary>
        /// A tap on the back arrow runs the view model's back command with a null argument.
        /// </summary>
        private void OnNavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
        {
            ViewModel.BackCommand.Execute(null);
        }

        /// <summary>
        /// Caches the views of the inflated layout. A null container leaves every field null, and a
        /// missing id gives null for that field only.
        /// </summary>
        private void OnCreateViewSafe(View container)
        {
            _footer = container?.FindViewById<Toolbar>(Resource.Id.master_footer_toolbar);
            _lblTotalPrice = container?.FindViewById<TextView>(Resource.Id.lblTotalPrice);
            _lblTotalPriceField = container?.FindViewById<TextView>(Resource.Id.lblTotalPriceField);
            _lblTotalPriceSecond = container?.FindViewById<TextView>(Resource.Id.lblTotalPriceSecond);
            _lblTotalPriceFieldSecond = container?.FindViewById<TextView>(Resource.Id.lblTotalPriceFieldSecond);
            _plusIconTotalPrice = container?.FindViewById<View>(Resource.Id.PlusIconTotalPrice);
            _plusIconTotalPriceSecond = container?.FindViewById<View>(Resource.Id.PlusIconTotalPriceSecond);
            _lblPaymentMethod = container?.FindViewById<TextView>(Resource.Id.lblPaymentMethod);
            _lblPaymentMethodSubtitle = container?.FindViewById<TextView>(Resource.Id.lblPaymentMethodSubtitle);
            _lblReviewTitle = container?.FindViewById<TextView>(Resource.Id.lblReviewTitle);
            _lblAccountName = container?.FindViewById<TextView>(Resource.Id.lblAccountName);
            _lblAccountFirstName = container?.FindViewById<TextView>(Resource.Id.lblAccountFirstName);
            _lblAccountNumber = container?.FindViewById<TextView>(Resource.Id.lblAccountNumber);
            _lblAccountNumberField = container?.FindViewById<TextView>(Resource.Id.lblAccountNumberField);
            _lblBsb = container?.FindViewById<TextView>(Resource.Id.lblBsb);
            _lblBsbField = container?.FindViewById<TextView>(Resource.Id.lblBsbField);
            _lblAccountBsb = container?.FindViewById<TextView>(Resource.Id.lblAccountBsb);
            _lblCardHolderName = container?.FindViewById<TextView>(Resource.Id.lblCardholderName);
            _lblCardHolderNameField = container?.FindViewById<TextView>(Resource.Id.lblCardHolderNameField);
            _lblCardNumber = container?.FindViewById<TextView>(Resource.Id.lblCardNumber);
            _lblCardNumberField = container?.FindViewById<TextView>(Resource.Id.lblCardNumberField);
            _lblCardType = container?.FindViewById<TextView>(Resource.Id.lblCardType);
            _lblCardTypeField = container?.FindViewById<TextView>(Resource.Id.lblCardTypeField);
            _lblCardExpiryDate = container?.FindViewById<TextView>(Resource.Id.lblCardExpiryDate);
            _lblCardExpiryDateField = container?.FindViewById<TextView>(Resource.Id.lblCardExpiryDateField);
            _lblFrequency = container?.FindViewById<TextView>(Resource.Id.lblFrequency);
            _lblFrequencyField = container?.FindViewById<TextView>(Resource.Id.lblFrequencyField);
            _lblErrorMessage = container?.FindViewById<TextView>(Resource.Id.error_message);
            _paymentCatchupPaymentLine = container?.FindViewById<View>(Resource.Id.review_payment_catchup_after_price);
            _lblCatchupPaymentPriceField = container?.FindViewById<TextView>(Resource.Id.lblCatchupPaymentPriceField);
            _lblCatchupPaymentDuration = container?.FindViewById<TextView>(Resource.Id.lblCatchupPaymentDuration);
            _showOrderButton = container?.FindViewById<BottomButtonBar>(Resource.Id.showOrderButton);
            _plusIconMethodSubtitle = container?.FindViewById<View>(Resource.Id.PlusIconMethodSubtitle);
            _plusIconNumber = container?.FindViewById<View>(Resource.Id.PlusIconNumber);
            _plusIconFisrtName = container?.FindViewById<View>(Resource.Id.PlusIconFisrtName);
            _plusIconBsb = container?.FindViewById<View>(Resource.Id.PlusIconBsb);
            _plusIconFrequency = container?.FindViewById<View>(Resource.Id.PlusIconFrequency);
            _plusIconCardHolderName = container?.FindViewById<View>(Resource.Id.PlusIconCardHolderName);
            _plusIconCardNumber = container?.FindViewById<View>(Resource.Id.PlusIconCardNumber);
            _plusIconCardType = container?.FindViewById<View>(Resource.Id.PlusIconCardType);
            _plusIconCardExpityDate = container?.FindViewById<View>(Resource.Id.PlusIconCardExpityDate);
        }

        /// <summary>
        /// Returns early until both catch-up views exist. With a catch-up payment, the row is shown
        /// and the button gets the breakdown icon, the highest style, the duration text and a menu
        /// of summary lines. Without one, the row is hidden and the button drops to the lowest
        /// style.
        /// </summary>
        private void OnCatchupPaymentChanged()
        {
            if (_paymentCatchupPaymentLine == null || _lblCatchupPaymentDuration == null)
            {
                return;
            }

            if (ViewModel.HasCatchupPayment)
            {
                _paymentCatchupPaymentLine.Visibility = ViewStates.Visible;
                // Context is null when the fragment is not attached, and the icon is then set to
                // null.
                _showOrderButton.IconDrawable = Context?.GetDrawable(Resource.Drawable.ic_payment_breakdown);
                _showOrderButton.Style = Priority2.Highest;
                _lblCatchupPaymentDuration.Text = ViewModel.CatchupPaymentDurationText;
                _showOrderButton.SetMenuItems(ViewModel.GetPaymentSummaryLines());
                // Menu selections go to OnMenuItemSelected, which passes the chosen item's title
                // to the view model.
                _showOrderButton.MenuItemSelected = new ActionCommandWithArg<IMenuItem>(OnMenuItemSelected, false);
                return;
            }

            _paymentCatchupPaymentLine.Visibility = ViewStates.Gone;
            _showOrderButton.Style = Priority2.Lowest;
        }

        /// <summary>
        /// Spans are removed first so the plain caption does not keep a clickable region from
        /// earlier agreement text.
        /// </summary>
        private void ShowStoredCardCaption()
        {
            SpannableTextExtensions.RemoveClickableSpans(_lblErrorMessage);
            _lblErrorMessage.Text = GetString(Resource.String.PaymentStoredCardCaptionFormatted);
        }

        /// <summary>
        /// The agreement link runs the view model's command with a null argument.
        /// </summary>
        private void OnServiceLevelAgreementClicked()
        {
            ViewModel.ServiceLevelAgreementCommand.Execute(null);
        }

        /// <summary>
        /// A null item is ignored. Otherwise the item's displayed title text is the command
        /// argument, so the view model identifies the choice by its title.
        /// </summary>
        private void OnMenuItemSelected(IMenuItem item)
        {
            if (item == null)
            {
                return;
            }

            ViewModel.SecondaryConfirmationCommand.Execute(item.TitleFormatted.ToString());
        }

        private void OnTrialPaymentConfirmed()
        {
            // Primary button handler. It always passes false to ReviewConfirmationCommand.
            ViewModel.ReviewConfirmationCommand.Execute(false);
        }

        /// <summary>
        /// Remote hides the bank-account rows and shows the card rows; Local hides the card rows
        /// and shows the bank-account rows, so switching method shows the matching group.
        /// </summary>
        private void OnPaymentMethodChanged()
        {
            // Any ConfigSource value other than Remote or Local falls through both branches and
            // leaves every row's visibility as it was.
            if (ViewModel.PaymentMethod == ConfigSource.Remote)
            {
                _lblCardHolderName.Visibility = ViewStates.Visible;
                _lblCardHolderNameField.Visibility = ViewStates.Visible;
                _lblCardNumber.Visibility = ViewStates.Visible;
                _lblCardNumberField.Visibility = ViewStates.Visible;
                _lblCardType.Visibility = ViewStates.Visible;
                _lblCardTypeField.Visibility = ViewStates.Visible;
                _lblCardExpiryDate.Visibility = ViewStates.Visible;
                _lblCardExpiryDateField.Visibility = ViewStates.Visible;
                _lblAccountName.Visibility = ViewStates.Gone;
                _lblAccountFirstName.Visibility = ViewStates.Gone;
                _lblAccountNumber.Visibility = ViewStates.Gone;
                _lblAccountNumberField.Visibility = ViewStates.Gone;
                _lblBsb.Visibility = ViewStates.Gone;
                _lblBsbField.Visibility = ViewStates.Gone;
                _lblAccountBsb.Visibility = ViewStates.Gone;
            }
            else if (ViewModel.PaymentMethod == ConfigSource.Local)
            {
                _lblAccountName.Visibility = ViewStates.Visible;
                _lblAccountFirstName.Visibility = ViewStates.Visible;
                _lblAccountNumber.Visibility = ViewStates.Visible;
                _lblAccountNumberField.Visibility = ViewStates.Visible;
                _lblBsb.Visibility = ViewStates.Visible;
                _lblBsbField.Visibility = ViewStates.Visible;
                _lblAccountBsb.Visibility = ViewStates.Visible;
                _lblCardHolderName.Visibility = ViewStates.Gone;
                _lblCardHolderNameField.Visibility = ViewStates.Gone;
                _lblCardNumber.Visibility = ViewStates.Gone;
                _lblCardNumberField.Visibility = ViewStates.Gone;
                _lblCardType.Visibility = ViewStates.Gone;
                _lblCardTypeField.Visibility = ViewStates.Gone;
                _lblCardExpiryDate.Visibility = ViewStates.Gone;
                _lblCardExpiryDateField.Visibility = ViewStates.Gone;
            }
        }

        private void OnOneOffPaymentScreenChanged()
        {
            // Acts only when the flag is true. It then retitles the review, shows the stored-card
            // caption, hides the frequency rows and shows both price rows.
            if (!ViewModel.IsFromOneOffPaymentScreen)
            {
                return;
            }

            _lblReviewTitle.Text = GetString(Resource.String.LabelPriceDetailsReview);
            ShowStoredCardCaption();
            _lblFrequencyField.Visibility = ViewStates.Gone;
            _lblFrequency.Visibility = ViewStates.Gone;
            _lblTotalPrice.Visibility = ViewStates.Visible;
            _lblTotalPriceField.Visibility = ViewStates.Visible;
            _lblTotalPriceSecond.Visibility = ViewStates.Visible;
            _lblTotalPriceFieldSecond.Visibility = ViewStates.Visible;

            // The cast expects the label to sit in a ConstraintLayout. If LayoutParameters is
            // null, the margin step is skipped.
            var layoutParams = (ConstraintLayout.LayoutParams)_lblPaymentMethod.LayoutParameters;

            if (layoutParams == null)
            {
                return;
            }

            // GetDimension returns pixels as a float, and the cast truncates, so 24.75 becomes 24.
            // Assigning LayoutParameters back makes the view apply the new top margin.
            layoutParams.TopMargin = (int)Resources.GetDimension(Resource.Dimension.payment_review_method_top_margin);
            _lblPaymentMethod.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// The converters from here on share one shape. A non-empty value gives the localised
        /// label, a comma, a space and the value, so a label and "**** 1234" give "label, ****
        /// 1234". Null or empty input gives an empty string.
        /// </summary>
        private string Cardnumber(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelCardNumberFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bound from CardholderName to _plusIconCardHolderName's description.
        /// </summary>
        private string CardHolderName(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelNameOnCardFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bound from CardTypeText to _plusIconCardType's description.
        /// </summary>
        private string AccessibilityLabelCardTypeView(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelCardTypeViewFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bound from CardExpiryDate to _plusIconCardExpityDate's description.
        /// </summary>
        private string ExpiryDate(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelExpiryDateFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bound from AccountName to _plusIconFisrtName's description.
        /// </summary>
        private string NameAccount(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelNameAccountMobileFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bound from AccountNumber to _plusIconNumber's description.
        /// </summary>
        private string Number(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessiblityLabelAccountNumberMobileFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Adds ViewModel.AccountBankDetails as a third part, read at conversion time. The
        /// description therefore shows the bank details as they were at the last AccountBsb change,
        /// not at later changes to AccountBankDetails alone.
        /// </summary>
        private string AccessibilityContentBankName(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelBankNameFormatted)}, {value}, {ViewModel.AccountBankDetails}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bound from PayToBeCoveredUntilText to _plusIconTotalPrice's description.
        /// </summary>
        private string Coverdetails(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelPriceCoveredUntilFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the truth of the bound value matters. False gives an empty string, and true joins
        /// CatchupPaymentPriceText and CatchupPaymentDurationText with a single space, both read
        /// when HasCatchupPayment changes.
        /// </summary>
        private string OpenBracket(bool value)
        {
            if (!value)
            {
                return string.Empty;
            }

            return $"{ViewModel.CatchupPaymentPriceText} {ViewModel.CatchupPaymentDurationText}";
        }

        /// <summary>
        /// Bound from DirectDebitFrequencyText to _plusIconFrequency's description.
        /// </summary>
        private string GetContentDescriptionFrequency(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelPaymentFrequencyFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bound from PaymentMethodSubtitle to _plusIconMethodSubtitle's description.
        /// </summary>
        private string GetAccessibilityLabelPaymentMethod(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelPaymentMethodTitleFormatted)}, {value}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Bound from PayToBeCoveredUntilAmountText to _plusIconTotalPriceSecond's description.
        /// </summary>
        private string GetContentDescriptionAmount(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return $"{GetString(Resource.String.AccessibilityLabelAmountPriceFormatted)}, {value}";
            }

            return string.Empty;
        }
    }
}
