/*
 * Drives a payment review screen that confirms either recurring direct debit details or a one-off
 * payment, paid from a bank account (ConfigSource.Local) or a credit card (ConfigSource.Remote).
 * LoadReviewModel copies a PaymentDetails7 into bindable properties and derives display text, and
 * it must run before any command is used. The confirmation commands go through SubmitPaymentAsync
 * or SubmitOneOffPaymentAsync, which call the payment service under a lock and then either
 * navigate to the result screen or show an error dialog. For card payments, a stored timer expires
 * the card validation, resets it and may send the user back.
 */
namespace App.Claims;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

public sealed class PaymentReviewViewModel : ViewModelBase
{
    public const string PaymentReviewRoute = "payment.review";

    /// <summary>
    /// Every service is wrapped in Lazy, so none is created until the first .Value access in a
    /// command or helper.
    /// </summary>
    private readonly Lazy<IConfigurationService> _configurationService;
    private readonly Lazy<IDateFormatter> _dateFormatter;
    private readonly Lazy<INavigationService> _navigationService;
    private readonly Lazy<IPdfViewer> _pdfViewer;
    private readonly Lazy<IExceptionLogger> _exceptionLogger;
    private readonly Lazy<IDeviceService> _deviceService;
    private readonly Lazy<IMembershipSession> _membershipSession;
    private readonly Lazy<IPaymentService> _paymentService;
    private readonly Lazy<IUserFeedbackService> _userFeedbackService;
    private readonly Lazy<IAnalyticsService> _analyticsService;
    private readonly Lazy<ICreditCardValidator> _creditCardValidator;
    private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
    private readonly Lazy<IStorageService> _storageService;
    private decimal _paymentFrequencyPrice;
    private ConfigSource _paymentMethod;
    private string _paymentMethodSubtitle;
    private string _accountName;
    private string _accountNumber;
    private string _accountBsb;
    private string _accountBankDetails;
    private string _cardholderName;
    private string _cardNumberMasked;
    /// <summary>
    /// Nullable because the model may not carry a card type; CardTypeText then comes from ToString
    /// on a null nullable, which gives an empty string.
    /// </summary>
    private CardType? _cardType;
    private string _cardTypeText;
    private string _cardExpiryDate;
    /// <summary>
    /// Token for a card that has been validated but not yet saved; it is used to register the card
    /// when _paymentCardId has no value.
    /// </summary>
    private string _validatedCardToken;
    /// <summary>
    /// Id of a saved card. When it is null, the card flow first registers a new card from
    /// _validatedCardToken.
    /// </summary>
    private int? _paymentCardId;
    private decimal _catchupPaymentPrice;
    private int _catchupPaymentDayGap;
    private DateTime _catchupPaymentGapStartDate;
    private DateTime? _nextDirectDebitPaymentDate;
    private PaymentFrequencyType? _paymentFrequency;
    private string _paymentButtonText;
    private string _directDebitFrequencyText;
    private DateTime? _datePaidTo;
    /// <summary>
    /// Card validation expiry timer; ScheduleDirectDebitTimerAsync replaces it and
    /// DisposeScheduledTimer clears it.
    /// </summary>
    private TimeoutCancellationSource _scheduledTimer;
    /// <summary>
    /// Set once so the expiry dialog is shown at most once per view model instance; nothing in this
    /// class resets it.
    /// </summary>
    private bool _isCardExpiredDialogShown;
    private bool _isFromOneOffPaymentScreen;
    private RelayCommand _serviceLevelAgreementCommand;
    private RelayCommand<bool> _reviewConfirmationCommand;
    private RelayCommand<string> _secondaryConfirmationCommand;
    private RelayCommand _backCommand;
    private DateTime _payToBeCoveredUntil;
    private decimal _payToBeCoveredUntilPrice;
    private DateTime _catchupPaymentGapEndDate;
    /// <summary>
    /// Initial count 1, so only one service agreement open runs at a time and later taps wait their
    /// turn.
    /// </summary>
    private readonly SemaphoreSlim _serviceAgreementLock = new SemaphoreSlim(1);
    /// <summary>
    /// Initial count 1, so payment submissions run one after another and a double tap cannot send
    /// two requests in parallel.
    /// </summary>
    private readonly SemaphoreSlim _paymentLock = new SemaphoreSlim(1);

