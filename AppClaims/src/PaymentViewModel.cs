using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Constants;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using Refit;

namespace App.Claims;

/// <summary>
/// Represents the payment view model class.
/// </summary>
public sealed class PaymentViewModel : DeactivatableBase, INavigable, IAccountSessionService
{
    /// <summary>
    /// Navigation inbound key.
    /// </summary>
    public const string PaymentOptionKey = "payment.option";

    /// <summary>
    /// Represents the lazy payment service.
    /// </summary>
    private readonly Lazy<CoverMembershipService> paymentQueryService;

    /// <summary>
    /// Represents the lazy payment api service.
    /// </summary>
    private readonly Lazy<IPaymentApi> paymentApiService;

    private readonly Lazy<ILoggingService> lazyLoggingService;

    /// <summary>
    /// Represents the lazy navigation service.
    /// </summary>
    private readonly Lazy<NavigationService> navigationService;
    private readonly Lazy<IExtendedDialogService> lazyUserDialogService;
    private readonly Lazy<IDateFormatter> lazyDateFormatter;
    private readonly Lazy<IMainThreadDispatcher> lazyDispatcherService;
    private readonly Lazy<IDeviceCapabilities> lazyInternetConnectivityService;
    private readonly Lazy<MembershipService> lazyMembershipService;
    private readonly Lazy<IAnalyticsTracker> lazyAnalyticsService;
    private readonly Lazy<IChatService> lazyChatService;
    /// <summary>
    /// One permit only, which serialises calls to SetPaymentDataAsync.
    /// </summary>
    private readonly SemaphoreSlim paymentDetailsLock = new SemaphoreSlim(1);
    /// <summary>
    /// Shown in the pending banner when the payment has no date.
    /// </summary>
    private const string Minus = "-";
    /// <summary>
    /// A fixed culture for the premium amount, used with Currency below.
    /// </summary>
    private static readonly System.Globalization.CultureInfo ParticularCulture =
        System.Globalization.CultureInfo.GetCultureInfo("en-AU");
    /// <summary>
    /// Currency with exactly two decimals.
    /// </summary>
    private const string Currency = "{0:C2}";

    private string amountModified;
    private string nextDaymentDateModified;
    private string paymentDateLabel;
    private string nextPaymentLabel;
    private string directDebitAccountLabelModified;
    private string nextPaymentDateModified;
    private string paymentCardAccountNameModified;
    private string paymentCardAccountNumberModified;
    private string directDebitLinkLabel;
    private string directDebitAccessibilityLabelModified;
    private string cardAccessibilityLabelModified;
    private PaymentOptionType? paymentType;
    private PaymentOption paymentOption;
    private CardType? paymentCardType;
    private string bannerMessageBody;
    private string bannerMessageTitle;
    private string bannerActionButtonTitle;
    private bool bannerVisibility;
    private bool pendingPaymentBannerVisibility;
    private bool hasDirectDebitSetup;
    private bool? isInArrears;
    private bool hideDirectDebitButton;
    private bool isServiceCallInProgress;
    private bool isCheckingNetworkAvailability;
    private RelayCommand manageDirectDebitCommand;
    private RelayCommand oneOffLayoutPaymentCommand;
    private RelayCommand payNowCommand;
    private RelayCommand dismissCommand;

