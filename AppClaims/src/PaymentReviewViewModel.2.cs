/*
 * Drives a payment review screen: ApplyReviewModel copies a PaymentDetails4 into bindable fields,
 * and commands then submit either a one-off payment or a direct debit setup, which can include a
 * catch-up payment. FlowStep.Option1 is handled with the bank account fields and Option2 with a
 * card, either a saved PaymentCardId or a validated card token. Every submission checks the
 * network, shows a wait dialog and holds a semaphore around the service calls. Afterwards it
 * navigates to the confirmation screen or shows an error dialog. For cards, a timer read from the
 * secure key store ends the card verification and can send the user back.
 */
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Payment review view model.
    /// </summary>
    public sealed class PaymentReviewViewModel : DeactivatableBase
    {
        /// <summary>
        /// The screen key.
        /// </summary>
        public const string ScreenKey = "payment.review";

        /// <summary>
        /// The screen name.
        /// </summary>
        private const string ScreenName = "";

        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is only resolved on the first access to Value.
        /// </summary>
        private readonly Lazy<IRemoteConfiguration> _remoteConfiguration;
        private readonly Lazy<IDateFormatter> _dateFormatter;
        private readonly Lazy<NavigationService> _navigationService;
        private readonly Lazy<CoverDetailsService> _coverDetailsService;
        private readonly Lazy<ILoggingService> _loggingService;
        private readonly Lazy<IDeviceCapabilities> _deviceCapabilities;
        private readonly Lazy<MembershipService> _membershipService;
        private readonly Lazy<CoverMembershipService> _paymentService;
        private readonly Lazy<IExtendedDialogService> _dialogService;
        private readonly Lazy<IAnalyticsTracker> _analyticsService;
        private readonly Lazy<CardValidationBase> _cardValidation;
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
        private readonly Lazy<ISecureKeyStore> _secureKeyStore;

        /// <summary>
        /// The regular direct debit amount; zero switches DirectDebitFrequencyText to the format
        /// that leaves out the price.
        /// </summary>
        private decimal _paymentFrequencyPrice;
        private FlowStep _paymentMethod;
        private string _paymentMethodSubtitle;
        private string _accountName;
        private string _accountNumber;
        private string _accountBsb;
        private string _accountBankDetails;
        private string _cardholderName;
        private string _cardNumberMasked;
        private CardType? _cardType;
        private string _cardTypeText;
        private string _cardExpiryDate;
        /// <summary>
        /// The validated card token and the saved card id are alternatives: when _paymentCardId is
        /// null, RegisterCardAsync registers a new card from _validatedCardToken.
        /// </summary>
        private string _validatedCardToken;
        private int? _paymentCardId;
        /// <summary>
        /// The catch-up amount and its day gap both have to be positive for HasCatchupPayment to be
        /// true.
        /// </summary>
        private decimal _catchUpPaymentAmount;
        private int _catchupPaymentDurationDays;
        private DateTime _catchupPaymentGapStartDate;
        private DateTime? _directDebitPaymentDate;
        private PaymentFrequencyType? _paymentFrequencyType;
        private string _paymentButtonText;
        private string _directDebitFrequencyText;
        /// <summary>
        /// Copied from DatePaidTo; it supplies the "pay on" date in BuildPaymentSummaryLines and
        /// the payment date when useLastPaidDate is true, so those paths need it to be non-null.
        /// </summary>
        private DateTime? _renewalDate;
        /// <summary>
        /// Only created for Option2 (card) in StartRefreshTimerAsync, and disposed and set to null
        /// by CancelRefreshTimer.
        /// </summary>
        private CountdownTimer _refreshTimer;
        /// <summary>
        /// Once set, ShowCardVerificationExpired does nothing more for this instance; nothing shown
        /// here clears it.
        /// </summary>
        private bool _checkPaymentPeriodHasEnded;
        private bool _isFromOneOffPaymentScreen;
        private RelayCommand _serviceLevelAgreementCommand;
        private RelayCommand<bool> _reviewConfirmationCommand;
        private RelayCommand<string> _secondaryConfirmationCommand;
        private RelayCommand _backCommand;
        private DateTime _payToBeCoveredUntil;
        private decimal _payToBeCoveredUntilPrice;
        private DateTime _catchupPaymentGapEndDate;
        private PaymentDetails4 _paymentReviewModel;
        private List<KeyValuePair<string, string>> _eventContextData;
        /// <summary>
        /// The two semaphores each admit one caller: one serializes the service agreement action,
        /// the other serializes payment submissions. A second tap waits for the first to finish
        /// instead of being dropped.
        /// </summary>
        private readonly SemaphoreSlim _secondaryActionSemaphore = new (1);
        private readonly SemaphoreSlim _confirmSubmissionSemaphore = new (1);

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentReviewViewModel"/> class.
        /// </summary>
        /// <param name="remoteConfiguration">A <see cref="IRemoteConfiguration"/>.</param>
        /// <param name="navigationService">A <see cref="NavigationService"/>.</param>
        /// <param name="dateFormatter">A <see cref="IDateFormatter"/>.</param>
        /// <param name="coverDetailsService">A <see cref="CoverDetailsService"/>.</param>
        /// <param name="loggingService">A <see cref="ILoggingService"/>.</param>
        /// <param name="deviceCapabilities">A <see cref="IDeviceCapabilities"/>.</param>
        /// <param name="membershipService">A <see cref="MembershipService"/>.</param>
        /// <param name="paymentService">A <see cref="CoverMembershipService"/>.</param>
        /// <param name="dialogService">A <see cref="IExtendedDialogService"/>.</param>
        /// <param name="analyticsService">A <see cref="IAnalyticsTracker"/>.</param>
        /// <param name="cardValidation">A <see cref="CardValidationBase"/>.</param>
        /// <param name="secureKeyStore">Secure key store instance.</param>
        /// <param name="mainThreadDispatcher">A <see cref="IMainThreadDispatcher"/>.</param>
        public PaymentReviewViewModel(
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<NavigationService> navigationService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<CoverDetailsService> coverDetailsService,
            Lazy<ILoggingService> loggingService,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<MembershipService> membershipService,
            Lazy<CoverMembershipService> paymentService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAnalyticsTracker> analyticsService,
            Lazy<CardValidationBase> cardValidation,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            // The constructor only stores the Lazy wrappers, so no dependency is resolved here.
            _remoteConfiguration = remoteConfiguration;
            _navigationService = navigationService;
            _dateFormatter = dateFormatter;
            _coverDetailsService = coverDetailsService;
            _loggingService = loggingService;
            _deviceCapabilities = deviceCapabilities;
            _membershipService = membershipService;
            _paymentService = paymentService;
            _dialogService = dialogService;
            _analyticsService = analyticsService;
            _cardValidation = cardValidation;
            _mainThreadDispatcher = mainThreadDispatcher;
            _secureKeyStore = secureKeyStore;
        }

        /// <summary>
        /// Gets the payment method subtitle.
        /// </summary>
        public string PaymentMethodSubtitle
        {
            get { return _paymentMethodSubtitle; }
            private set { SetProperty(ref _paymentMethodSubtitle, value, ResourceStrings.GetString(14161)); }
        }

        /// <summary>
        /// Gets the account name.
        /// </summary>
        public string AccountName
        {
            get { return _accountName; }
            private set { SetProperty(ref _accountName, value, ResourceStrings.GetString(14187)); }
        }

        /// <summary>
        /// Gets the account number.
        /// </summary>
        public string AccountNumber
        {
            get { return _accountNumber; }
            private set { SetProperty(ref _accountNumber, value, ResourceStrings.GetString(14199)); }
        }

        /// <summary>
        /// Gets the account's branch code.
        /// </summary>
        public string AccountBsb
        {
            get { return _accountBsb; }
            private set { SetProperty(ref _accountBsb, value, ResourceStrings.GetString(14209)); }
        }

        /// <summary>
        /// Gets the account's name of the bank.
        /// </summary>
        public string AccountBankDetails
        {
            get { return _accountBankDetails; }
            private set { SetProperty(ref _accountBankDetails, value, ResourceStrings.GetString(14220)); }
        }

        /// <summary>
        /// Gets the cardholder name.
        /// </summary>
        public string CardholderName
        {
            get { return _cardholderName; }
            private set { SetProperty(ref _cardholderName, value, ResourceStrings.GetString(14243)); }
        }

        /// <summary>
        /// Gets the masked card number.
        /// </summary>
        public string CardNumberMasked
        {
            get { return _cardNumberMasked; }
            private set { SetProperty(ref _cardNumberMasked, value, ResourceStrings.GetString(14258)); }
        }

        /// <summary>
        /// Gets the associated card type.
        /// </summary>
        public string CardTypeText
        {
            get { return _cardTypeText; }
            private set { SetProperty(ref _cardTypeText, value, ResourceStrings.GetString(14275)); }
        }

        /// <summary>
        /// Gets the card expiry date.
        /// </summary>
        public string CardExpiryDate
        {
            get { return _cardExpiryDate; }
            private set { SetProperty(ref _cardExpiryDate, value, ResourceStrings.GetString(14284)); }
        }

        public DateTime? NextDirectDebitPaymentDate
        {
            get { return _directDebitPaymentDate; }
            private set { SetProperty(ref _directDebitPaymentDate, value, ResourceStrings.GetString(14304)); }
        }

        public string DirectDebitFrequencyText
        {
            get { return _directDebitFrequencyText; }
            private set { SetProperty(ref _directDebitFrequencyText, value, ResourceStrings.GetString(14335)); }
        }

        /// <summary>
        /// Formats the catch-up amount as dollars inside the localized "catch-up payment required"
        /// label.
        /// </summary>
        public string CatchupPaymentPriceText => string.Format(AppResources.PaymentCatchUpPaymentRequiredLabel, CurrencyExtensions.ToCurrencyForUnit(_catchUpPaymentAmount, UnitType.Dollar));

        /// <summary>
        /// Inserts the catch-up day gap into the localized subtitle.
        /// </summary>
        public string CatchupPaymentDurationText => string.Format(AppResources.PaymentReviewCatchupPaymentRequiredSubtitle, _catchupPaymentDurationDays);

        public DateTime CatchupPaymentGapStartDate
        {
            get { return _catchupPaymentGapStartDate; }
            private set { SetProperty(ref _catchupPaymentGapStartDate, value, ResourceStrings.GetString(12308)); }
        }

        /// <summary>
        /// Unlike the other setters, this one assigns the field directly without SetProperty.
        /// </summary>
        public DateTime CatchupPaymentGapEndDate
        {
            get { return _catchupPaymentGapEndDate; }
            private set { _catchupPaymentGapEndDate = value; }
        }

        /// <summary>
        /// True only when an amount, a day gap and both gap dates are present. For example, an
        /// amount of 45.00 with a 0 day gap gives false.
        /// </summary>
        public bool HasCatchupPayment
        {
            get
            {
                var result = _catchUpPaymentAmount > decimal.Zero &&
                             _catchupPaymentDurationDays > 0 &&
                             CatchupPaymentGapStartDate != DateTime.MinValue &&
                             CatchupPaymentGapEndDate != DateTime.MinValue;

                // Reading this property also rewrites PaymentButtonText. A catch-up shows the
                // catch-up label with the dollar amount; otherwise the plain review label is
                // shown. Any caller that reads HasCatchupPayment therefore refreshes the button
                // text.
                PaymentButtonText = result
                    ? string.Format(AppResources.PaymentReviewCatchupBottomButtonLabel, CurrencyExtensions.ToCurrencyForUnit(_catchUpPaymentAmount, UnitType.Dollar))
                    : AppResources.PaymentReviewBottomButtonLabel;

                return result;
            }
        }

        public string PaymentButtonText
        {
            get { return _paymentButtonText; }
            private set { SetProperty(ref _paymentButtonText, value, ResourceStrings.GetString(12339)); }
        }

        /// <summary>
        /// Gets the payment method.
        /// </summary>
        public FlowStep PaymentMethod
        {
            get { return _paymentMethod; }
            private set { SetProperty(ref _paymentMethod, value, ResourceStrings.GetString(12353)); }
        }

        /// <summary>
        /// Chooses between the one-off flow (SubmitPaymentAsync) and the direct debit flow
        /// (SubmitDirectDebitAsync) when the bottom button is pressed.
        /// </summary>
        public bool IsFromOneOffPaymentScreen
        {
            get { return _isFromOneOffPaymentScreen; }
            private set { SetProperty(ref _isFromOneOffPaymentScreen, value, ResourceStrings.GetString(12371)); }
        }

        /// <summary>
        /// The amount and the date for the one-off "pay to be covered until" option; the date is
        /// reduced to its date part and shown in numeric format.
        /// </summary>
        public string PayToBeCoveredUntilAmountText => CurrencyExtensions.ToCurrencyForUnit(_payToBeCoveredUntilPrice, UnitType.Dollar);
        public string PayToBeCoveredUntilText => _dateFormatter.Value.FormatDate(_payToBeCoveredUntil.Date, DateFormat2.Numeric);

        /// <summary>
        /// Holds the last model passed to ApplyReviewModel; the fields below are copied out of it
        /// and are not read back from it.
        /// </summary>
        public PaymentDetails4 PaymentReviewModel
        {
            get { return _paymentReviewModel; }
            private set
            {
                _paymentReviewModel = value;
            }
        }

        /// <summary>
        /// Gets the analytics context data.
        /// </summary>
        public List<KeyValuePair<string, string>> AnalyticsContextData
        {
            // Stays null until AddCatchupPaymentHeader finds a catch-up payment.
            get { return _eventContextData; }
            private set
            {
                _eventContextData = value;
            }
        }

        /// <summary>
        /// Command for review confirmation.
        /// </summary>
        public RelayCommand<bool> ReviewConfirmationCommand => _reviewConfirmationCommand ??= new RelayCommand<bool>(BottomButtonClicked);

        /// <summary>
        /// Command for service level agreement action.
        /// </summary>
        public RelayCommand ServiceLevelAgreementCommand => _serviceLevelAgreementCommand ??= new RelayCommand(ServiceLevelAgreementButtonClicked);

        /// <summary>
        /// Command for secondary buttons action.
        /// </summary>
        public RelayCommand<string> SecondaryConfirmationCommand => _secondaryConfirmationCommand ??= new RelayCommand<string>(SecondaryButtonClicked);

        /// <summary>
        /// Command for back button action.
        /// </summary>
        public RelayCommand BackCommand => _backCommand ??= new RelayCommand(OnBackPress);

        /// <summary>
        /// Starts the timer that expires the card verification.
        /// </summary>
        public async Task StartRefreshTimerAsync()
        {
            // The verification timer only applies to the card method (Option2); the other flows
            // return without changing any timer.
            if (!_paymentMethod.Equals(FlowStep.Option2))
            {
                return;
            }

            // Cancels a running timer so that calling this again does not leave two timers
            // counting down.
            _refreshTimer?.Cancel();

            // Reads the stored end time of the card verification from the secure key store, which
            // is accessed through IDataStore.
            var timerEnd = await ((IDataStore)_secureKeyStore.Value).GetDateTimeAsync(ResourceStrings.GetString(8845));

            var delay = DataMasker.GetRemainingSessionTime(timerEnd);

            // If no time is left, expiry is handled at once instead of creating a timer.
            if (delay == TimeSpan.Zero)
            {
                RefreshTimerCallback(null);
            }
            else
            {
                // The remaining delay is passed as both time arguments of the CountdownTimer.
                _refreshTimer = new CountdownTimer(RefreshTimerCallback, null, delay, delay);
            }
        }

        /// <summary>
        /// Cancels and disposes the card verification timer.
        /// </summary>
        public void CancelRefreshTimer()
        {
            // Safe to call when no timer exists; the field is cleared so that
            // StartRefreshTimerAsync builds a new one.
            _refreshTimer?.Cancel();
            _refreshTimer?.Dispose();
            _refreshTimer = null;
        }

        /// <summary>
        /// Applies the values of the review model to the screen.
        /// </summary>
        /// <param name="model">The payment details to review.</param>
        public void ApplyReviewModel(PaymentDetails4 model)
        {
            // Has to run before any command or submission, because those read only the fields
            // copied here.
            PaymentReviewModel = model;
            AccountName = model.AccountName;
            AccountNumber = model.AccountNumber;
            AccountBankDetails = model.AccountBankDetails;
            AccountBsb = model.AccountBsb;
            CardholderName = model.CardholderName;
            // A null masked number becomes an empty string so the bound text is never null.
            CardNumberMasked = model.CardNumberMasked ?? "";
            _cardType = model.CardType;
            // Visa shows a localized label; any other card type shows its enum name.
            CardTypeText = _cardType.GetValueOrDefault() == CardType.VisaCard ? AppResources.PaymentCardVisaLabel : _cardType.ToString();
            CardExpiryDate = model.CardExpiryDate;
            _validatedCardToken = model.ValidatedCardToken;
            _paymentCardId = model.PaymentCardId;
            _paymentFrequencyPrice = model.PaymentFrequencyPrice;
            NextDirectDebitPaymentDate = model.NextDirectDebitPaymentDate;
            _paymentFrequencyType = model.PaymentFrequency;
            PaymentMethod = model.PaymentMethod;
            _catchUpPaymentAmount = model.CatchupPaymentPrice;
            _catchupPaymentDurationDays = model.CatchupPaymentDayGap;
            CatchupPaymentGapStartDate = model.CatchupPaymentGapStartDate;
            CatchupPaymentGapEndDate = model.CatchupPaymentGapEndDate;
            _renewalDate = model.DatePaidTo;
            IsFromOneOffPaymentScreen = model.IsFromOneOffScreen;
            _payToBeCoveredUntil = model.PayToBeCoveredUntil;
            _payToBeCoveredUntilPrice = model.PayToBeCoveredUntilPrice;
            // These three calls come last because they read PaymentMethod,
            // IsFromOneOffPaymentScreen, the frequency, the next debit date and the catch-up
            // fields assigned above. AddCatchupPaymentHeader also refreshes PaymentButtonText
            // through HasCatchupPayment.
            UpdateDirectDebitFrequencyText();
            UpdatePaymentMethodSubtitle();
            AddCatchupPaymentHeader();
        }

        /// <summary>
        /// Builds the two choices for the catch-up amount: pay now, or pay on the renewal date.
        /// SecondaryButtonClicked compares the chosen text against these lines, so the order
        /// matters and the last line means "pay on". _renewalDate must have a value.
        /// </summary>
        public List<string> BuildPaymentSummaryLines()
        {
            var result = new List<string>
            {
                string.Format(AppResources.PaymentReviewPayNow, CurrencyExtensions.ToCurrencyForUnit(_catchUpPaymentAmount, UnitType.Dollar)),
                string.Format(AppResources.PaymentReviewPayOn, CurrencyExtensions.ToCurrencyForUnit(_catchUpPaymentAmount, UnitType.Dollar), _dateFormatter.Value.FormatDate(_renewalDate.Value.Date, DateFormat2.Numeric))
            };

            return result;
        }

        /// <summary>
        /// Direct debit flow. The debit is set up first and a catch-up payment follows when one is
        /// due. isPrimaryAction picks the analytics event, the catch-up payment date and whether
        /// the confirmation shows the paid-to date.
        /// </summary>
        private async Task SubmitDirectDebitAsync(bool isPrimaryAction)
        {
            // The Continue or Close analytics event is logged only when a catch-up payment is due.
            if (HasCatchupPayment)
            {
                LogCloseButtonAnalytics(isPrimaryAction);
            }

            var result = await _deviceCapabilities.Value.CheckNetworkAvailabilityWithErrorDialogAsync();

            // When the network check fails, its own error dialog has already been shown, so only
            // the analytics error is logged here.
            if (!result)
            {
                LogPaymentError(AppResources.NoInternetConnection);
                return;
            }

            var errorMessage = string.Empty;
            PaymentDetailsResponse directDebitResponse = null;
            PaymentStatusResponse paymentResponse = null;

            try
            {
                try
                {
                    await _dialogService.Value.ShowWaitAsync();
                    // The wait dialog is shown first and then the submission semaphore is taken,
                    // so a concurrent submission waits behind the dialog.
                    await _confirmSubmissionSemaphore.WaitAsync();

                    var membershipId = _membershipService.Value.MembershipId;
                    var suffix = _membershipService.Value.Suffix;

                    // This return still runs the finally block. The responses are still null
                    // there, so the technical issues dialog is shown.
                    if (!membershipId.HasValue || !suffix.HasValue)
                    {
                        return;
                    }

                    // The Option1 and Option2 results arrive as Tuples and are deconstructed into
                    // the two local responses.
                    if (PaymentMethod == FlowStep.Option1)
                    {
                        (directDebitResponse, paymentResponse) = await ProcessDirectDebitAsync(HasCatchupPayment, isPrimaryAction);
                    }
                    else if (PaymentMethod == FlowStep.Option2)
                    {
                        (directDebitResponse, paymentResponse) = await RegisterCardAsync(HasCatchupPayment, isPrimaryAction);
                    }
                }
                catch (Exception ex)
                {
                    // Only an HttpRequestException message is kept; for any other exception the
                    // error text later comes from the response.
                    errorMessage = await LogExceptionAsync(ex);
                }
            }
            finally
            {
                // Success depends only on the direct debit response. The catch-up payment result
                // is judged inside OnConfirmationSuccess.
                await _dialogService.Value.DismissWaitAsync();
                _confirmSubmissionSemaphore.Release();

                if (directDebitResponse?.Status == ServiceResponseStatus.Success)
                {
                    OnConfirmationSuccess(paymentResponse, isPrimaryAction);
                }
                else
                {
                    await ShowErrorDialogAsync(errorMessage, directDebitResponse);
                }
            }
        }

        /// <summary>
        /// One-off flow. Option1 pays from the bank account. Option2 registers the validated card
        /// and then pays with it. Both pay immediately.
        /// </summary>
        private async Task SubmitPaymentAsync()
        {
            var result = await _deviceCapabilities.Value.CheckNetworkAvailabilityWithErrorDialogAsync();

            if (!result)
            {
                LogPaymentError(AppResources.NoInternetConnection);
                return;
            }

            var errorMessage = string.Empty;
            PaymentStatusResponse paymentResponse = null;

            try
            {
                try
                {
                    await _dialogService.Value.ShowWaitAsync();
                    // The semaphore is taken only after the wait dialog is shown and is released
                    // in the finally block below.
                    await _confirmSubmissionSemaphore.WaitAsync();

                    var membershipId = _membershipService.Value.MembershipId;
                    var suffix = _membershipService.Value.Suffix;

                    // A missing membership id or suffix leaves paymentResponse null, so the
                    // finally block shows the error dialog.
                    if (!membershipId.HasValue || !suffix.HasValue)
                    {
                        return;
                    }

                    if (PaymentMethod == FlowStep.Option1)
                    {
                        paymentResponse = await ProcessBankOneOffAsync();
                    }
                    else if (PaymentMethod == FlowStep.Option2)
                    {
                        paymentResponse = await ProcessCatchupPaymentAsync();
                    }
                }
                catch (Exception ex)
                {
                    errorMessage = await LogExceptionAsync(ex);
                }
            }
            finally
            {
                await _dialogService.Value.DismissWaitAsync();
                _confirmSubmissionSemaphore.Release();

                // A Success status can still carry a card rejection, which
                // ProcessPaymentResponseAsync checks.
                if (paymentResponse?.Status == ServiceResponseStatus.Success)
                {
                    await ProcessPaymentResponseAsync(paymentResponse);
                }
                else
                {
                    await ShowErrorDialogAsync(errorMessage, paymentResponse);
                }
            }
        }

        private async Task ProcessPaymentResponseAsync(PaymentStatusResponse response)
        {
            // The rejection reason is read with null-conditional access at every level, so a
            // missing entity or status counts as no rejection.
            var rejectionReason = response?.Entity?.PaymentStatus?.RejectionReason;

            // A rejection only matters for card payments. The user stays on the review screen with
            // the gateway error message, and the card validation is not cleared.
            if (!string.IsNullOrEmpty(rejectionReason) && PaymentMethod == FlowStep.Option2)
            {
                LogPaymentError(response.Entity.PaymentStatus.RejectionReason);
                await ((IDialogService)_dialogService.Value).ShowMessage(AppResources.PaymentGatewayErrorBody, AppResources.PaymentGatewayErrorTitle);
                return;
            }

            _cardValidation.Value.UpdateValidation(null);
            // Clears the card validation and opens the confirmation in one-off mode, which does
            // not require the next direct debit date.
            NavigateToConfirmation(false, false, true, false);
        }

        /// <summary>
        /// Tags later analytics with a catch-up "yes" entry; without a catch-up the existing
        /// context data is left as it is.
        /// </summary>
        private void AddCatchupPaymentHeader()
        {
            if (HasCatchupPayment)
            {
                AnalyticsContextData = new List<KeyValuePair<string, string>>
                                       {
                                           new KeyValuePair<string, string>(AnalyticsEvents.Event_PaymentReview_ContextData_Catchup_Response, AnalyticsEvents.Event_PaymentReview_ContextData_Catchup_Response_Yes)
                                       };
            }
        }

        /// <summary>
        /// To handle secondary actions.
        /// </summary>
        /// <param name="primaryAction">Text of the selected option.</param>
        private void SecondaryButtonClicked(string primaryAction)
        {
            // Text that matches neither summary line is ignored. Matching the last line ("pay on")
            // counts as the primary action; the first line ("pay now") passes false.
            if (BuildPaymentSummaryLines().Contains(primaryAction))
            {
                var isPrimaryAction = BuildPaymentSummaryLines().Last().Equals(primaryAction);

                BottomButtonClicked(isPrimaryAction);
            }
        }

        /// <summary>
        /// Declared async void because it is the command handler; the flow is chosen by
        /// IsFromOneOffPaymentScreen. For the one-off flow isPrimaryAction is not used.
        /// </summary>
        private async void BottomButtonClicked(bool isPrimaryAction = false)
        {
            if (IsFromOneOffPaymentScreen)
            {
                await SubmitPaymentAsync();
            }
            else
            {
                await SubmitDirectDebitAsync(isPrimaryAction);
            }
        }

        private void LogCloseButtonAnalytics(bool addCard)
        {
            // true logs the catch-up Continue event and false logs the catch-up Close event.
            var evenText = addCard
                ? AnalyticsEvents.Event_PaymentReview_CatchupMembershipContinue
                : AnalyticsEvents.Event_PaymentReview_CatchupMembershipClose;

            _analyticsService.Value.LogEvent(evenText, null, false, false, null);
        }

        private void NavigateToConfirmation(bool showDatePaidTo, bool hasCatchupPaymentError = false, bool isFromOneOffScreen = false, bool hasPaymentProviderError = false)
        {
            // Outside the one-off flow NextDirectDebitPaymentDate must have a value. The one-off
            // flow passes DateTime.MinValue instead.
            var directDebitDate = !isFromOneOffScreen ? NextDirectDebitPaymentDate.Value : DateTime.MinValue;

            var confirmationArgs = new PaymentConfirmationArgs
            {
                AccountName = AccountName,
                AccountNumber = AccountNumber,
                PaymentMethod = PaymentMethod,
                PaymentMethodText = PaymentMethodSubtitle,
                CatchupPaymentPrice = HasCatchupPayment ? _catchUpPaymentAmount : null,
                DateProcessed = DateTime.UtcNow,
                NextDirectDebitDate = directDebitDate,
                DatePaidTo = showDatePaidTo ? _renewalDate : null,
                HasCatchupPaymentError = hasCatchupPaymentError,
                CardTypeText = CardTypeText,
                CardNumberMasked = CardNumberMasked,
                IsFromOneOffScreen = isFromOneOffScreen,
                HasPaymentProviderError = hasPaymentProviderError
            };

            // The card verification timer is stopped before leaving the screen so its callback
            // cannot fire afterwards.
            if (_paymentMethod.Equals(FlowStep.Option2))
            {
                CancelRefreshTimer();
            }

            _navigationService.Value.NavigateTo(ResourceStrings.GetString(12413), confirmationArgs);
        }

        /// <summary>
        /// Builds the "amount, frequency, next debit date" line. For example, a price of 0 uses the
        /// format without an amount and keeps only the frequency and the date.
        /// </summary>
        private void UpdateDirectDebitFrequencyText()
        {
            // One-off payments have no schedule, so the text is not built and
            // NextDirectDebitPaymentDate is not needed.
            if (IsFromOneOffPaymentScreen)
            {
                return;
            }

            var nextPaymentDate = _dateFormatter.Value.FormatDate(NextDirectDebitPaymentDate.Value.Date, DateFormat2.Numeric);
            // With no frequency type the frequency part is null inside the formatted string.
            var frequencyText = _paymentFrequencyType.HasValue ? FrequencyFormatter.ToDisplayString(_paymentFrequencyType.Value) : null;

            DirectDebitFrequencyText = _paymentFrequencyPrice != decimal.Zero
                ? string.Format(AppResources.PaymentReviewFrequencyAndDirectDebitValue, CurrencyExtensions.ToCurrencyForUnit(_paymentFrequencyPrice, UnitType.Dollar), frequencyText, nextPaymentDate)
                : string.Format(AppResources.PaymentReviewMissingFrequencyAndDirectDebitValue, frequencyText, nextPaymentDate);
        }

        private void UpdatePaymentMethodSubtitle()
        {
            // Only Option1 maps to the bank account title; every other FlowStep shows the credit
            // card title.
            PaymentMethodSubtitle = PaymentMethod.Equals(FlowStep.Option1)
                ? AppResources.BankAccountTabTitle
                : AppResources.CreditCardTabTitle;
        }

        /// <summary>
        /// To handle ServiceLevelAgreementCommand.
        /// </summary>
        private async void ServiceLevelAgreementButtonClicked()
        {
            // Opens the direct debit service agreement: a PDF viewer when available, a web page
            // otherwise.
            var result = await _deviceCapabilities.Value.CheckNetworkAvailabilityWithErrorDialogAsync();

            if (!result)
            {
                LogPaymentError(AppResources.NoInternetConnection);
                return;
            }

            try
            {
                // Taps are serialized so two downloads or page opens do not overlap; the finally
                // block always releases.
                await _secondaryActionSemaphore.WaitAsync();

                var url = await _remoteConfiguration.Value.GetUriAsync(ConfigurationKeys.DirectDebitServiceAgreementUrl);
                var title = AppResources.PaymentReviewDirectDebitAgreementLabel;

                if (_coverDetailsService.Value.CanViewPdf)
                {
                    await _coverDetailsService.Value.DownloadAndViewPdfAsync(url, AppResources.GenericDownloadFailMessage, null, title);
                }
                else
                {
                    _deviceCapabilities.Value.ShowWebPage(url, false);
                }

                // The analytics event is logged only when opening did not throw.
                _analyticsService.Value.LogEvent(AnalyticsEvents.Event_PaymentReview_SlaLinkLoad, null, false, false, null);
            }
            catch (Exception ex)
            {
                // Any failure, including a remote configuration lookup failure, shows the
                // technical issues dialog before the exception is logged.
                await _dialogService.Value.ShowTechnicalIssuesDialogAsync(null);
                await _loggingService.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                _secondaryActionSemaphore.Release();
            }
        }

        /// <summary>
        /// Runs when card verification time runs out. StartRefreshTimerAsync calls it directly when
        /// no time is left, and the timer calls it otherwise.
        /// </summary>
        private void RefreshTimerCallback(object _)
        {
            // The expiry dialog appears only for a new card (no saved card id), because a saved
            // card does not depend on the expiring token. The dialog is sent to the main thread
            // with BeginInvokeOnMainThread.
            if (!_paymentCardId.HasValue)
            {
                _mainThreadDispatcher.Value.BeginInvokeOnMainThread(ShowCardVerificationExpired);
            }

            ((IDataStore)_secureKeyStore.Value).DeleteItemAsync(ResourceStrings.GetString(13036));
            // In both cases the stored item and the card validation are cleared, and the timer is
            // disposed.
            _cardValidation.Value.UpdateValidation(null);
            CancelRefreshTimer();
        }

        /// <summary>
        /// Null or empty error text logs nothing. The event name depends on the one-off flag, and
        /// the payment method subtitle and the error text go in as context.
        /// </summary>
        private void LogPaymentError(string errorText)
        {
            if (string.IsNullOrEmpty(errorText))
            {
                return;
            }

            _analyticsService.Value.LogEvent(IsFromOneOffPaymentScreen
                ? AnalyticsEvents.Event_PaymentReview_PaymentErrorPopup_OneOff
                : AnalyticsEvents.Event_PaymentReview_PaymentErrorPopup_Catchup, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.Event_PaymentMethod, PaymentMethodSubtitle),
                    new KeyValuePair<string, string>(AnalyticsEvents.Event_ErrorText, errorText)
                }, false, false, null);
        }

        /// <summary>
        /// Logs the back analytics event before navigating back.
        /// </summary>
        private void OnBackPress()
        {
            _analyticsService.Value.LogEvent(AnalyticsEvents.Event_PaymentReview_Back, null, false, false, null);
            _navigationService.Value.GoBack();
        }

        /// <summary>
        /// Handles a successful direct debit setup: it chooses the confirmation flags from the
        /// optional catch-up payment result.
        /// </summary>
        private void OnConfirmationSuccess(PaymentStatusResponse confirmationResponse, bool isPrimaryAction)
        {
            // Card validation is cleared before any branch, because the debit itself has already
            // succeeded.
            _cardValidation.Value.UpdateValidation(null);

            // Without a catch-up payment, the confirmation shows the paid-to date only for the
            // primary action.
            if (!HasCatchupPayment)
            {
                NavigateToConfirmation(isPrimaryAction, false, false, false);
                return;
            }

            // A missing or unsuccessful catch-up response still navigates, with the catch-up error
            // flag set, after logging the first result message if one exists.
            if (confirmationResponse == null || confirmationResponse.Status != ServiceResponseStatus.Success)
            {
                LogPaymentError(confirmationResponse?.Result?.FirstOrDefault()?.Message);
                NavigateToConfirmation(isPrimaryAction, true, false, false);
                return;
            }

            var rejectionReason = confirmationResponse.Entity?.PaymentStatus?.RejectionReason;

            // A card rejection on the catch-up payment sets both the catch-up error flag and the
            // payment provider error flag.
            if (!string.IsNullOrEmpty(rejectionReason) && PaymentMethod == FlowStep.Option2)
            {
                NavigateToConfirmation(isPrimaryAction, true, false, true);
                return;
            }

            NavigateToConfirmation(isPrimaryAction, false, false, false);
        }

        private async Task ShowErrorDialogAsync(string errorMessage, IServiceResponse response)
        {
            // Only a PaymentDetailsResponse (the direct debit path) clears card validation; a null
            // response does not match the type test.
            if (response is PaymentDetailsResponse)
            {
                _cardValidation.Value.UpdateValidation(null);
            }

            // An exception message from LogExceptionAsync takes precedence; otherwise the first
            // message in the response result is logged.
            LogPaymentError(string.IsNullOrEmpty(errorMessage)
                ? response?.Result?.FirstOrDefault()?.Message
                : errorMessage);

            await _dialogService.Value.ShowTechnicalIssuesDialogAsync(null);
        }

        /// <summary>
        /// Sets up the bank direct debit. When a catch-up is due, the same bank details are then
        /// used for the one-off payment. The frequency type and NextDirectDebitPaymentDate must
        /// have values.
        /// </summary>
        private async Task<Tuple<PaymentDetailsResponse, PaymentStatusResponse>> ProcessDirectDebitAsync(bool hasCatchUpPayment, bool useLastPaidDate)
        {
            var membershipId = _membershipService.Value.MembershipId;

            if (!membershipId.HasValue)
            {
                return null;
            }

            // The organisation flag is 1 when the membership has an Organisation and 0 otherwise.
            var membershipOrganisation = _membershipService.Value.Membership?.Organisation != null ? 1 : 0;
            var accountBankDetails = BuildBankAccountDetails();

            var directDebitResponse = await _paymentService.Value.ProcessDirectDebitDetailsAsync(
                membershipId.Value,
                accountBankDetails,
                _paymentFrequencyType.Value,
                NextDirectDebitPaymentDate.Value,
                membershipOrganisation,
                null);

            PaymentStatusResponse paymentResponse = null;

            if (hasCatchUpPayment)
            {
                paymentResponse = await ProcessOneOffPaymentAsync(membershipId, accountBankDetails, membershipOrganisation, null, useLastPaidDate);
            }

            return new Tuple<PaymentDetailsResponse, PaymentStatusResponse>(directDebitResponse, paymentResponse);
        }

        /// <summary>
        /// Sets up a card direct debit. A saved card id is reused; otherwise a new card is
        /// registered from the validated token first.
        /// </summary>
        private async Task<Tuple<PaymentDetailsResponse, PaymentStatusResponse>> RegisterCardAsync(bool hasCatchUpPayment, bool useLastPaidDate)
        {
            var membership = _membershipService.Value.Membership;
            var membershipId = _membershipService.Value.MembershipId;

            if (!membershipId.HasValue || membership == null)
            {
                return null;
            }

            var membershipOrganisation = _membershipService.Value.Membership?.Organisation != null ? 1 : 0;
            var paymentCardId = _paymentCardId;

            if (!paymentCardId.HasValue)
            {
                var paymentCardResult = await _paymentService.Value.AddNewCreditCardAsync(membershipId.Value, membership.LoggedInPersonId, _validatedCardToken, CardholderName);

                // If registration returns no card id, both responses are null and
                // SubmitDirectDebitAsync treats this as a failure.
                if (paymentCardResult?.PaymentCardId == null)
                {
                    return new Tuple<PaymentDetailsResponse, PaymentStatusResponse>(null, null);
                }

                paymentCardId = paymentCardResult.PaymentCardId;
            }

            PaymentStatusResponse paymentResponse = null;

            // Bank details are null here because the debit is tied to the card id.
            var directDebitResponse = await _paymentService.Value.ProcessDirectDebitDetailsAsync(
                membershipId.Value,
                null,
                _paymentFrequencyType.Value,
                NextDirectDebitPaymentDate.Value,
                membershipOrganisation,
                paymentCardId);

            if (hasCatchUpPayment)
            {
                paymentResponse = await ProcessOneOffPaymentAsync(membershipId, null, membershipOrganisation, paymentCardId, useLastPaidDate);
            }

            return new Tuple<PaymentDetailsResponse, PaymentStatusResponse>(directDebitResponse, paymentResponse);
        }

        /// <summary>
        /// Shared by both direct debit paths for the catch-up payment. The amount depends on the
        /// one-off flag, and the date is the renewal date for the primary action and the current
        /// time otherwise.
        /// </summary>
        private async Task<PaymentStatusResponse> ProcessOneOffPaymentAsync(long? membershipId, BankAccountDetails bankDetails, int membershipOrganisation, int? cardId, bool useLastPaidDate)
        {
            var amount = IsFromOneOffPaymentScreen ? _payToBeCoveredUntilPrice : _catchUpPaymentAmount;
            // For example, choosing the "pay on" summary line gives useLastPaidDate true, so
            // _renewalDate.Value is used and must be set.
            var date = useLastPaidDate ? _renewalDate.Value : DateTime.Now;

            var result = await _paymentService.Value.ProcessOneOffPaymentAsync(membershipId.Value, amount, date, bankDetails, membershipOrganisation, cardId);

            return result;
        }

        /// <summary>
        /// Pays the one-off amount from the bank account immediately.
        /// </summary>
        private async Task<PaymentStatusResponse> ProcessBankOneOffAsync()
        {
            var membership = _membershipService.Value.Membership;
            var membershipId = _membershipService.Value.MembershipId;

            if (!membershipId.HasValue || membership == null)
            {
                return null;
            }

            var accountBankDetails = BuildBankAccountDetails();
            var amount = IsFromOneOffPaymentScreen ? _payToBeCoveredUntilPrice : _catchUpPaymentAmount;
            // SubmitPaymentAsync calls this only under Option1, so the card id is null on that
            // path.
            var paymentCardId = PaymentMethod == FlowStep.Option2 ? _paymentCardId : null;
            var membershipOrganisation = membership.Organisation != null ? 1 : 0;

            return await _paymentService.Value.ProcessOneOffPaymentAsync(membershipId.Value, amount, DateTime.Now, accountBankDetails, membershipOrganisation, paymentCardId);
        }

        /// <summary>
        /// Registers the validated card on every call, even if _paymentCardId is set, and then pays
        /// the one-off amount with it immediately. LoggedInPersonId must have a value.
        /// </summary>
        private async Task<PaymentStatusResponse> ProcessCatchupPaymentAsync()
        {
            var membership = _membershipService.Value.Membership;
            var membershipId = _membershipService.Value.MembershipId;

            if (!membershipId.HasValue || membership == null)
            {
                return null;
            }

            var paymentCardResult = await _paymentService.Value.AddNewCreditCardAsync(membershipId.Value, membership.LoggedInPersonId.Value, _validatedCardToken, CardholderName);

            // No card id means no payment attempt; the null result becomes the error dialog in
            // SubmitPaymentAsync.
            if (paymentCardResult?.PaymentCardId == null)
            {
                return null;
            }

            var amount = IsFromOneOffPaymentScreen ? _payToBeCoveredUntilPrice : _catchUpPaymentAmount;
            var membershipOrganisation = membership.Organisation != null ? 1 : 0;

            return await _paymentService.Value.ProcessOneOffPaymentAsync(membershipId.Value, amount, DateTime.Now, null, membershipOrganisation, paymentCardResult.PaymentCardId);
        }

        /// <summary>
        /// Logs any exception but returns only HttpRequestException messages as error text; an
        /// empty string tells callers to use the response message.
        /// </summary>
        private async Task<string> LogExceptionAsync(Exception exception)
        {
            await _loggingService.Value.LogHandledExceptionAsync(exception);

            return exception is HttpRequestException ? exception.Message : string.Empty;
        }

        /// <summary>
        /// Built from the bound account properties, with an empty branch name.
        /// </summary>
        private BankAccountDetails BuildBankAccountDetails() => new ()
        {
            AccountName = AccountName,
            AccountNumber = AccountNumber,
            BsbNumber = AccountBsb,
            FinancialInstitutionName = AccountBankDetails,
            BranchName = string.Empty
        };

        /// <summary>
        /// async void because it is dispatched to the main thread from the timer callback. The
        /// guard flag allows only one expiry dialog per instance.
        /// </summary>
        private async void ShowCardVerificationExpired()
        {
            if (_checkPaymentPeriodHasEnded)
            {
                return;
            }

            // The flag is set before the first await, so a second dispatch that arrives while the
            // dialog is open returns at the guard above.
            _checkPaymentPeriodHasEnded = true;

            // The analytics event depends on the flow, and both record the card verification
            // expired error text.
            if (IsFromOneOffPaymentScreen)
            {
                _analyticsService.Value.LogEvent(AnalyticsEvents.Event_PaymentReview_PaymentFailureExpired_OneOff, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.Event_ErrorText, AnalyticsEvents.Event_CardVerificationExpired) }, false, false, null);
            }
            else
            {
                _analyticsService.Value.LogEvent(AnalyticsEvents.Event_PaymentReview_PaymentFailureExpired_Catchup, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.Event_ErrorText, AnalyticsEvents.Event_CardVerificationExpired) }, false, false, null);
            }

            await ((IDialogService)_dialogService.Value).ShowMessage(AppResources.CardVerificationExpiredContent, AppResources.CardVerificationExpiredTitle, AppResources.OkButton, null);

            // Navigation back happens only after the message is dismissed.
            _navigationService.Value.GoBack();
        }
    }
}