    public PaymentReviewViewModel(Lazy<IConfigurationService> configurationService, Lazy<INavigationService> navigationService, Lazy<IDateFormatter> dateFormatter, Lazy<IPdfViewer> pdfViewer, Lazy<IExceptionLogger> exceptionLogger, Lazy<IDeviceService> deviceService, Lazy<IMembershipSession> membershipSession, Lazy<IPaymentService> paymentService, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IAnalyticsService> analyticsService, Lazy<ICreditCardValidator> creditCardValidator, Lazy<IStorageService> storageService, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
    {
        _configurationService = configurationService;
        _navigationService = navigationService;
        _dateFormatter = dateFormatter;
        _pdfViewer = pdfViewer;
        _exceptionLogger = exceptionLogger;
        _deviceService = deviceService;
        _membershipSession = membershipSession;
        _paymentService = paymentService;
        _userFeedbackService = userFeedbackService;
        _analyticsService = analyticsService;
        _creditCardValidator = creditCardValidator;
        _mainThreadDispatcher = mainThreadDispatcher;
        _storageService = storageService;
    }

    public string PaymentMethodSubtitle
    {
        get => _paymentMethodSubtitle;
        private set => base.SetProperty(ref _paymentMethodSubtitle, value, StringTable3.GetString(22515));
    }

    public string AccountName
    {
        get => _accountName;
        private set => base.SetProperty(ref _accountName, value, StringTable3.GetString(22481));
    }

    public string AccountNumber
    {
        get => _accountNumber;
        private set => base.SetProperty(ref _accountNumber, value, StringTable3.GetString(22395));
    }

    public string AccountBsb
    {
        get => _accountBsb;
        private set => base.SetProperty(ref _accountBsb, value, StringTable3.GetString(22274));
    }

    public string AccountBankDetails
    {
        get => _accountBankDetails;
        private set => base.SetProperty(ref _accountBankDetails, value, StringTable3.GetString(22303));
    }

    public string CardholderName
    {
        get => _cardholderName;
        private set => base.SetProperty(ref _cardholderName, value, StringTable3.GetString(22252));
    }

    public string CardNumberMasked
    {
        get => _cardNumberMasked;
        private set => base.SetProperty(ref _cardNumberMasked, value, StringTable3.GetString(22170));
    }

    public string CardTypeText
    {
        get => _cardTypeText;
        private set => base.SetProperty(ref _cardTypeText, value, StringTable3.GetString(22121));
    }

    public string CardExpiryDate
    {
        get => _cardExpiryDate;
        private set => base.SetProperty(ref _cardExpiryDate, value, StringTable3.GetString(23030));
    }

    public DateTime? NextDirectDebitPaymentDate
    {
        get => _nextDirectDebitPaymentDate;
        private set => base.SetProperty(ref _nextDirectDebitPaymentDate, value, StringTable3.GetString(22983));
    }

    public string DirectDebitFrequencyText
    {
        get => _directDebitFrequencyText;
        private set => base.SetProperty(ref _directDebitFrequencyText, value, StringTable3.GetString(22883));
    }

    public string CatchupPaymentPriceText
    {
        // Formatted on every read from _catchupPaymentPrice. It raises no change notification of
        // its own, so it reflects the values set by LoadReviewModel.
        get => string.Format(AppResources.PaymentCatchUpPaymentRequiredLabel, DecimalExtensions.ToClaimUnitText(_catchupPaymentPrice, UnitType.Dollar));
    }

    public string CatchupPaymentDurationText
    {
        get => string.Format(AppResources.PaymentReviewCatchupPaymentRequiredSubtitle, _catchupPaymentDayGap);
    }

    public DateTime CatchupPaymentGapStartDate
    {
        get => _catchupPaymentGapStartDate;
        private set => base.SetProperty(ref _catchupPaymentGapStartDate, value, StringTable3.GetString(22858));
    }

    /// <summary>
    /// The setter assigns the field directly and raises no property change, unlike
    /// CatchupPaymentGapStartDate.
    /// </summary>
    public DateTime CatchupPaymentGapEndDate
    {
        get => _catchupPaymentGapEndDate;
        private set => _catchupPaymentGapEndDate = value;
    }

    /// <summary>
    /// A catch-up payment exists only when all four values are set: a positive price, a positive
    /// day gap, and both gap dates different from DateTime.MinValue. For example, a price of 25, a
    /// gap of 14 and both dates set gives true. Every read also rewrites PaymentButtonText, using
    /// the catch-up label with the formatted price when true and the plain label when false.
    /// </summary>
    public bool HasCatchupPayment
    {
        get
        {
            if (_catchupPaymentPrice > decimal.Zero && _catchupPaymentDayGap > 0 && CatchupPaymentGapStartDate != DateTime.MinValue && CatchupPaymentGapEndDate != DateTime.MinValue)
            {
                PaymentButtonText = string.Format(AppResources.PaymentReviewCatchupBottomButtonLabel, DecimalExtensions.ToClaimUnitText(_catchupPaymentPrice, UnitType.Dollar));
                return true;
            }
            PaymentButtonText = AppResources.PaymentReviewBottomButtonLabel;
            return false;
        }
    }

    public string PaymentButtonText
    {
        get => _paymentButtonText;
        private set => base.SetProperty(ref _paymentButtonText, value, StringTable3.GetString(22746));
    }

    public ConfigSource PaymentMethod
    {
        get => _paymentMethod;
        private set => base.SetProperty(ref _paymentMethod, value, StringTable3.GetString(22696));
    }

    public bool IsFromOneOffPaymentScreen
    {
        get => _isFromOneOffPaymentScreen;
        private set => base.SetProperty(ref _isFromOneOffPaymentScreen, value, StringTable3.GetString(22583));
    }

    public string PayToBeCoveredUntilAmountText
    {
        get => DecimalExtensions.ToClaimUnitText(_payToBeCoveredUntilPrice, UnitType.Dollar);
    }

    public string PayToBeCoveredUntilText
    {
        // Only the date part of the cover-until value is formatted, so a time of day never shows.
        get => _dateFormatter.Value.FormatDate(_payToBeCoveredUntil.Date, DateFormat2.Iso);
    }

    public PaymentDetails7 PaymentReviewModel { get; private set; }

    public List<KeyValuePair<string, string>> AnalyticsContextData { get; private set; }

    /// <summary>
    /// Each command is created on first access and cached in its field through ??=, so bindings
    /// always get the same instance.
    /// </summary>
    public RelayCommand<bool> ReviewConfirmationCommand => _reviewConfirmationCommand ??= new RelayCommand<bool>(OnReviewConfirmed);

    public RelayCommand ServiceLevelAgreementCommand => _serviceLevelAgreementCommand ??= new RelayCommand(OpenServiceAgreement);

    public RelayCommand<string> SecondaryConfirmationCommand => _secondaryConfirmationCommand ??= new RelayCommand<string>(OnSecondaryConfirmation);

    public RelayCommand BackCommand => _backCommand ??= new RelayCommand(GoBack);

    /// <summary>
    /// Only card payments have a validation expiry, so bank account reviews return at once.
    /// </summary>
    public async Task ScheduleDirectDebitTimerAsync()
    {
        if (!_paymentMethod.Equals(ConfigSource.Remote))
        {
            return;
        }
        // Cancels any earlier timer so that repeated calls leave only one pending expiry.
        _scheduledTimer?.Cancel();
        DateTime? savedDate = await _storageService.Value.GetDateTimeAsync(StringTable3.GetString(23284));
        TimeSpan remainingTime = MaskingHelpers.GetRemainingTime(savedDate);
        // A zero remaining time means the saved validation has already lapsed, so expiry handling
        // runs at once instead of scheduling a timer.
        if (remainingTime == TimeSpan.Zero)
        {
            OnScheduledTimerElapsed(null);
        }
        else
        {
            // The remaining time is passed as both TimeSpan arguments; OnScheduledTimerElapsed
            // disposes the timer when it first runs.
            _scheduledTimer = new TimeoutCancellationSource(OnScheduledTimerElapsed, null, remainingTime, remainingTime);
        }
    }

    /// <summary>
    /// The null-conditional calls and the reset to null mean a second call does nothing.
    /// </summary>
    public void DisposeScheduledTimer()
    {
        _scheduledTimer?.Cancel();
        _scheduledTimer?.Dispose();
        _scheduledTimer = null;
    }

    /// <summary>
    /// Copies the model into fields and properties first; the three derived steps at the end read
    /// those values, so they must stay last.
    /// </summary>
    public void LoadReviewModel(PaymentDetails7 model)
    {
        PaymentReviewModel = model;
        AccountName = model.AccountName;
        AccountNumber = model.AccountNumber;
        AccountBankDetails = model.AccountBankDetails;
        AccountBsb = model.AccountBsb;
        CardholderName = model.CardholderName;
        CardNumberMasked = model.CardNumberMasked ?? string.Empty;
        _cardType = model.CardType;
        // Visa gets the localised label, and any other card type shows its enum name.
        CardTypeText = _cardType == CardType.VisaCard ? AppResources.PaymentCardVisaLabel : _cardType.ToString();
        CardExpiryDate = model.CardExpiryDate;
        _validatedCardToken = model.ValidatedCardToken;
        _paymentCardId = model.PaymentCardId;
        _paymentFrequencyPrice = model.PaymentFrequencyPrice;
        NextDirectDebitPaymentDate = model.NextDirectDebitPaymentDate;
        _paymentFrequency = model.PaymentFrequency;
        PaymentMethod = model.PaymentMethod;
        _catchupPaymentPrice = model.CatchupPaymentPrice;
        _catchupPaymentDayGap = model.CatchupPaymentDayGap;
        CatchupPaymentGapStartDate = model.CatchupPaymentGapStartDate;
        CatchupPaymentGapEndDate = model.CatchupPaymentGapEndDate;
        _datePaidTo = model.DatePaidTo;
        IsFromOneOffPaymentScreen = model.IsFromOneOffScreen;
        _payToBeCoveredUntil = model.PayToBeCoveredUntil;
        _payToBeCoveredUntilPrice = model.PayToBeCoveredUntilPrice;
        // Unless this is the one-off screen, NextDirectDebitPaymentDate must have a value here,
        // because UpdateDirectDebitFrequencyText reads .Value.
        UpdateDirectDebitFrequencyText();
        UpdatePaymentMethodSubtitle();
        // Reads HasCatchupPayment, so this call also sets PaymentButtonText for the first time.
        SetAnalyticsContext();
    }

    /// <summary>
    /// Builds the two choices offered for a catch-up payment: pay now, or pay on the paid-to date.
    /// Both use the catch-up price. _datePaidTo must have a value. OnSecondaryConfirmation treats
    /// the second entry as the deferred option.
    /// </summary>
    public List<string> GetPaymentSummaryLines()
    {
        return new List<string>() { string.Format(AppResources.PaymentReviewPayNow, DecimalExtensions.ToClaimUnitText(_catchupPaymentPrice, UnitType.Dollar)), string.Format(AppResources.PaymentReviewPayOn, DecimalExtensions.ToClaimUnitText(_catchupPaymentPrice, UnitType.Dollar), _dateFormatter.Value.FormatDate(_datePaidTo.Value.Date, DateFormat2.Iso)) };
    }

    /// <summary>
    /// Regular flow: sets up the recurring debit and, when a catch-up amount exists, also makes a
    /// one-off payment. Success is judged only on the recurring debit response, and
    /// HandlePaymentResult then checks the catch-up result.
    /// </summary>
    private async Task SubmitPaymentAsync(bool isSecondary)
    {
        if (HasCatchupPayment)
        {
            LogConfirmationEvent(isSecondary);
        }
        // With no network the check shows its own dialog; the error is logged and nothing is
        // submitted.
        if (!await _deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
        {
            LogPaymentError(AppResources.NoInternetConnection);
            return;
        }
        string errorMessage = string.Empty;
        PaymentResponse paymentResponse = null;
        PaymentStatusResponse oneOffResult = null;
        try
        {
            await _userFeedbackService.Value.ShowWaitAsync();
            // The wait indicator is shown before taking the lock, so a second tap shows the
            // spinner while it waits for the first submission.
            await _paymentLock.WaitAsync();
            long? membershipId = _membershipSession.Value.MembershipId;
            int? suffix = _membershipSession.Value.Suffix;
            // Returning here still runs the finally block; with no response the error dialog is
            // shown.
            if (!membershipId.HasValue || !suffix.HasValue)
            {
                return;
            }
            // Local is the bank account path and Remote the card path, matching the subtitle
            // chosen in UpdatePaymentMethodSubtitle.
            if (PaymentMethod == ConfigSource.Local)
            {
                (paymentResponse, oneOffResult) = await ProcessDirectDebitAsync(HasCatchupPayment, isSecondary);
            }
            else if (PaymentMethod == ConfigSource.Remote)
            {
                (paymentResponse, oneOffResult) = await ProcessCreditCardAsync(HasCatchupPayment, isSecondary);
            }
        }
        catch (Exception ex)
        {
            // Only an HttpRequestException gives a message here. Other exceptions leave it empty,
            // so the error text then comes from the response's first service message.
            errorMessage = await LogAndGetMessageAsync(ex);
        }
        finally
        {
            // The result is handled only after the spinner is dismissed and the lock released, so
            // navigation or dialogs never appear under the wait indicator.
            await _userFeedbackService.Value.DismissWaitAsync();
            _paymentLock.Release();
            if (paymentResponse != null && paymentResponse.Status == ServiceResponseStatus.Success)
            {
                HandlePaymentResult(oneOffResult, isSecondary);
            }
            else
            {
                await ShowPaymentErrorAsync(errorMessage, paymentResponse);
            }
        }
    }

    /// <summary>
    /// One-off flow from the one-off payment screen: a single payment with no recurring debit
    /// setup. It uses the same lock, spinner and error handling pattern as SubmitPaymentAsync.
    /// </summary>
    private async Task SubmitOneOffPaymentAsync()
    {
        if (!await _deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
        {
            LogPaymentError(AppResources.NoInternetConnection);
            return;
        }
        string errorMessage = string.Empty;
        PaymentStatusResponse paymentResult = null;
        try
        {
            await _userFeedbackService.Value.ShowWaitAsync();
            await _paymentLock.WaitAsync();
            long? membershipId = _membershipSession.Value.MembershipId;
            int? suffix = _membershipSession.Value.Suffix;
            if (!membershipId.HasValue || !suffix.HasValue)
            {
                return;
            }
            if (PaymentMethod == ConfigSource.Local)
            {
                paymentResult = await ProcessBankAccountOneOffAsync();
            }
            else if (PaymentMethod == ConfigSource.Remote)
            {
                paymentResult = await ProcessCreditCardOneOffAsync();
            }
        }
        catch (Exception ex)
        {
            errorMessage = await LogAndGetMessageAsync(ex);
        }
        finally
        {
            await _userFeedbackService.Value.DismissWaitAsync();
            _paymentLock.Release();
            if (paymentResult != null && paymentResult.Status == ServiceResponseStatus.Success)
            {
                // Even a successful response can carry a gateway rejection, so
                // HandleRejectedPaymentAsync decides between navigating and staying on screen.
                await HandleRejectedPaymentAsync(paymentResult);
            }
            else
            {
                await ShowPaymentErrorAsync(errorMessage, paymentResult);
            }
        }
    }

    /// <summary>
    /// A card payment with a rejection reason keeps the user on this screen with a gateway error
    /// message. Every other outcome resets card validation and opens the result screen in one-off
    /// mode.
    /// </summary>
    private async Task HandleRejectedPaymentAsync(PaymentStatusResponse paymentResult)
    {
        string rejectionReason = paymentResult?.Entity?.PaymentStatus?.RejectionReason;
        if (!string.IsNullOrEmpty(rejectionReason) && PaymentMethod == ConfigSource.Remote)
        {
            LogPaymentError(paymentResult.Entity.PaymentStatus.RejectionReason);
            await _userFeedbackService.Value.ShowMessage(AppResources.PaymentGatewayErrorBody, AppResources.PaymentGatewayErrorTitle);
            return;
        }
        _creditCardValidator.Value.UpdateValidation(null);
        NavigateToPaymentResult(false, false, true, false);
    }

    private void SetAnalyticsContext()
    {
        // The context list is only assigned when a catch-up payment exists; otherwise
        // AnalyticsContextData keeps its previous value, which is null on a fresh instance.
        if (HasCatchupPayment)
        {
            AnalyticsContextData = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text019, StringTable.Text317),
            };
        }
    }

    /// <summary>
    /// Matches the chosen text against the summary lines and ignores anything else. Picking the
    /// second line (pay on the paid-to date) sets isSecondary, so the catch-up is dated _datePaidTo
    /// instead of now.
    /// </summary>
    private void OnSecondaryConfirmation(string option)
    {
        if (GetPaymentSummaryLines().Contains(option))
        {
            bool isSecondary = GetPaymentSummaryLines().Last<string>().Equals(option);
            OnReviewConfirmed(isSecondary);
        }
    }

    /// <summary>
    /// Async void because it is a command handler; the submit methods catch their own exceptions.
    /// </summary>
    private async void OnReviewConfirmed(bool isSecondary = false)
    {
        if (IsFromOneOffPaymentScreen)
        {
            await SubmitOneOffPaymentAsync();
        }
        else
        {
            await SubmitPaymentAsync(isSecondary);
        }
    }

    private void LogConfirmationEvent(bool isSecondary)
    {
        string eventName = isSecondary ? StringTable.Text306 : StringTable.Text305;
        _analyticsService.Value.LogEvent(eventName, null, false, false);
    }

    private void NavigateToPaymentResult(bool isSecondary, bool hasCatchupPaymentError = false, bool isFromOneOffScreen = false, bool hasPaymentProviderError = false)
    {
        // One-off results carry DateTime.MinValue. Otherwise NextDirectDebitPaymentDate must have
        // a value.
        DateTime nextDirectDebitDate = isFromOneOffScreen ? DateTime.MinValue : NextDirectDebitPaymentDate.Value;
        // The catch-up price is sent only when a catch-up exists, and the paid-to date only for
        // the deferred option. Reading HasCatchupPayment here also refreshes PaymentButtonText.
        PaymentDetails6 paymentDetails = new PaymentDetails6 { AccountName = AccountName, AccountNumber = AccountNumber, PaymentMethod = PaymentMethod, PaymentMethodText = PaymentMethodSubtitle, CatchupPaymentPrice = (HasCatchupPayment ? _catchupPaymentPrice : default(decimal?)), DateProcessed = DateTime.UtcNow, NextDirectDebitDate = nextDirectDebitDate, DatePaidTo = isSecondary ? _datePaidTo : null, HasCatchupPaymentError = hasCatchupPaymentError, CardTypeText = CardTypeText, CardNumberMasked = CardNumberMasked, IsFromOneOffScreen = isFromOneOffScreen, HasPaymentProviderError = hasPaymentProviderError };
        // Leaving for the result screen ends the card expiry timer, so the expiry dialog cannot
        // pop up later.
        if (_paymentMethod.Equals(ConfigSource.Remote))
        {
            DisposeScheduledTimer();
        }
        _navigationService.Value.NavigateTo(StringTable3.GetString(22557), paymentDetails);
    }

    /// <summary>
    /// Does nothing on the one-off screen, where there is no recurring debit. A zero price switches
    /// to a template without the amount; for example, a price of 0 with a fortnightly frequency
    /// gives text with only the frequency name and the next date. A missing frequency passes a null
    /// name to the template.
    /// </summary>
    private void UpdateDirectDebitFrequencyText()
    {
        if (IsFromOneOffPaymentScreen)
        {
            return;
        }
        string nextPaymentDate = _dateFormatter.Value.FormatDate(NextDirectDebitPaymentDate.Value.Date, DateFormat2.Iso);
        string frequencyName = _paymentFrequency.HasValue ? PaymentFrequencyExtensions.GetPaymentFrequencyName(_paymentFrequency.Value) : null;
        if (_paymentFrequencyPrice != decimal.Zero)
        {
            string price = DecimalExtensions.ToClaimUnitText(_paymentFrequencyPrice, UnitType.Dollar);
            DirectDebitFrequencyText = string.Format(AppResources.PaymentReviewFrequencyAndDirectDebitValue, price, frequencyName, nextPaymentDate);
        }
        else
        {
            DirectDebitFrequencyText = string.Format(AppResources.PaymentReviewMissingFrequencyAndDirectDebitValue, frequencyName, nextPaymentDate);
        }
    }

    private void UpdatePaymentMethodSubtitle()
    {
        // Any method other than Local is labelled as credit card.
        PaymentMethodSubtitle = PaymentMethod.Equals(ConfigSource.Local) ? AppResources.BankAccountTabTitle : AppResources.CreditCardTabTitle;
    }

    /// <summary>
    /// Needs the network before opening. It shows the agreement in the PDF viewer when the device
    /// supports it, and otherwise as a web page. The analytics event is logged only after the open
    /// succeeds.
    /// </summary>
    private async void OpenServiceAgreement()
    {
        if (!await _deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
        {
            LogPaymentError(AppResources.NoInternetConnection);
            return;
        }
        try
        {
            await _serviceAgreementLock.WaitAsync();
            Uri agreementUri = await _configurationService.Value.GetUriAsync(ConfigurationKeys.DirectDebitServiceAgreementUrl);
            string title = AppResources.PaymentReviewDirectDebitAgreementLabel;
            if (_pdfViewer.Value.CanViewPdf)
            {
                await _pdfViewer.Value.DownloadAndViewPdfAsync(agreementUri, AppResources.GenericDownloadFailMessage, null, title);
            }
            else
            {
                _deviceService.Value.ShowWebPage(agreementUri, false);
            }
            _analyticsService.Value.LogEvent(StringTable.Text304, null, false, false);
        }
        catch (Exception ex)
        {
            // A failed fetch or open shows the generic technical issues dialog and logs the
            // exception, instead of letting it escape this async void method.
            await _userFeedbackService.Value.ShowTechnicalIssuesDialogAsync(null);
            await _exceptionLogger.Value.LogHandledExceptionAsync(ex);
        }
        finally
        {
            _serviceAgreementLock.Release();
        }
    }

    /// <summary>
    /// Runs when card validation lapses, either from the timer or directly when no time remains.
    /// The dialog goes through the main thread dispatcher because the timer can call back on
    /// another thread. Only an unsaved card (no _paymentCardId) triggers the dialog and back
    /// navigation; in every case the stored date and the validation are cleared.
    /// </summary>
    private void OnScheduledTimerElapsed(object state)
    {
        if (!_paymentCardId.HasValue)
        {
            _mainThreadDispatcher.Value.BeginInvokeOnMainThread(ShowCardExpiredDialog);
        }
        _storageService.Value.SaveDateTimeAsync(StringTable3.GetString(23412), null);
        _creditCardValidator.Value.UpdateValidation(null);
        DisposeScheduledTimer();
    }

    /// <summary>
    /// Empty messages are skipped. The event name depends on which screen is showing, and the
    /// payment method label and message go in as event parameters.
    /// </summary>
    private void LogPaymentError(string errorMessage)
    {
        if (string.IsNullOrEmpty(errorMessage))
        {
            return;
        }
        _analyticsService.Value.LogEvent(IsFromOneOffPaymentScreen ? StringTable.Text295 : StringTable.Text307, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text272, PaymentMethodSubtitle), new KeyValuePair<string, string>(StringTable.Text014, errorMessage) }, false, false);
    }