    /// <summary>
    /// Initializes a new instance of the <see cref="PaymentViewModel"/> class.
    /// </summary>
    /// <param name="paymentQueryService">
    /// A lazy payment service instance.
    /// </param>
    /// <param name="paymentApiService">
    /// A lazy payment api service instance.
    /// </param>
    /// <param name="lazyLoggingService">
    /// A lazy logging service instance.
    /// </param>
    /// <param name="lazyNavigationService">
    /// A lazy navigation service instance.
    /// </param>
    /// <param name="lazyUserDialogService">
    /// A lazy user dialog service instance.
    /// </param>
    /// <param name="lazyDateFormatter">
    /// A lazy date formatter instance.
    /// </param>
    /// <param name="lazyDispatcherService">
    /// A lazy dispatcher service instance.
    /// </param>
    /// <param name="lazyInternetConnectivityService">
    /// A lazy internet connectivity service instance.
    /// </param>
    /// <param name="lazyMembershipService">
    /// A lazy membership service instance.
    /// </param>
    /// <param name="lazyAnalyticsService">
    /// A lazy analytics service instance.
    /// </param>
    /// <param name="lazyChatService">
    /// A lazy chat service instance.
    /// </param>
    public PaymentViewModel(
        Lazy<CoverMembershipService> paymentQueryService,
        Lazy<IPaymentApi> paymentApiService,
        Lazy<ILoggingService> lazyLoggingService,
        Lazy<NavigationService> lazyNavigationService,
        Lazy<IExtendedDialogService> lazyUserDialogService,
        Lazy<IDateFormatter> lazyDateFormatter,
        Lazy<IMainThreadDispatcher> lazyDispatcherService,
        Lazy<IDeviceCapabilities> lazyInternetConnectivityService,
        Lazy<MembershipService> lazyMembershipService,
        Lazy<IAnalyticsTracker> lazyAnalyticsService,
        Lazy<IChatService> lazyChatService)
    {
        this.paymentQueryService = paymentQueryService;
        this.paymentApiService = paymentApiService;
        this.lazyLoggingService = lazyLoggingService;
        this.navigationService = lazyNavigationService;
        this.lazyUserDialogService = lazyUserDialogService;
        this.lazyDateFormatter = lazyDateFormatter;
        this.lazyDispatcherService = lazyDispatcherService;
        this.lazyInternetConnectivityService = lazyInternetConnectivityService;
        this.lazyMembershipService = lazyMembershipService;
        this.lazyAnalyticsService = lazyAnalyticsService;
        this.lazyChatService = lazyChatService;
        // Loading starts on the thread pool so construction returns at once. The task is
        // discarded, so an exception thrown while loading never reaches the code that created this
        // view model.
        _ = Task.Run(this.CheckViewModelUpdates);
    }

    /// <summary>
    /// Gets the NavigableKey.
    /// </summary>
    public string NavigableKey => ViewNames.HomeScreenView;

    /// <summary>
    /// Gets the back stack of the current screen.
    /// </summary>
    public IEnumerable<string> BackStack => new[] { ViewNames.MainView };

    /// <summary>
    /// Gets the manage direct debit command.
    /// </summary>
    public RelayCommand ManageDirectDebitCommand =>
        this.manageDirectDebitCommand ??= new RelayCommand(this.Navigate);

    /// <summary>
    /// Gets the one of payment command.
    /// </summary>
    public RelayCommand OneOffLayoutPaymentCommand =>
        this.oneOffLayoutPaymentCommand ??= new RelayCommand(this.MakeOneOffPayment);

    /// <summary>
    /// Gets the pay now payment command.
    /// </summary>
    public RelayCommand PayNowCommand =>
        this.payNowCommand ??= new RelayCommand(this.HandlePaymentOptionSelectedEvent);

    /// <summary>
    /// Gets the dismiss command.
    /// </summary>
    public RelayCommand DismissCommand =>
        this.dismissCommand ??= new RelayCommand(this.HandleBannerDismissEvent);

    /// <summary>
    /// Gets or sets the payment amount.
    /// </summary>
    public string PaymentAmount
    {
        get => this.amountModified;
        set => this.SetProperty(ref this.amountModified, value);
    }

    /// <summary>
    /// Gets or sets the flag to determine if user has direct debit setup or not.
    /// </summary>
    public bool HasDirectDebitSetup
    {
        get => this.hasDirectDebitSetup;
        set => this.SetProperty(ref this.hasDirectDebitSetup, value);
    }

    /// <summary>
    /// Gets or sets the payment date.
    /// </summary>
    public string PaymentDate
    {
        get => this.nextDaymentDateModified;
        set => this.SetProperty(ref this.nextDaymentDateModified, value);
    }

    /// <summary>
    /// Gets or sets the payment Frequency Text.
    /// </summary>
    public string PaymentFrequencyDisplayText
    {
        get => this.nextPaymentLabel;
        set => this.SetProperty(ref this.nextPaymentLabel, value);
    }

    /// <summary>
    /// Gets the account name.
    /// </summary>
    public string AccountName
    {
        get => this.paymentCardAccountNameModified;
        private set => this.SetProperty(ref this.paymentCardAccountNameModified, value);
    }

    /// <summary>
    /// Gets the account number.
    /// </summary>
    public string AccountNumber
    {
        get => this.paymentCardAccountNumberModified;
        private set => this.SetProperty(ref this.paymentCardAccountNumberModified, value);
    }

    /// <summary>
    /// Gets or sets the account detail label.
    /// </summary>
    public string AccountDetailLabel
    {
        get => this.nextPaymentDateModified;
        set => this.SetProperty(ref this.nextPaymentDateModified, value);
    }

