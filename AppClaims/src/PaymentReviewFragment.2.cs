/*
 * Runs the payment review screen for a prepared payment. It inflates the layout, caches every
 * control in fields, and binds view model text to those controls and to accessibility content
 * descriptions. Source-only bindings hide card or bank rows, show or hide the catch-up block, and
 * switch to the one-off layout. OnCreateView must run before anything that uses the fields.
 * OnViewCreated applies the review model from saved state and then from the intent. OnResume and
 * OnPause pair the refresh timer, the back handler and the agreement link, and
 * ReleaseAndroidReferences disposes every cached view and clears its field.
 */
using System;
using System.Threading.Tasks;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;

using Autofac;

using Newtonsoft.Json;

using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    public class PaymentReviewFragment : ViewModelFragment2<PaymentReviewViewModel>
    {
        /// <summary>
        /// Not used in this class; it is kept as a fixed alias for the review page.
        /// </summary>
        private const string PaymentReviewPageNameAlias = "payment.review";
        /// <summary>
        /// Every control field below is filled by InitializeViewControls from the inflated view and
        /// nulled by ReleaseAndroidReferences. They are therefore only usable between view creation
        /// and release, and the many ! dereferences assume that window.
        /// </summary>
        private Toolbar? paymentReviewToolbar;
        private TextView? paymentReviewPaymentMethodLabel;
        private TextView? paymentReviewPaymentMethod;
        private TextView? paymentReviewSubtitle;
        private TextView? paymentReviewPayToBeCoveredUntilTitle;
        private TextView? paymentReviewPayToBeCoveredUntilValue;
        private TextView? paymentReviewPayToBeCoveredUntilAmountTitle;
        private TextView? paymentReviewPayToBeCoveredUntilAmountValue;
        private TextView? paymentReviewAccountNameLabel;
        private TextView? paymentReviewAccountName;
        private TextView? paymentReviewAccountNumberLabel;
        private TextView? paymentReviewAccountNumber;
        private TextView? paymentReviewBsbLabel;
        private TextView? paymentReviewBsb;
        private TextView? paymentReviewAccountBankDetails;
        private TextView? paymentReviewCardholderLabel;
        private TextView? paymentReviewCardholderName;
        private TextView? paymentReviewCardNumberLabel;
        private TextView? paymentReviewCardNumberMasked;
        private TextView? paymentReviewCardTypeLabel;
        private TextView? paymentReviewCardTypeText;
        private TextView? paymentReviewExpiryDateLabel;
        private TextView? paymentReviewExpiryDate;
        private TextView? paymentReviewPaymentFrequencyLabel;
        private TextView? paymentReviewPaymentFrequency;
        private TextView? paymentReviewAgreement;
        /// <summary>
        /// This container wraps the catch-up price and duration rows. It is shown or hidden as a
        /// whole by UpdateCatchupPaymentLayout.
        /// </summary>
        private View? catchupPaymentDetailLayout;
        private TextView? paymentReviewCatchupPaymentPrice;
        private TextView? paymentReviewCatchupPaymentDuration;
        private ActionButtonView? paymentReviewConfirmButtonAgree;
        /// <summary>
        /// The bottom-border views carry no text of their own. They receive a content description
        /// built by the LongPressReadOut converters, so a screen reader can announce a whole row at
        /// once.
        /// </summary>
        private View? paymentReviewPaymentMethodBottomBorder;
        private View? paymentReviewAccountNumberBottomBorder;
        private View? paymentReviewAccountNameBottomBorder;
        private View? paymentReviewBsbBottomBorder;
        private View? paymentReviewDirectDebitFrequencyBottomBorder;
        private View? paymentReviewPayToBeCoveredUntilBottomBorder;
        private View? paymentReviewPayToBeCoveredUntilAmountBottomBorder;
        private View? paymentReviewCardholderNameBottomBorder;
        private View? paymentReviewCardNumberBottomBorder;
        private View? paymentReviewCardTypeBottomBorder;
        private View? paymentReviewCardExpiryBottomBorder;
        /// <summary>
        /// The extractor is resolved lazily, on the first access to Value, which happens in
        /// OnViewCreated. ContainerSetup.Container must be set by then, or the ! dereference throws
        /// a NullReferenceException.
        /// </summary>
        private readonly Lazy<IParameterExtractor> parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerSetup.Container!.Resolve<IParameterExtractor>());

        /// <summary>
        /// The parameterless constructor lets the platform recreate the fragment.
        /// </summary>
        public PaymentReviewFragment()
        {
        }

        /// <summary>
        /// The handle constructor is used when a managed wrapper must be rebuilt around an existing
        /// Java object. It only forwards to the base class.
        /// </summary>
        public PaymentReviewFragment(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Starts work that must stop in OnPause. This covers the refresh timer, the toolbar back
        /// handler and the clickable agreement link.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // The timer is started fire-and-forget on the thread pool, and its task is discarded.
            // OnPause cancels it through CancelRefreshTimer, so every resume starts a fresh timer.
            _ = Task.Run(ViewModel!.StartRefreshTimerAsync);
            // Subscribed here and unsubscribed in OnPause, so repeated resume and pause cycles
            // keep a single handler attached.
            paymentReviewToolbar!.NavigationClick += OnNavigateBack;
            // Existing spans are cleared first so that each resume starts from plain text. This
            // keeps links from stacking when SetClickableText runs again.
            TextSpanExtensions.ClearClickableSpans(paymentReviewAgreement!);

            // The one-off flow shows the agreement as plain text with no link. Every other flow
            // makes the service-agreement link text clickable in the link colour, and a click runs
            // OnServiceLevelAgreementClicked.
            if (ViewModel!.IsFromOneOffPaymentScreen)
            {
                ShowPlainAgreementText();
            }
            else
            {
                TextSpanExtensions.SetClickableText(
                    paymentReviewAgreement!,
                    GetString(Resource.String.PaymentReview_ServiceAgreementText),
                    Resource.Color.LinkColor,
                    OnServiceLevelAgreementClicked,
                    GetString(Resource.String.PaymentReview_ServiceAgreementLink));
            }
        }

        /// <summary>
        /// Undoes OnResume in reverse. The timer is cancelled, the back handler is removed and the
        /// link spans are dropped, all before the base pause runs.
        /// </summary>
        public override void OnPause()
        {
            ViewModel!.CancelRefreshTimer();
            paymentReviewToolbar!.NavigationClick -= OnNavigateBack;
            TextSpanExtensions.ClearClickableSpans(paymentReviewAgreement!);
            base.OnPause();
        }

        /// <summary>
        /// Inflates without attaching to the container, because attaching is the fragment manager's
        /// job. The controls are then cached so that the toolbar and later lifecycle steps can use
        /// the fields.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.PaymentReviewView, container, false);
            InitializeViewControls(view);
            // The toolbar is styled here once. It is styled again in OnViewCreated after it
            // becomes the activity's support action bar.
            InitializePaymentReviewToolbar();
            return view;
        }

        /// <summary>
        /// The review model is applied in two stages. Saved state is applied first, and intent data
        /// second, so data found in the intent replaces what was restored.
        /// </summary>
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // savedInstanceState is null on a first creation. After recreation it holds the JSON
            // written by OnSaveInstanceState under the same key.
            if (savedInstanceState != null)
            {
                string? viewModelStateSerialized = savedInstanceState.GetString(Constants.SavedPaymentsReviewInstantState);
                // A missing or empty string is skipped. So is JSON that deserializes to null, such
                // as the literal null written when PaymentReviewModel was null. In those cases the
                // view model keeps its current state.
                if (!string.IsNullOrEmpty(viewModelStateSerialized))
                {
                    PaymentDetails4? viewModelState = JsonConvert.DeserializeObject<PaymentDetails4>(viewModelStateSerialized);
                    if (viewModelState != null)
                    {
                        ViewModel!.ApplyReviewModel(viewModelState);
                    }
                }
            }

            // The button may be absent from the layout, so its command is only wired when the
            // lookup found it.
            if (paymentReviewConfirmButtonAgree != null)
            {
                paymentReviewConfirmButtonAgree.ClickCommand = new ActionCommand(OnConfirmationAgreeButtonClicked, false);
            }

            // Any other host activity gets no intent data, no support action bar and no analytics
            // names. The review then shows only whatever saved state supplied.
            if (Activity is not HostActivity hostActivity)
            {
                return;
            }
            // The payment details are read from the activity's intent through
            // GetAndRemoveParameter and applied only when present.
            var paymentReviewScreenData = parameterExtractor.Value.GetAndRemoveParameter<PaymentDetails4>(Activity!.Intent);
            if (paymentReviewScreenData != null)
            {
                ViewModel!.ApplyReviewModel(paymentReviewScreenData);
            }
            hostActivity.SetSupportActionBar(paymentReviewToolbar);
            // The navigation icon, its description and the title are reapplied once the toolbar is
            // the support action bar.
            InitializePaymentReviewToolbar();
            // Picks the analytics screen name. In the one-off flow, PaymentMethod equal to
            // FlowStep.Option1 gives Text078 and any other method gives Text081. Every other flow
            // gives Text076.
            if (ViewModel!.IsFromOneOffPaymentScreen)
            {
                AnalyticsScreenName = ViewModel.PaymentMethod != FlowStep.Option1 ? StringTable.Text081 : StringTable.Text078;
            }
            else
            {
                AnalyticsScreenName = StringTable.Text076;
            }
            AnalyticsContextData = ViewModel.AnalyticsContextData;
        }

        /// <summary>
        /// Stores the current review model as JSON under the key that OnViewCreated reads back.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(Constants.SavedPaymentsReviewInstantState, JsonConvert.SerializeObject(ViewModel!.PaymentReviewModel));
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// OneTime bindings copy bank and card values into their text views once. OneWay bindings
        /// keep following changes. Three source-only bindings run callbacks instead of setting a
        /// target: HasCatchupPayment runs UpdateCatchupPaymentLayout, PaymentMethod runs
        /// HidePaymentDetailsBasedOnPaymentMethod, and IsFromOneOffPaymentScreen runs UpdateLayout.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.AccountName, () => paymentReviewAccountName!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.AccountNumber, () => paymentReviewAccountNumber!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.AccountBsb, () => paymentReviewBsb!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.AccountBankDetails, () => paymentReviewAccountBankDetails!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CardholderName, () => paymentReviewCardholderName!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CardNumberMasked, () => paymentReviewCardNumberMasked!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CardTypeText, () => paymentReviewCardTypeText!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CardExpiryDate, () => paymentReviewExpiryDate!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.DirectDebitFrequencyText, () => paymentReviewPaymentFrequency!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.PaymentMethodSubtitle, () => paymentReviewPaymentMethod!.Text, BindingMode.OneTime, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CatchupPaymentPriceText, () => paymentReviewCatchupPaymentPrice!.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.DirectDebitFrequencyText, () => paymentReviewPaymentFrequency!.Text, BindingMode.OneWay, null, null));
            // The confirm button's title follows PaymentButtonText through this OneWay binding.
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.PaymentButtonText, () => paymentReviewConfirmButtonAgree!.Title, BindingMode.OneWay, null, null));
            // These callbacks read the view model directly rather than the bound value. Each one
            // needs the control fields that OnCreateView filled.
            this.AddBinding(BindingFactory.CreateForSource<bool>(this, () => ViewModel!.HasCatchupPayment, BindingMode.OneWay, false, false).WhenSourceChanges(UpdateCatchupPaymentLayout));
            this.AddBinding(BindingFactory.CreateForSource<FlowStep>(this, () => ViewModel!.PaymentMethod, BindingMode.OneWay, FlowStep.Option1, FlowStep.Option1).WhenSourceChanges(HidePaymentDetailsBasedOnPaymentMethod));
            this.AddBinding(BindingFactory.CreateForSource<bool>(this, () => ViewModel!.IsFromOneOffPaymentScreen, BindingMode.OneWay, false, false).WhenSourceChanges(UpdateLayout));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.PayToBeCoveredUntilText, () => paymentReviewPayToBeCoveredUntilValue!.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.PayToBeCoveredUntilAmountText, () => paymentReviewPayToBeCoveredUntilAmountValue!.Text, BindingMode.OneWay, null, null));
            // From here on, each binding turns a view model value into an accessibility
            // description through a LongPressReadOut converter. The result is set on that row's
            // bottom-border view. An empty value gives an empty description.
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.PayToBeCoveredUntilText, () => paymentReviewPayToBeCoveredUntilBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutPayToBeCoveredUntil));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.PayToBeCoveredUntilAmountText, () => paymentReviewPayToBeCoveredUntilAmountBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutPayToBeCoveredUntilAmount));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.PaymentMethodSubtitle, () => paymentReviewPaymentMethodBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutPaymentMethod));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.AccountNumber, () => paymentReviewAccountNumberBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutAccountNumber));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.AccountName, () => paymentReviewAccountNameBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutAccountName));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.AccountBsb, () => paymentReviewBsbBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutAccountBsb));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.DirectDebitFrequencyText, () => paymentReviewDirectDebitFrequencyBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutFrequency));
            // This is the only converter input that is not a string. The bool HasCatchupPayment
            // becomes either an empty description or the catch-up price and duration text.
            this.AddBinding(BindingFactory.Create<bool, string>(this, () => ViewModel!.HasCatchupPayment, () => catchupPaymentDetailLayout!.ContentDescription, BindingMode.OneWay, false, false).WithConversion(LongPressReadOutCatchupPayment));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CardholderName, () => paymentReviewCardholderNameBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutCardholderName));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CardNumberMasked, () => paymentReviewCardNumberBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutCardMaskedDescription));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CardTypeText, () => paymentReviewCardTypeBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutCardType));
            this.AddBinding(BindingFactory.Create<string, string>(this, () => ViewModel!.CardExpiryDate, () => paymentReviewCardExpiryBottomBorder!.ContentDescription, BindingMode.OneWay, null, null).WithConversion(LongPressReadOutCardExpiryDate));
        }

        /// <summary>
        /// Disposes each cached Java wrapper and nulls its field, then lets the base class release
        /// its own references. After this, any lifecycle method that dereferences a field with !
        /// would throw.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            paymentReviewToolbar?.Dispose();
            paymentReviewToolbar = null;
            paymentReviewSubtitle?.Dispose();
            paymentReviewSubtitle = null;
            paymentReviewPaymentMethodLabel?.Dispose();
            paymentReviewPaymentMethodLabel = null;
            paymentReviewPaymentMethod?.Dispose();
            paymentReviewPaymentMethod = null;
            paymentReviewPayToBeCoveredUntilTitle?.Dispose();
            paymentReviewPayToBeCoveredUntilTitle = null;
            paymentReviewPayToBeCoveredUntilAmountTitle?.Dispose();
            paymentReviewPayToBeCoveredUntilAmountTitle = null;
            paymentReviewPayToBeCoveredUntilValue?.Dispose();
            paymentReviewPayToBeCoveredUntilValue = null;
            paymentReviewPayToBeCoveredUntilAmountValue?.Dispose();
            paymentReviewPayToBeCoveredUntilAmountValue = null;
            paymentReviewPayToBeCoveredUntilBottomBorder?.Dispose();
            paymentReviewPayToBeCoveredUntilBottomBorder = null;
            paymentReviewPayToBeCoveredUntilAmountBottomBorder?.Dispose();
            paymentReviewPayToBeCoveredUntilAmountBottomBorder = null;
            paymentReviewAccountNameLabel?.Dispose();
            paymentReviewAccountNameLabel = null;
            paymentReviewAccountName?.Dispose();
            paymentReviewAccountName = null;
            paymentReviewAccountNumberLabel?.Dispose();
            paymentReviewAccountNumberLabel = null;
            paymentReviewAccountNumber?.Dispose();
            paymentReviewAccountNumber = null;
            paymentReviewBsbLabel?.Dispose();
            paymentReviewBsbLabel = null;
            paymentReviewBsb?.Dispose();
            paymentReviewBsb = null;
            paymentReviewAccountBankDetails?.Dispose();
            paymentReviewAccountBankDetails = null;
            paymentReviewCardholderLabel?.Dispose();
            paymentReviewCardholderLabel = null;
            paymentReviewCardholderName?.Dispose();
            paymentReviewCardholderName = null;
            paymentReviewCardNumberLabel?.Dispose();
            paymentReviewCardNumberLabel = null;
            paymentReviewCardNumberMasked?.Dispose();
            paymentReviewCardNumberMasked = null;
            paymentReviewCardTypeLabel?.Dispose();
            paymentReviewCardTypeLabel = null;
            paymentReviewCardTypeText?.Dispose();
            paymentReviewCardTypeText = null;
            paymentReviewExpiryDateLabel?.Dispose();
            paymentReviewExpiryDateLabel = null;
            paymentReviewExpiryDate?.Dispose();
            paymentReviewExpiryDate = null;
            paymentReviewPaymentFrequencyLabel?.Dispose();
            paymentReviewPaymentFrequencyLabel = null;
            paymentReviewPaymentFrequency?.Dispose();
            paymentReviewPaymentFrequency = null;
            // Spans are cleared while the agreement view is still alive, before its wrapper is
            // disposed.
            if (paymentReviewAgreement != null)
            {
                TextSpanExtensions.ClearClickableSpans(paymentReviewAgreement);
            }
            paymentReviewAgreement?.Dispose();
            paymentReviewAgreement = null;
            catchupPaymentDetailLayout?.Dispose();
            catchupPaymentDetailLayout = null;
            paymentReviewCatchupPaymentPrice?.Dispose();
            paymentReviewCatchupPaymentPrice = null;
            paymentReviewCatchupPaymentDuration?.Dispose();
            paymentReviewCatchupPaymentDuration = null;
            paymentReviewConfirmButtonAgree?.Dispose();
            paymentReviewConfirmButtonAgree = null;
            paymentReviewPaymentMethodBottomBorder?.Dispose();
            paymentReviewPaymentMethodBottomBorder = null;
            paymentReviewAccountNumberBottomBorder?.Dispose();
            paymentReviewAccountNumberBottomBorder = null;
            paymentReviewAccountNameBottomBorder?.Dispose();
            paymentReviewAccountNameBottomBorder = null;
            paymentReviewBsbBottomBorder?.Dispose();
            paymentReviewBsbBottomBorder = null;
            paymentReviewDirectDebitFrequencyBottomBorder?.Dispose();
            paymentReviewDirectDebitFrequencyBottomBorder = null;
            paymentReviewCardholderNameBottomBorder?.Dispose();
            paymentReviewCardholderNameBottomBorder = null;
            paymentReviewCardNumberBottomBorder?.Dispose();
            paymentReviewCardNumberBottomBorder = null;
            paymentReviewCardTypeBottomBorder?.Dispose();
            paymentReviewCardTypeBottomBorder = null;
            paymentReviewCardExpiryBottomBorder?.Dispose();
            paymentReviewCardExpiryBottomBorder = null;
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Needs paymentReviewToolbar to be set. If the layout lacked the toolbar id, these calls
        /// throw a NullReferenceException.
        /// </summary>
        private void InitializePaymentReviewToolbar()
        {
            paymentReviewToolbar!.SetNavigationIcon(Resource.Drawable.Back_button);
            paymentReviewToolbar!.SetNavigationContentDescription(Resource.String.BackButton_Title);
            paymentReviewToolbar!.SetTitle(Resource.String.Payment_TitleReview);
        }

        /// <summary>
        /// The toolbar's navigation click goes to the view model's BackCommand with a default
        /// parameter. The fragment itself does no navigation.
        /// </summary>
        private void OnNavigateBack(object? sender, Toolbar.NavigationClickEventArgs e)
        {
            ViewModel!.BackCommand.Execute(default);
        }

        /// <summary>
        /// Looks up every control by its resource id. An id missing from the layout leaves that
        /// field null, and so does a null view through the ?. operator. Only some later users check
        /// for null.
        /// </summary>
        private void InitializeViewControls(View view)
        {
            paymentReviewToolbar = view?.FindViewById<Toolbar>(Resource.Id.paymentReviewToolbar);
            paymentReviewPayToBeCoveredUntilTitle = view?.FindViewById<TextView>(Resource.Id.paymentReviewPayToBeCoveredUntilTitle);
            paymentReviewPayToBeCoveredUntilValue = view?.FindViewById<TextView>(Resource.Id.paymentReviewPayToBeCoveredUntilValue);
            paymentReviewPayToBeCoveredUntilAmountTitle = view?.FindViewById<TextView>(Resource.Id.paymentReviewPayToBeCoveredUntilAmountTitle);
            paymentReviewPayToBeCoveredUntilAmountValue = view?.FindViewById<TextView>(Resource.Id.paymentReviewPayToBeCoveredUntilAmountValue);
            paymentReviewPayToBeCoveredUntilBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewPayToBeCoveredUntilBottomBorder);
            paymentReviewPayToBeCoveredUntilAmountBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewPayToBeCoveredUntilAmountBottomBorder);
            paymentReviewPaymentMethodLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewPaymentMethodLabel);
            paymentReviewPaymentMethod = view?.FindViewById<TextView>(Resource.Id.paymentReviewPaymentMethod);
            paymentReviewSubtitle = view?.FindViewById<TextView>(Resource.Id.paymentReviewSubtitle);
            paymentReviewAccountNameLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewAccountNameLabel);
            paymentReviewAccountName = view?.FindViewById<TextView>(Resource.Id.paymentReviewAccountName);
            paymentReviewAccountNumberLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewAccountNumberLabel);
            paymentReviewAccountNumber = view?.FindViewById<TextView>(Resource.Id.paymentReviewAccountNumber);
            paymentReviewBsbLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewBsbLabel);
            paymentReviewBsb = view?.FindViewById<TextView>(Resource.Id.paymentReviewBsb);
            paymentReviewAccountBankDetails = view?.FindViewById<TextView>(Resource.Id.paymentReviewAccountBankDetails);
            paymentReviewCardholderLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewCardholderLabel);
            paymentReviewCardholderName = view?.FindViewById<TextView>(Resource.Id.paymentReviewCardholderName);
            paymentReviewCardNumberLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewCardNumberLabel);
            paymentReviewCardNumberMasked = view?.FindViewById<TextView>(Resource.Id.paymentReviewCardNumberMasked);
            paymentReviewCardTypeLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewCardTypeLabel);
            paymentReviewCardTypeText = view?.FindViewById<TextView>(Resource.Id.paymentReviewCardTypeText);
            paymentReviewExpiryDateLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewExpiryDateLabel);
            paymentReviewExpiryDate = view?.FindViewById<TextView>(Resource.Id.paymentReviewExpiryDate);
            paymentReviewPaymentFrequencyLabel = view?.FindViewById<TextView>(Resource.Id.paymentReviewPaymentFrequencyLabel);
            paymentReviewPaymentFrequency = view?.FindViewById<TextView>(Resource.Id.paymentReviewPaymentFrequency);
            paymentReviewAgreement = view?.FindViewById<TextView>(Resource.Id.paymentReviewAgreement);
            catchupPaymentDetailLayout = view?.FindViewById<View>(Resource.Id.catchupPaymentDetailLayout);
            paymentReviewCatchupPaymentPrice = view?.FindViewById<TextView>(Resource.Id.paymentReviewCatchupPaymentPrice);
            paymentReviewCatchupPaymentDuration = view?.FindViewById<TextView>(Resource.Id.paymentReviewCatchupPaymentDuration);
            paymentReviewConfirmButtonAgree = view?.FindViewById<ActionButtonView>(Resource.Id.paymentReviewConfirmButtonAgree);
            paymentReviewPaymentMethodBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewPaymentMethodBottomBorder);
            paymentReviewAccountNumberBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewAccountNumberBottomBorder);
            paymentReviewAccountNameBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewAccountNameBottomBorder);
            paymentReviewBsbBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewBsbBottomBorder);
            paymentReviewDirectDebitFrequencyBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewDirectDebitFrequencyBottomBorder);
            paymentReviewCardholderNameBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewCardholderNameBottomBorder);
            paymentReviewCardNumberBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewCardNumberBottomBorder);
            paymentReviewCardTypeBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewCardTypeBottomBorder);
            paymentReviewCardExpiryBottomBorder = view?.FindViewById<View>(Resource.Id.paymentReviewCardExpiryBottomBorder);
        }

        /// <summary>
        /// Either missing view makes this a no-op. That matters because the binding can fire before
        /// or after the views exist.
        /// </summary>
        private void UpdateCatchupPaymentLayout()
        {
            if (catchupPaymentDetailLayout == null || paymentReviewCatchupPaymentDuration == null)
            {
                return;
            }

            // With a catch-up payment, the block becomes visible and the button gets the next icon
            // and the Option5 style. The button also receives the summary lines and a menu command
            // that routes to OnSecondaryConfirmationMenuItemClicked. The early return keeps the
            // fall-through from undoing this.
            if (ViewModel!.HasCatchupPayment)
            {
                catchupPaymentDetailLayout.Visibility = ViewStates.Visible;
                paymentReviewConfirmButtonAgree!.RightIcon = Context?.GetDrawable(Resource.Drawable.NextButton);
                paymentReviewConfirmButtonAgree.ButtonStyle = ReportType.Option5;
                paymentReviewCatchupPaymentDuration.Text = ViewModel.CatchupPaymentDurationText;
                paymentReviewConfirmButtonAgree.SetSummaryLines(ViewModel.BuildPaymentSummaryLines());
                paymentReviewConfirmButtonAgree.MenuItemClickCommand = new MenuItemCommand<IMenuItem>(OnSecondaryConfirmationMenuItemClicked, false);
                return;
            }
            // Without a catch-up payment, the block is removed from layout and the button falls
            // back to the Option1 style.
            catchupPaymentDetailLayout.Visibility = ViewStates.Gone;
            paymentReviewConfirmButtonAgree!.ButtonStyle = ReportType.Option1;
        }

        /// <summary>
        /// Changes the layout only for the one-off flow. Otherwise the layout's own defaults stay.
        /// In the one-off flow the subtitle, agreement and frequency rows are replaced by the
        /// covered-until rows.
        /// </summary>
        private void UpdateLayout()
        {
            if (ViewModel!.IsFromOneOffPaymentScreen)
            {
                paymentReviewSubtitle!.Text = GetString(Resource.String.PaymentReview_PayTodayCatchupCarouselTitle);
                ShowPlainAgreementText();
                paymentReviewPaymentFrequency!.Visibility = ViewStates.Gone;
                paymentReviewPaymentFrequencyLabel!.Visibility = ViewStates.Gone;
                paymentReviewPayToBeCoveredUntilTitle!.Visibility = ViewStates.Visible;
                paymentReviewPayToBeCoveredUntilValue!.Visibility = ViewStates.Visible;
                paymentReviewPayToBeCoveredUntilAmountTitle!.Visibility = ViewStates.Visible;
                paymentReviewPayToBeCoveredUntilAmountValue!.Visibility = ViewStates.Visible;

                // GetDimension returns pixels as a float, so the cast truncates, turning 44.8 into
                // 44. Assigning LayoutParameters back makes the view apply the new top margin.
                ConstraintLayout.LayoutParams? layoutParams = (ConstraintLayout.LayoutParams?)paymentReviewPaymentMethodLabel!.LayoutParameters;
                if (layoutParams != null)
                {
                    layoutParams.TopMargin = (int)Resources.GetDimension(Resource.Dimension.PageMinimumHorizontalTouchSize);
                    paymentReviewPaymentMethodLabel.LayoutParameters = layoutParams;
                }
            }
        }

        /// <summary>
        /// Shared by OnResume and UpdateLayout. It clears any link spans before writing the plain
        /// agree label, so no leftover link stays clickable.
        /// </summary>
        private void ShowPlainAgreementText()
        {
            TextSpanExtensions.ClearClickableSpans(paymentReviewAgreement!);
            paymentReviewAgreement!.Text = GetString(Resource.String.PaymentReview_AgreeButtonLabel);
        }

        /// <summary>
        /// A null item is ignored. Otherwise the item's displayed title text is the command
        /// parameter, so the view model tells options apart by title.
        /// </summary>
        private void OnSecondaryConfirmationMenuItemClicked(IMenuItem? menuItem)
        {
            if (menuItem is null)
            {
                return;
            }

            ViewModel!.SecondaryConfirmationCommand.Execute(menuItem.TitleFormatted!.ToString());
        }

        /// <summary>
        /// The agree button always executes ReviewConfirmationCommand with false.
        /// </summary>
        private void OnConfirmationAgreeButtonClicked()
        {
            ViewModel!.ReviewConfirmationCommand.Execute(false);
        }

        private void OnServiceLevelAgreementClicked()
        {
            ViewModel!.ServiceLevelAgreementCommand.Execute(default);
        }

        /// <summary>
        /// FlowStep.Option2 hides the five bank-account rows (name, number, BSB, bank details) and
        /// so leaves the card rows. FlowStep.Option1 hides the four card rows. Any other value
        /// leaves all rows visible. Rows are never made visible again here.
        /// </summary>
        private void HidePaymentDetailsBasedOnPaymentMethod()
        {
            if (ViewModel!.PaymentMethod == FlowStep.Option2)
            {
                paymentReviewAccountNameLabel!.Visibility = ViewStates.Gone;
                paymentReviewAccountName!.Visibility = ViewStates.Gone;
                paymentReviewAccountNumberLabel!.Visibility = ViewStates.Gone;
                paymentReviewAccountNumber!.Visibility = ViewStates.Gone;
                paymentReviewBsbLabel!.Visibility = ViewStates.Gone;
                paymentReviewBsb!.Visibility = ViewStates.Gone;
                paymentReviewAccountBankDetails!.Visibility = ViewStates.Gone;
            }
            else if (ViewModel.PaymentMethod == FlowStep.Option1)
            {
                paymentReviewCardholderLabel!.Visibility = ViewStates.Gone;
                paymentReviewCardholderName!.Visibility = ViewStates.Gone;
                paymentReviewCardNumberLabel!.Visibility = ViewStates.Gone;
                paymentReviewCardNumberMasked!.Visibility = ViewStates.Gone;
                paymentReviewCardTypeLabel!.Visibility = ViewStates.Gone;
                paymentReviewCardTypeText!.Visibility = ViewStates.Gone;
                paymentReviewExpiryDateLabel!.Visibility = ViewStates.Gone;
                paymentReviewExpiryDate!.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Each converter below follows one rule. An empty value gives an empty string, so the row
        /// has no description. Otherwise the result is the localized label, one space, then the
        /// value, so a label L and value V give "L V".
        /// </summary>
        private string LongPressReadOutCardholderName(string value)
        {
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return string.Empty;
            }

            return GetString(Resource.String.PaymentReview_CardNameLabel) + " " + value;
        }

        private string LongPressReadOutPayToBeCoveredUntil(string value)
        {
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return string.Empty;
            }

            return GetString(Resource.String.Payment_CoveredUntilLabel) + " " + value;
        }

        private string LongPressReadOutPaymentMethod(string value)
        {
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return string.Empty;
            }

            return GetString(Resource.String.PaymentSelectType_RadioButtonPaymentMethod) + " " + value;
        }

        private string LongPressReadOutAccountNumber(string value)
        {
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return string.Empty;
            }

            return GetString(Resource.String.PaymentReview_AccountNumberLabel) + " " + value;
        }

        private string LongPressReadOutAccountName(string value)
        {
            if (string.IsNullOrEmpty(value.ToString()))
            {
                return string.Empty;
            }

            // The account-name description reuses the cardholder-name string resource from the
            // credit card screen.
            return GetString(Resource.String.PaymentMethodSelectCreditCard_CardholderName) + " " + value;
        }

        /// <summary>
        /// Unlike the others, the BSB description appends the current AccountBankDetails. A label
        /// L, BSB V and details D give "L V D", and an empty D leaves a trailing space.
        /// </summary>
        private string LongPressReadOutAccountBsb(string value)
        {
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                return $"{GetString(Resource.String.PaymentReview_BsbLabel)} {value} {ViewModel!.AccountBankDetails}";
            }

            return string.Empty;
        }

        private string LongPressReadOutPayToBeCoveredUntilAmount(string value)
        {
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                return GetString(Resource.String.Payment_AmountLabel) + " " + value;
            }

            return string.Empty;
        }

        private string LongPressReadOutFrequency(string value)
        {
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                return GetString(Resource.String.PaymentSelectFrequency_Text) + " " + value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the price and duration from the view model rather than from the bound value. A
        /// price P and duration T give "P T".
        /// </summary>
        private string LongPressReadOutCatchupPayment(bool hasCatchupPayment)
        {
            if (!hasCatchupPayment)
            {
                return string.Empty;
            }

            return $"{ViewModel!.CatchupPaymentPriceText} {ViewModel.CatchupPaymentDurationText}";
        }

        /// <summary>
        /// Same label-then-value rule, using the card-active-until label for the expiry date.
        /// </summary>
        private string LongPressReadOutCardExpiryDate(string? value)
        {
            if (!string.IsNullOrEmpty(value!.ToString()))
            {
                return GetString(Resource.String.PaymentReview_CardActiveUntilLabel) + " " + value;
            }

            return string.Empty;
        }

        private string LongPressReadOutCardType(string value)
        {
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                return GetString(Resource.String.PaymentReview_CardTypeLabel) + " " + value;
            }

            return string.Empty;
        }

        private string LongPressReadOutCardMaskedDescription(string value)
        {
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                return GetString(Resource.String.PaymentReview_CardNumberLabel) + " " + value;
            }

            return string.Empty;
        }
    }
}