    private void GoBack()
    {
        _analyticsService.Value.LogEvent(StringTable.Text296, null, false, false);
        _navigationService.Value.GoBack();
    }

    /// <summary>
    /// Called only after the recurring debit succeeded. Card validation is always reset first. A
    /// failed or missing catch-up result navigates with the catch-up error flag. A card rejection
    /// reason sets both the catch-up and provider error flags. Otherwise the result is a plain
    /// success.
    /// </summary>
    private void HandlePaymentResult(PaymentStatusResponse oneOffResult, bool isSecondary)
    {
        _creditCardValidator.Value.UpdateValidation(null);
        if (!HasCatchupPayment)
        {
            NavigateToPaymentResult(isSecondary, false, false, false);
            return;
        }
        if (oneOffResult == null || oneOffResult.Status != ServiceResponseStatus.Success)
        {
            string errorMessage = oneOffResult?.Result?.FirstOrDefault<ServiceMessage>()?.Message;
            LogPaymentError(errorMessage);
            NavigateToPaymentResult(isSecondary, true, false, false);
            return;
        }
        string rejectionReason = oneOffResult.Entity?.PaymentStatus?.RejectionReason;
        if (!string.IsNullOrEmpty(rejectionReason) && PaymentMethod == ConfigSource.Remote)
        {
            NavigateToPaymentResult(isSecondary, true, false, true);
            return;
        }
        NavigateToPaymentResult(isSecondary, false, false, false);
    }