    /// <summary>
    /// Gets the card accessibility label.
    /// </summary>
    public string CardAccessibilityLabel
    {
        get => this.cardAccessibilityLabelModified;
        private set => this.SetProperty(ref this.cardAccessibilityLabelModified, value);
    }

    /// <summary>
    /// Gets the Direct Debit accessibility label.
    /// </summary>
    public string DirectDebitAccessibilityLabel
    {
        get => this.directDebitAccessibilityLabelModified;
        private set => this.SetProperty(ref this.directDebitAccessibilityLabelModified, value);
    }

    /// <summary>
    /// Gets the direct debit link label.
    /// </summary>
    public string DirectDebitLinkLabel
    {
        get => this.directDebitLinkLabel;
        private set => this.SetProperty(ref this.directDebitLinkLabel, value);
    }

    /// <summary>
    /// Gets the date label.
    /// </summary>
    public string PaymentDateLabel
    {
        get => this.paymentDateLabel;
        private set => this.SetProperty(ref this.paymentDateLabel, value);
    }

    /// <summary>
    /// Gets the payment type.
    /// </summary>
    public PaymentOptionType? PaymentType
    {
        get => this.paymentType;
        set => this.SetProperty(ref this.paymentType, value);
    }

    /// <summary>
    /// Gets the payment option.
    /// </summary>
    public PaymentOption PaymentOption
    {
        get => this.paymentOption;
        private set => this.SetProperty(ref this.paymentOption, value);
    }

    /// <summary>
    /// Gets the credit card type.
    /// </summary>
    public CardType? CreditCardType
    {
        get => this.paymentCardType;
        set => this.SetProperty(ref this.paymentCardType, value);
    }

    /// <summary>
    /// Gets a value indicating whether banner is displayed or not.
    /// </summary>
    public bool BannerVisibility
    {
        get => this.bannerVisibility;
        private set => this.SetProperty(ref this.bannerVisibility, value);
    }

    /// <summary>
    /// Gets a value indicating whether the pending payment banner is displayed or not.
    /// </summary>
    public bool PendingPaymentBannerVisibility
    {
        get => this.pendingPaymentBannerVisibility;
        private set => this.SetProperty(ref this.pendingPaymentBannerVisibility, value);
    }

    /// <summary>
    /// Gets the banner body message.
    /// </summary>
    public string BannerMessageBody
    {
        get => this.bannerMessageBody;
        private set => this.SetProperty(ref this.bannerMessageBody, value);
    }

    /// <summary>
    /// Gets the banner message title.
    /// </summary>
    public string BannerMessageTitle
    {
        get => this.bannerMessageTitle;
        private set => this.SetProperty(ref this.bannerMessageTitle, value);
    }

    /// <summary>
    /// Gets the banner action button title.
    /// </summary>
    public string BannerActionButtonTitle
    {
        get => this.bannerActionButtonTitle;
        private set => this.SetProperty(ref this.bannerActionButtonTitle, value);
    }

    /// <summary>
    /// Gets a value indicating whether the Direct Debit button is hidden or not.
    /// true - hidden, false - visible.
    /// </summary>
    public bool HideDirectDebitButton
    {
        get => this.hideDirectDebitButton;
        private set => this.SetProperty(ref this.hideDirectDebitButton, value);
    }

    /// <summary>
    /// Loads the payment details and shows either the pending payment banner or the arrears banner.
    /// </summary>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    private async Task CheckViewModelUpdates()
    {
        // Placeholders stay visible until SetPaymentInformationDataAsync replaces them.
        this.PaymentAmount = AppResources.PlaceholderDefault;
        this.PaymentDate = AppResources.PlaceholderDefault;
        // Payment data must load before the banner check, because it sets isInArrears, which
        // CheckAndLoadBanner reads.
        await this.SetPaymentDataAsync();
        var lastPaymentTransactions = await this.paymentQueryService.Value
            .GetPendingSinglePaymentTransactionsAsync();
        // A pending single payment takes precedence over arrears. The arrears banner is only
        // checked when nothing is pending, or later when the pending banner is dismissed.
        if (!ArrayUtil.IsNullOrEmpty(lastPaymentTransactions))
        {
            // Only the first pending transaction is described in the banner.
            this.ShowPendingPaymentBanner(lastPaymentTransactions.FirstOrDefault());
            return;
        }

        await this.CheckAndLoadBanner();
    }