    /// <summary>
    /// The card validation reset happens only when the response is a PaymentResponse; a null
    /// response or any other type leaves it in place. An exception message takes priority over the
    /// response's first service message.
    /// </summary>
    private async Task ShowPaymentErrorAsync(string errorMessage, IApiResponse response)
    {
        if (response is PaymentResponse)
        {
            _creditCardValidator.Value.UpdateValidation(null);
        }
        string message = string.IsNullOrEmpty(errorMessage) ? response?.Result?.FirstOrDefault<ServiceMessage>()?.Message : errorMessage;
        LogPaymentError(message);
        await _userFeedbackService.Value.ShowTechnicalIssuesDialogAsync(null);
    }

    /// <summary>
    /// Sends the bank details with the frequency and next debit date. When a catch-up applies, the
    /// same bank details are used for the one-off payment. hasOrganisation is 1 when the membership
    /// has an organisation and 0 otherwise.
    /// </summary>
    private async Task<Tuple<PaymentResponse, PaymentStatusResponse>> ProcessDirectDebitAsync(bool hasCatchupPayment, bool isSecondary)
    {
        long? membershipId = _membershipSession.Value.MembershipId;
        if (!membershipId.HasValue)
        {
            return null;
        }
        int hasOrganisation = _membershipSession.Value.Membership?.Organisation != null ? 1 : 0;
        BankAccountDetails bankAccountDetails = CreateBankAccountDetails();
        PaymentResponse paymentResponse = await _paymentService.Value.ProcessDirectDebitDetailsAsync(membershipId.Value, bankAccountDetails, _paymentFrequency.Value, NextDirectDebitPaymentDate.Value, hasOrganisation, null);
        PaymentStatusResponse oneOffResult = null;
        if (hasCatchupPayment)
        {
            oneOffResult = await ProcessOneOffPaymentAsync(membershipId, bankAccountDetails, hasOrganisation, null, isSecondary);
        }
        return new Tuple<PaymentResponse, PaymentStatusResponse>(paymentResponse, oneOffResult);
    }

    /// <summary>
    /// Uses the saved card id if present; otherwise it registers the validated token as a new card
    /// first. If registration gives no card id, both responses are null, which the caller shows as
    /// a payment error.
    /// </summary>
    private async Task<Tuple<PaymentResponse, PaymentStatusResponse>> ProcessCreditCardAsync(bool hasCatchupPayment, bool isSecondary)
    {
        MembershipInfo membership = _membershipSession.Value.Membership;
        long? membershipId = _membershipSession.Value.MembershipId;
        if (!membershipId.HasValue || membership == null)
        {
            return null;
        }
        int hasOrganisation = _membershipSession.Value.Membership?.Organisation != null ? 1 : 0;
        int? paymentCardId = _paymentCardId;
        if (!paymentCardId.HasValue)
        {
            CreditCard creditCard = await _paymentService.Value.AddNewCreditCardAsync(membershipId.Value, membership.LoggedInPersonId, _validatedCardToken, CardholderName);
            if (creditCard == null || !creditCard.PaymentCardId.HasValue)
            {
                return new Tuple<PaymentResponse, PaymentStatusResponse>(null, null);
            }
            paymentCardId = creditCard.PaymentCardId;
        }
        // A null bank account together with a card id selects card payment for the recurring
        // debit.
        PaymentResponse paymentResponse = await _paymentService.Value.ProcessDirectDebitDetailsAsync(membershipId.Value, null, _paymentFrequency.Value, NextDirectDebitPaymentDate.Value, hasOrganisation, paymentCardId);
        PaymentStatusResponse oneOffResult = null;
        if (hasCatchupPayment)
        {
            oneOffResult = await ProcessOneOffPaymentAsync(membershipId, null, hasOrganisation, paymentCardId, isSecondary);
        }
        return new Tuple<PaymentResponse, PaymentStatusResponse>(paymentResponse, oneOffResult);
    }