    /// <summary>
    /// Shows the banner for a pending single payment.
    /// </summary>
    /// <param name="pendingPayment">The pending payment.</param>
    private void ShowPendingPaymentBanner(StatusResponse pendingPayment)
    {
        // A pending payment without a date shows Minus in place of the date.
        this.BannerMessageBody = string.Format(
            AppResources.PendingPaymentBannerDescription,
            CurrencyExtensions.ToCurrencyForUnit(Convert.ToDecimal(pendingPayment.Amount), UnitType.Dollar),
            pendingPayment.PaymentDate.HasValue
                ? this.lazyDateFormatter.Value.FormatDate(pendingPayment.PaymentDate.Value, DateFormat2.Numeric)
                : Minus);
        this.BannerMessageTitle = AppResources.PendingPaymentBannerTitle;
        this.PendingPaymentBannerVisibility = true;
        this.lazyAnalyticsService.Value.LogEvent(
            AnalyticsEvents.PendingPaymentBannerViewed,
            new List<KeyValuePair<string, string>>
                { new(AnalyticsEvents.Action, AnalyticsEvents.BannerDisplayed) });
    }

    private async Task CheckAndLoadBanner()
    {
        // A null isInArrears (state not known) is treated as not in arrears and hides the banner.
        if (!this.isInArrears.HasValue || !this.isInArrears.Value)
        {
            this.BannerVisibility = false;
            return;
        }

        AccountBalance arrearsDetails = null;
        try
        {
            arrearsDetails = await this.paymentQueryService.Value
                .GetArrearsDetailsAsync();
        }
        catch (Exception exception)
        {
            this.lazyAnalyticsService.Value.LogEvent(
                AnalyticsEvents.ArrearsSummaryFetchFailed,
                new List<KeyValuePair<string, string>>() { new(AnalyticsEvents.Status, exception.Message) });
            await this.lazyLoggingService.Value.LogHandledExceptionAsync(exception);
        }

        // When the arrears fetch fails it is tracked and logged, and no message is shown.
        // BannerVisibility keeps its current value.
        if (arrearsDetails == null)
        {
            return;
        }

        PaymentDetails3 paymentOptions = null;
        try
        {
            paymentOptions = await this.paymentQueryService.Value
                .GetCurrentPaymentDetailsAsync();
        }
        catch (Exception exception)
        {
            // The same analytics event covers both failed fetches, so the event alone does not
            // tell which call failed.
            this.lazyAnalyticsService.Value.LogEvent(
                AnalyticsEvents.ArrearsSummaryFetchFailed,
                new List<KeyValuePair<string, string>>() { new(AnalyticsEvents.Status, exception.Message) });
            await this.lazyLoggingService.Value.LogHandledExceptionAsync(exception);
        }

        if (paymentOptions == null)
        {
            return;
        }

        // A missing paid-to date leaves that slot of the message empty rather than showing a dash.
        DateTime? datePaidToDate = paymentOptions.DatePaidTo;
        this.BannerMessageBody = string.Format(
            AppResources.HomeScreenArrearsCoveredMessage,
            CurrencyExtensions.ToCurrencyForUnit(arrearsDetails.OutstandingAmountToday, UnitType.Dollar),
            datePaidToDate.HasValue
                ? this.lazyDateFormatter.Value.FormatDate(datePaidToDate.Value.Date, DateFormat2.Numeric)
                : string.Empty);
        this.BannerActionButtonTitle = AppResources.ArrearsCoveredPayNowLabel;
        this.BannerMessageTitle = AppResources.OutstandingBalanceLabel;
        this.BannerVisibility = true;
        this.lazyAnalyticsService.Value.LogEvent(AnalyticsEvents.ArrearsCoveredBannerViewed,
            new List<KeyValuePair<string, string>>
                { new(AnalyticsEvents.Action, AnalyticsEvents.Navigation) });
    }