    /// <summary>
    /// Amount: the cover-until price on the one-off screen, otherwise the catch-up price. Date:
    /// _datePaidTo for the deferred option, otherwise the current local time. For example, with a
    /// catch-up of 40 and isSecondary false, 40 is charged dated now.
    /// </summary>
    private async Task<PaymentStatusResponse> ProcessOneOffPaymentAsync(long? membershipId, BankAccountDetails bankAccountDetails, int hasOrganisation, int? paymentCardId, bool isSecondary)
    {
        decimal amount = IsFromOneOffPaymentScreen ? _payToBeCoveredUntilPrice : _catchupPaymentPrice;
        DateTime paymentDate = isSecondary ? _datePaidTo.Value : DateTime.Now;
        return await _paymentService.Value.ProcessOneOffPaymentAsync(membershipId.Value, amount, paymentDate, bankAccountDetails, hasOrganisation, paymentCardId);
    }

    private async Task<PaymentStatusResponse> ProcessBankAccountOneOffAsync()
    {
        MembershipInfo membership = _membershipSession.Value.Membership;
        long? membershipId = _membershipSession.Value.MembershipId;
        if (!membershipId.HasValue || membership == null)
        {
            return null;
        }
        BankAccountDetails bankAccountDetails = CreateBankAccountDetails();
        decimal amount = IsFromOneOffPaymentScreen ? _payToBeCoveredUntilPrice : _catchupPaymentPrice;
        // The card id is passed only for Remote; when called for a bank account it is null.
        int? paymentCardId = PaymentMethod != ConfigSource.Remote ? null : _paymentCardId;
        int hasOrganisation = membership.Organisation != null ? 1 : 0;
        return await _paymentService.Value.ProcessOneOffPaymentAsync(membershipId.Value, amount, DateTime.Now, bankAccountDetails, hasOrganisation, paymentCardId);
    }