    /// <summary>
    /// Updates AccountName, AccountNumber, AccountDetailLabel and CreditCardType
    /// from the direct debit details according to the payment type.
    /// </summary>
    /// <param name="paymentType">Direct debit details.</param>
    private void SetAccountDetails(PaymentDetails2 paymentType)
    {
        this.DirectDebitLinkLabel = AppResources.ManageDirectDebitLinkLabel;

        switch (this.PaymentType)
        {
            case PaymentOptionType.BankAccount:
                this.AccountName = paymentType?.BankAccount?.AccountName ?? string.Empty;
                this.AccountNumber = paymentType?.BankAccount?.AccountNumber ?? string.Empty;
                // Masking runs after the empty fallback, so a missing number yields a masked empty
                // string.
                this.AccountNumber = DataMasker.MaskAllButLastFour(this.AccountNumber);
                this.AccountDetailLabel = $"{this.AccountName}{AppResources.BulletWithSpaces}{this.AccountNumber}";
                break;
            case PaymentOptionType.PayPal:
                // The email address is also kept in directDebitAccountLabelModified.
                this.AccountDetailLabel = this.directDebitAccountLabelModified = paymentType.PayPal.EmailAddress;
                this.AccountDetailLabel = this.directDebitAccountLabelModified;
                break;
            case PaymentOptionType.PaymentCard:
                // This case does not assign AccountName, so the label uses the value it already
                // holds.
                this.AccountNumber = DataMasker.MaskAccountNumber(paymentType?.CreditCard?.CardNumberMasked ?? string.Empty);
                // A missing card type falls back to NotConnected.
                this.CreditCardType = paymentType?.CreditCard?.CardType ?? CardType.Unknown;
                this.AccountDetailLabel = $"{this.AccountName}{AppResources.BulletWithSpaces}{this.AccountNumber}";
                break;
            // Other types clear the name and number but leave AccountDetailLabel unchanged.
            default:
                this.AccountName = "";
                this.AccountNumber = "";
                break;
        }

        this.SetUiProperties();
    }

    /// <summary>
    /// Provides payment card data so bindings can get updated.
    /// </summary>
    private void SetUiProperties()
    {
        // AgentBranch plans are announced with cover expiry instead of frequency, amount and next
        // payment, matching the date label choice.
        this.CardAccessibilityLabel = this.PaymentOption == PaymentOption.AgentBranch
            ? $"{AppResources.PaymentScheduleLabel} {AppResources.MainScreenCoverExpiry} {this.PaymentDate}"
            : $"{AppResources.PaymentScheduleLabel} {this.PaymentFrequencyDisplayText} {this.PaymentAmount} {AppResources.NextPaymentLabel} {this.PaymentDate}";
        // Cards announce the card type instead of the payment type. A null nullable enum turns
        // into an empty string here.
        var paymentOption = this.PaymentType == PaymentOptionType.PaymentCard
            ? this.CreditCardType.ToString()
            : this.PaymentType.ToString();
        this.DirectDebitAccessibilityLabel =
            $"{AppResources.DirectDebitStatusLabel} {AppResources.DirectDebitStatus} {paymentOption} {this.AccountDetailLabel}";
    }

    /// <summary>
    /// Make API call to fetch the payment details of user and
    /// update payment amount and payment date.
    /// </summary>
    private async Task SetPaymentDataAsync()
    {
        try
        {
            // The wait dialog is shown before the lock is taken, and the finally block always
            // dismisses it. Exceptions from either fetch still reach the caller.
            await this.lazyUserDialogService.Value.ShowWaitAsync();
            // The lock has a single permit, so payment-detail loads run one at a time.
            await this.paymentDetailsLock.WaitAsync();
            PaymentDetails3 paymentOptions = await this.paymentQueryService.Value.GetCurrentPaymentDetailsAsync();
            PaymentDetails2 directDebitDetails = await this.paymentQueryService.Value.GetCurrentDirectDebitDetailsAsync();
            await this.SetPaymentInformationDataAsync(paymentOptions, directDebitDetails);
        }
        finally
        {
            this.paymentDetailsLock.Release();
            await this.lazyUserDialogService.Value.DismissWaitAsync();
        }
    }