    /// <summary>
    /// Always registers the validated token as a new card, even if _paymentCardId has a value. A
    /// registration without an id returns null, which the caller shows as an error.
    /// </summary>
    private async Task<PaymentStatusResponse> ProcessCreditCardOneOffAsync()
    {
        MembershipInfo membership = _membershipSession.Value.Membership;
        long? membershipId = _membershipSession.Value.MembershipId;
        if (!membershipId.HasValue || membership == null)
        {
            return null;
        }
        CreditCard creditCard = await _paymentService.Value.AddNewCreditCardAsync(membershipId.Value, membership.LoggedInPersonId.Value, _validatedCardToken, CardholderName);
        if (creditCard == null || !creditCard.PaymentCardId.HasValue)
        {
            return null;
        }
        decimal amount = IsFromOneOffPaymentScreen ? _payToBeCoveredUntilPrice : _catchupPaymentPrice;
        int hasOrganisation = membership.Organisation != null ? 1 : 0;
        return await _paymentService.Value.ProcessOneOffPaymentAsync(membershipId.Value, amount, DateTime.Now, null, hasOrganisation, creditCard.PaymentCardId);
    }

    private async Task<string> LogAndGetMessageAsync(Exception exception)
    {
        await _exceptionLogger.Value.LogHandledExceptionAsync(exception);
        // Only HTTP failures expose their message to the caller; other exception types return an
        // empty string.
        return exception is HttpRequestException ? exception.Message : string.Empty;
    }