    /// <summary>
    /// Set the payment information such as payment amount and next payment date and direct debit status.
    /// </summary>
    /// <param name="paymentOptions">Set payment information.</param>
    /// <param name="directDebitDetails">Direct debit details.</param>
    private async Task SetPaymentInformationDataAsync(
        PaymentDetails3 paymentOptions,
        PaymentDetails2 directDebitDetails)
    {
        // All bound properties are updated on the main thread so the UI bindings refresh there.
        await this.lazyDispatcherService.Value.InvokeOnMainThreadAsync(() =>
        {
            // No direct debit details means NoDirectDebit.
            this.PaymentType = directDebitDetails?.PaymentType ?? PaymentOptionType.Unknown;
            this.HasDirectDebitSetup = this.paymentQueryService.Value.HasDirectDebitSetup();
            // A missing plan gives the enum's zero value.
            this.PaymentOption = paymentOptions?.PaymentOption ?? default;
            this.PaymentDateLabel = string.Format(this.PaymentOption == PaymentOption.AgentBranch
                ? AppResources.MainScreenCoverExpiry
                : AppResources.NextPaymentLabel);
            // The fixed culture keeps the amount format independent of the device. Example: 123.4
            // becomes "$123.40".
            this.PaymentAmount = paymentOptions?.PremiumAmount is { }
                ? string.Format(
                    ParticularCulture, Currency,
                    Convert.ToDecimal(paymentOptions.PremiumAmount))
                : AppResources.PlaceholderDefault;
            this.PaymentFrequencyDisplayText =
                this.GetPaymentFrequencyDisplayText(paymentOptions);
            this.UpdateDates(paymentOptions, directDebitDetails);

            // This is stored for CheckAndLoadBanner, which runs after this method.
            this.isInArrears = this.lazyMembershipService?.Value.IsInArrears;
            if (this.isInArrears.HasValue)
            {
                DateTime? datePaidToDate = paymentOptions?.DatePaidTo;
                if (datePaidToDate.HasValue)
                {
                    // The button is hidden only when the member is in arrears, the plan is
                    // AgentBranch and the paid-to date is earlier than the current UTC time. If
                    // the arrears flag or the date is missing, the previous value is kept.
                    this.HideDirectDebitButton = this.isInArrears.Value &&
                        this.PaymentOption == PaymentOption.AgentBranch &&
                        datePaidToDate.Value < DateTime.UtcNow;
                }
            }

            // With direct debit set up, SetAccountDetails builds both accessibility labels through
            // SetUiProperties. Without it they are built below with the generic payment message.
            if (this.HasDirectDebitSetup)
            {
                this.SetAccountDetails(directDebitDetails);
                return;
            }

            this.CardAccessibilityLabel = this.PaymentOption == PaymentOption.AgentBranch
                ? $"{AppResources.PaymentScheduleLabel} {AppResources.MainScreenCoverExpiry} {this.PaymentDate}"
                : $"{AppResources.PaymentScheduleLabel} {this.PaymentFrequencyDisplayText} {this.PaymentAmount} {AppResources.NextPaymentLabel} {this.PaymentDate}";
            this.DirectDebitAccessibilityLabel = AppResources.PaymentMessageLabel;
        });
    }

    private void UpdateDates(PaymentDetails3 paymentOptions, PaymentDetails2 directDebitDetails)
    {
        // This starts as null. When there is no plan, or neither date is usable, N/A is shown.
        DateTime? paymentDate = null;
        if (paymentOptions != null)
        {
            if (paymentOptions.NextPaymentDueDate.HasValue && paymentOptions.DatePaidTo.HasValue)
            {
                // The due date is after the paid-to date, so the due date is shown. Example: due
                // 10 March, paid to 1 March, shows 10 March.
                if (paymentOptions.NextPaymentDueDate > paymentOptions.DatePaidTo)
                {
                    paymentDate = paymentOptions.NextPaymentDueDate.Value.Date;
                }
                else if (paymentOptions.NextPaymentDueDate < paymentOptions.DatePaidTo)
                {
                    // The member is paid ahead of the due date. The label becomes next payment
                    // when direct debit details exist and cover expiry otherwise, which overrides
                    // the label chosen earlier.
                    this.PaymentDateLabel = string.Format(directDebitDetails != null
                        ? AppResources.NextPaymentLabel
                        : AppResources.MainScreenCoverExpiry);
                    DateTime dateNow = DateTime.Now.Date;
                    // This uses the local date. Example: paid to 30 June, due 15 June, today 20
                    // June, shows 30 June; if today were 10 June it would show 15 June.
                    paymentDate = dateNow <= paymentOptions.NextPaymentDueDate
                        ? paymentOptions.NextPaymentDueDate
                        : paymentOptions.DatePaidTo;
                }
                else
                {
                    // Equal dates show the paid-to date.
                    paymentDate = paymentOptions.DatePaidTo.Value.Date;
                }
            }
            else if (paymentOptions.DatePaidTo.HasValue)
            {
                // Only the paid-to date is known, so it is shown even when there is no due date.
                paymentDate = paymentOptions.DatePaidTo.Value.Date;
            }
        }

        this.PaymentDate = paymentDate.HasValue
            ? this.lazyDateFormatter.Value.FormatDate(paymentDate.Value.Date, DateFormat2.Numeric)
            : "N/A";
    }

    /// <summary>
    /// Called when dismissing the banner.
    /// </summary>
    private async void HandleBannerDismissEvent()
    {
        // Dismissing the pending banner goes on to check arrears, so the arrears banner can appear
        // next. Otherwise the arrears banner itself is hidden.
        if (this.PendingPaymentBannerVisibility)
        {
            this.lazyAnalyticsService.Value.LogEvent(AnalyticsEvents.PendingPaymentBannerDismissed);
            this.PendingPaymentBannerVisibility = false;
            await this.CheckAndLoadBanner();
        }
        else
        {
            this.lazyAnalyticsService.Value.LogEvent(AnalyticsEvents.ArrearsCoveredBannerDismissed);
            this.BannerVisibility = false;
        }
    }

    /// <summary>
    /// Shows the pending payment dialog and launches chat when the user asks for assistance.
    /// </summary>
    /// <param name="includeAssistance">Indicates whether assistance was offered.</param>
    /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
    private async Task ShowPendingPaymentAlertAndLoadNativeChat(bool includeAssistance = false)
    {
        this.lazyAnalyticsService.Value.LogEvent(
            includeAssistance ? AnalyticsEvents.PendingPaymentAlertWithAssistance : AnalyticsEvents.PendingPaymentAlertAvailable);
        await this.lazyUserDialogService.Value.ShowMessage(
            AppResources.PendingPaymentDialogDescription,
            AppResources.PendingPaymentDialogTitle,
            AppResources.OkButton,
            AppResources.PaymentAssistanceMenuItem,
            async (result) =>
            {
                // The flag is cleared when the dialog answers, so a further dialog can only open
                // after this one is answered.
                this.isServiceCallInProgress = false;
                // A true result ends here; any other answer launches chat.
                if (result)
                {
                    return;
                }

                if (await this.lazyChatService.Value.InitialiseAndLaunchChatAsync())
                {
                    // The analytics event is logged only when chat actually launched.
                    this.lazyAnalyticsService.Value.LogEvent(
                        includeAssistance ? AnalyticsEvents.PendingPaymentAssistanceChatLaunched : AnalyticsEvents.PendingPaymentChatLaunched);
                }
            });
    }

    /// <summary>
    /// Navigates to the direct debit screen, or shows the pending payment dialog
    /// when the user has direct debit setup and a single payment is still pending.
    /// </summary>
    private async void Navigate()
    {
        // This flag blocks repeated taps while a check is running. Every exit path below must
        // clear it, or the command stops responding.
        if (this.isCheckingNetworkAvailability)
        {
            return;
        }

        this.isCheckingNetworkAvailability = true;
        try
        {
            bool isNetworkAvailable = await this.lazyInternetConnectivityService.Value
                .CheckNetworkAvailabilityWithErrorDialogAsync();
            if (!isNetworkAvailable)
            {
                this.isCheckingNetworkAvailability = false;
                return;
            }

            // The pending-payment check only happens when direct debit is set up and the service
            // confirms its date condition. Otherwise the flow goes straight to navigation.
            var whenInFuture = this.HasDirectDebitSetup;
            if (whenInFuture)
            {
                whenInFuture = await this.paymentQueryService.Value.CheckDptDateInPastAndNextDdDateInFutureAsync();
            }

            if (whenInFuture)
            {
                var lastPaymentTransactionsForExistingUsers =
                    await this.paymentQueryService.Value.GetPendingSinglePaymentTransactionsAsync();
                if (!ArrayUtil.IsNullOrEmpty(lastPaymentTransactionsForExistingUsers))
                {
                    // A pending-payment dialog is already open, so no second one is shown.
                    if (this.isServiceCallInProgress)
                    {
                        this.isCheckingNetworkAvailability = false;
                        return;
                    }

                    this.isServiceCallInProgress = true;
                    await this.ShowPendingPaymentAlertAndLoadNativeChat();
                    this.isCheckingNetworkAvailability = false;
                    return;
                }
            }

            // Navigation runs on the main thread after NavigateToDirectDebitAsync's delay.
            await this.lazyDispatcherService.Value.InvokeOnMainThreadAsync(this.NavigateToDirectDebitAsync);
            this.isCheckingNetworkAvailability = false;
        }
        catch (Exception exception)
        {
            this.isCheckingNetworkAvailability = false;
            await this.lazyLoggingService.Value.LogHandledExceptionAsync(exception);
        }
    }