    /// <summary>
    /// Built from the displayed account properties; BranchName is always sent as an empty string.
    /// </summary>
    private BankAccountDetails CreateBankAccountDetails()
    {
        return new BankAccountDetails
        {
            AccountName = AccountName,
            AccountNumber = AccountNumber,
            BsbNumber = AccountBsb,
            FinancialInstitutionName = AccountBankDetails,
            BranchName = string.Empty
        };
    }

    /// <summary>
    /// Shows the card verification expired message once and then navigates back, so the user has to
    /// validate the card again. The analytics event name depends on whether this is the one-off
    /// screen.
    /// </summary>
    private async void ShowCardExpiredDialog()
    {
        if (_isCardExpiredDialogShown)
        {
            return;
        }
        _isCardExpiredDialogShown = true;
        if (IsFromOneOffPaymentScreen)
        {
            _analyticsService.Value.LogEvent(StringTable.Text301, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text014, StringTable.Text314) }, false, false);
        }
        else
        {
            _analyticsService.Value.LogEvent(StringTable.Text328, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text014, StringTable.Text314) }, false, false);
        }
        await _userFeedbackService.Value.ShowMessage(AppResources.CardVerificationExpiredContent, AppResources.CardVerificationExpiredTitle, AppResources.OkButton, null);
        _navigationService.Value.GoBack();
    }
}