    /// <summary>
    /// Starts a one-off payment, or shows the pending payment dialog when a single payment is pending.
    /// </summary>
    private async void MakeOneOffPayment()
    {
        // This is the same re-entry guard as Navigate. Pay-now shares it because it calls this
        // method.
        if (this.isCheckingNetworkAvailability)
        {
            return;
        }

        this.isCheckingNetworkAvailability = true;
        try
        {
            bool isNetworkAvailable = await this.lazyInternetConnectivityService.Value
                .CheckNetworkAvailabilityWithErrorDialogAsync();
            if (!isNetworkAvailable)
            {
                this.isCheckingNetworkAvailability = false;
                return;
            }

            var lastPaymentTransactions =
                await this.paymentQueryService.Value.GetPendingSinglePaymentTransactionsAsync();
            // Pending payments are checked before any direct debit condition, unlike in Navigate. The
            // dialog here offers assistance.
            if (!ArrayUtil.IsNullOrEmpty(lastPaymentTransactions))
            {
                if (this.isServiceCallInProgress)
                {
                    this.isCheckingNetworkAvailability = false;
                    return;
                }

                this.isServiceCallInProgress = true;
                await this.ShowPendingPaymentAlertAndLoadNativeChat(true);
                this.isCheckingNetworkAvailability = false;
                return;
            }

            var isDirectDebitDateToday = this.HasDirectDebitSetup;
            if (isDirectDebitDateToday)
            {
                isDirectDebitDateToday = await this.paymentQueryService.Value.CheckUserDirectDebitDateInBetweenToday();
            }

            // When the direct debit date falls today, the method ends with no dialog and no
            // navigation.
            if (isDirectDebitDateToday)
            {
                this.isCheckingNetworkAvailability = false;
                return;
            }

            // It stays null when the status call throws an ApiException, which sends the user to
            // UpdateDirectDebitView.
            SystemStatus paymentSystemStatus = null;
            try
            {
                await this.lazyUserDialogService.Value.ShowWaitAsync();
                paymentSystemStatus = await this.paymentApiService.Value.CheckPaymentSystemStatusAsync(
                    CancellationToken.None);
            }
            catch (ApiException apiException)
            {
                await this.lazyLoggingService.Value.LogHandledExceptionAsync(apiException);
            }
            finally
            {
                // The decision runs in finally, so it happens whether or not the status call failed.
                var isPaymentFeatureOn = await this.paymentQueryService.Value.IsPaymentFeatureOnAsync();
                await this.lazyUserDialogService.Value.DismissWaitAsync();

                // ManageDirectDebitView needs the system to be available, the feature to be on and
                // CheckUserDirectDebitDetailsAsync to return true. If only the last check fails,
                // nothing happens.
                if (paymentSystemStatus is not null
                    && paymentSystemStatus.SystemAvailable
                    && isPaymentFeatureOn)
                {
                    var paymentDetails = await this.paymentQueryService.Value.CheckUserDirectDebitDetailsAsync();
                    if (paymentDetails)
                    {
                        this.navigationService.Value.NavigateTo(ViewNames.ManageDirectDebitView);
                    }
                }
                else
                {
                    this.navigationService.Value.NavigateTo(ViewNames.UpdateDirectDebitView);
                }
            }

            this.isCheckingNetworkAvailability = false;
        }
        catch (Exception exception)
        {
            this.isCheckingNetworkAvailability = false;
            await this.lazyLoggingService.Value.LogHandledExceptionAsync(exception);
        }
    }

    /// <summary>
    /// Handle Payment option selected event.
    /// </summary>
    private void HandlePaymentOptionSelectedEvent()
    {
        this.lazyAnalyticsService.Value.LogEvent(AnalyticsEvents.PendingPaymentBannerTapped);
        // This is not awaited because MakeOneOffPayment is async void, so the analytics event is
        // logged before the payment flow finishes.
        this.MakeOneOffPayment();
    }

    private string GetPaymentFrequencyDisplayText(PaymentDetails3 paymentOptions)
    {
        // A missing plan gives empty text. A missing frequency still fills the template, with an
        // empty value.
        if (paymentOptions == null)
        {
            return string.Empty;
        }

        var frequency = paymentOptions.PaymentFrequency.HasValue
            ? PaymentFrequencyExtensions.GetPaymentFrequencyLabel(paymentOptions.PaymentFrequency.Value)
            : string.Empty;
        return string.Format(AppResources.PremiumFormatLabel, frequency);
    }

    private async Task NavigateToDirectDebitAsync()
    {
        await Task.Delay(200);
        // HasDirectDebitSetup is passed to the target screen as its navigation parameter.
        this.navigationService.Value.NavigateTo(ViewNames.DirectDebitView, this.HasDirectDebitSetup);
    }
}
