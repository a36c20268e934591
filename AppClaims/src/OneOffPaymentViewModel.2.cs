/*
 * Drives a one-off payment screen: it loads the member's current payment plan, picks a default
 * cover-until date, and each time that date changes it fetches either an arrears balance or a
 * catch-up amount. The fetched figures become formatted amounts, an info message and an
 * accessibility summary. Construction registers three messenger handlers and starts
 * InitialiseAsync on a background task, which resets amounts and the date, reads the arrears flag
 * and then runs LoadPaymentDetailsAsync under a semaphore. Setting SelectedDate, except while
 * restoring, calls StartDateCalculation, which cancels the previous fetch so only the latest date
 * is applied, while a failed fetch puts the previous date back through RestoreSelectedDate. The
 * review command validates the selected bank or card tab and navigates on with a PaymentDetails4
 * built from the chosen date and the parsed amount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// The selected tab, the bank and card child models and SetProperty all come from the generic
    /// payment base class; this type adds the date, amount and dialog logic on top of them.
    /// </summary>
    public sealed class OneOffPaymentViewModel : PaymentBaseViewModel<OneOffPaymentViewModel>
    {
        public const string UpliftedPaymentTopic = "payments.upliftedoneoffpayment";
        
        /// <summary>
        /// Two-decimal currency format, always applied with displayCulture, so 30m becomes
        /// "$30.00"; BuildPaymentDetails parses that text back with the same culture, so both sides
        /// must keep using it.
        /// </summary>
        private const string CurrencyFormat = "{0:C2}";
        /// <summary>
        /// Year-month-day layout with dashes, used only to turn SelectedDate into the text that the
        /// arrears lookup takes.
        /// </summary>
        private const string ArrearsDateFormat = "yyyy-MM-dd";
        private const decimal ZeroAmount = 0m;
        private const string NoArrearsDetailsMessage = "No arrears details";
        private const string NoCatchupDetailsMessage = "No catchup payment details";
        /// <summary>
        /// The two texts below are searched for in a failed fetch's exception message; if either is
        /// found, the failure is treated as an account issue rather than a technical one.
        /// </summary>
        private const string AccountIssueErrorCode = "RCCR";
        private const string UnprocessableEntityMessage = "Unprocessable Entity";
        /// <summary>
        /// Fixed en-AU culture for every amount string, so formatting and parsing do not follow the
        /// device culture.
        /// </summary>
        private readonly CultureInfo displayCulture = CultureInfo.GetCultureInfo("en-AU");
        /// <summary>
        /// Each Lazy service is created on its first .Value access, not when this model is
        /// constructed.
        /// </summary>
        private readonly Lazy<CoverMembershipService> coverMembershipService;
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<NavigationService> navigationService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IDateFormatter> dateFormatter;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<ISharedMessenger> messenger;
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;
        private readonly Lazy<CardValidationBase> cardValidation;
        private readonly Lazy<IChatService> chatService;
        /// <summary>
        /// One-slot semaphore, so overlapping LoadPaymentDetailsAsync calls, from construction and
        /// from a home-items refresh, run one after the other instead of interleaving their writes.
        /// </summary>
        private readonly SemaphoreSlim paymentDetailsLock = new(1);
        /// <summary>
        /// Set while a technical or account issue dialog is open, so a second failure during that
        /// time does not stack another dialog on top.
        /// </summary>
        private bool isIssueDialogShowing;
        /// <summary>
        /// True only inside RestoreSelectedDate; the SelectedDate setter checks it to skip both the
        /// change analytics and a new fetch.
        /// </summary>
        private bool isRestoringSelectedDate;
        /// <summary>
        /// Set from the exception text of the latest failed arrears or catch-up fetch; while it is
        /// true, the review command shows the account issue dialog instead of going on.
        /// </summary>
        private bool hasAccountIssue;
        /// <summary>
        /// The last date whose details were loaded or applied; a failed or empty fetch rolls
        /// SelectedDate back to it.
        /// </summary>
        private DateTime lastSelectedDate;
        private bool isInArrears;
        private DateTime? coveredUntilDate;
        private DateTime? paymentDate;
        private string paymentAmount;
        /// <summary>
        /// Numeric twin of OutstandingAmount; HasOutstandingAmount reads this value, not the
        /// formatted text.
        /// </summary>
        private decimal outstandingAmountValue;
        private string outstandingAmount;
        /// <summary>
        /// Numeric twin of SuggestedAmount, read by HasSuggestedAmount.
        /// </summary>
        private decimal suggestedAmountValue;
        private string suggestedAmount;
        private bool showInfoMessage;
        private bool highlightInfoMessage;
        /// <summary>
        /// True once SetNavigationAmount has supplied a fixed amount; from then on amount resets,
        /// date resets, both fetches and the outstanding and suggested rows are all skipped.
        /// </summary>
        private bool hasNavigationParameters;
        /// <summary>
        /// Worked out in LoadPaymentDetailsAsync for plans that are not agent/branch;
        /// ShowPaymentDoneAlertAsync shows its alert only when this is true.
        /// </summary>
        private bool isCoveredBeforePayment;
        /// <summary>
        /// Set while the payment-done alert is open; both issue dialogs are suppressed until
        /// OnPaymentDoneAlertDismissed clears it.
        /// </summary>
        private bool isPaymentDoneAlertShowing;
        private string infoMessageTitle;
        private string infoMessageDescription;
        private string suggestedAmountTitle;
        private string suggestedAmountDescription;
        private string paymentDetailsAccessibilityText;
        private DateTime selectedDate;
        private ContactMethod selectedPaymentMethod;
        private PaymentOption paymentOption;
        private RelayCommand backCommand;
        private RelayCommand reviewCommand;
        private RelayCommand resetSelectedDateCommand;
        /// <summary>
        /// Token source of the fetch started by the most recent SelectedDate change; each new
        /// change cancels it and replaces it with a fresh one.
        /// </summary>
        private CancellationTokenSource dateCalculationCancellation;
        private Action dismissMethodViewAction;
        private OneOffPaymentDetails oneOffPaymentModel;

        /// <summary>
        /// Hands the shared services to the base class and keeps its own references to them; the
        /// secure key store is passed only to the base.
        /// </summary>
        public OneOffPaymentViewModel(
                System.Lazy<CoverMembershipService> coverMembershipService, 
                System.Lazy<MembershipService> membershipService,
                System.Lazy<IExtendedDialogService> dialogService,
                System.Lazy<ILoggingService> loggingService,
                System.Lazy<IAnalyticsTracker> analyticsTracker,
                System.Lazy<IDateFormatter> dateFormatter,
                System.Lazy<IMainThreadDispatcher> mainThreadDispatcher,
                System.Lazy<NavigationService> navigationService,
                System.Lazy<IDeviceCapabilities> deviceCapabilities,
                System.Lazy<CardValidationBase> cardValidation,
                System.Lazy<ISecureKeyStore> secureKeyStore,
                System.Lazy<ISharedMessenger> messenger,
                System.Lazy<IChatService> chatService) : base(
                coverMembershipService, dialogService, loggingService, analyticsTracker, mainThreadDispatcher, navigationService, deviceCapabilities, cardValidation, secureKeyStore)
        {
            this.coverMembershipService = coverMembershipService;
            this.membershipService = membershipService;
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.loggingService = loggingService;
            this.analyticsTracker = analyticsTracker;
            this.dateFormatter = dateFormatter;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.deviceCapabilities = deviceCapabilities;
            this.cardValidation = cardValidation;
            this.messenger = messenger;
            this.chatService = chatService;

            // Tells other banking payment views that this model is from the upliefed payment model
            BankAccountViewModel.IsFromOneOffScreen = true;
            CreditCardViewModel.IsFromOneOffScreen = true;

            // Each registration is undone in OnDeactivated. Until then, a home-items change reruns
            // the initialisation, a payment selection shows the done alert, and a refresh request
            // rereads the arrears flag.
            this.messenger.Value.Register<RefreshRequestedMessage>(this, this.OnRefreshRequested);
            this.messenger.Value.Register<HomeItemsChangedMessage>(this, this.OnHomeItemsChanged);
            this.messenger.Value.Register<PaymentSelectedMessage>(this, this.OnPaymentSelected);

            // Initialisation is started on the thread pool and not awaited, so the constructor
            // returns before any payment details are loaded, and property changes from loading
            // arrive later from that task.
            Task.Run(async () => await this.InitialiseAsync());
        }

        public string NavigableKey => nameof(OneOffPaymentViewModel);
        
        /// <summary>
        /// Each command is created on first access and the same instance is returned after that.
        /// </summary>
        public RelayCommand BackCommand => this.backCommand ??= new RelayCommand(this.OnBackClicked);

        public RelayCommand ReviewCommand => this.reviewCommand ??= new RelayCommand(this.OnReviewClicked);

        public RelayCommand ResetSelectedDateCommand => this.resetSelectedDateCommand ??= new RelayCommand(this.ResetSelectedDate);

        public Action DismissMethodViewAction
        {
            get => this.dismissMethodViewAction;
            set => this.dismissMethodViewAction = value;
        }

        public bool IsInArrears
        {
            get => this.isInArrears;
            private set => this.SetProperty(ref this.isInArrears, value);
        }

        public string PaymentAmount
        {
            get => this.paymentAmount;
            set => this.SetProperty(ref this.paymentAmount, value);
        }

        public string OutstandingAmount
        {
            get => this.outstandingAmount;
            private set
            {
                // The dependent properties are raised again only when SetProperty reports a
                // change, so setting the same text twice sends no extra notifications.
                if (this.SetProperty(ref this.outstandingAmount, value))
                {
                    this.OnPropertyChanged(nameof(this.HasOutstandingAmount));
                    this.OnPropertyChanged(nameof(this.PaymentDetailsAccessibilityText));
                    this.OnPropertyChanged(nameof(this.BuildAccessibilityText));
                }
            }
        }

        public string SuggestedAmount
        {
            get => this.suggestedAmount;
            private set
            {
                // Same pattern as OutstandingAmount: HasSuggestedAmount and the accessibility text
                // are raised again only on a real change.
                if (this.SetProperty(ref this.suggestedAmount, value))
                {
                    this.OnPropertyChanged(nameof(this.HasSuggestedAmount));
                    this.OnPropertyChanged(nameof(this.PaymentDetailsAccessibilityText));
                    this.OnPropertyChanged(nameof(this.BuildAccessibilityText));
                }
            }
        }

        /// <summary>
        /// A navigation amount hides this row even when the value is positive; with no navigation
        /// amount, an outstandingAmountValue of 25 shows it and 0 hides it.
        /// </summary>
        public bool HasOutstandingAmount => !this.HasNavigationParameters && this.outstandingAmountValue > 0m;

        public bool HasSuggestedAmount => !this.HasNavigationParameters && this.suggestedAmountValue > 0m;

        public bool HasNavigationParameters
        {
            get => this.hasNavigationParameters;
            set => this.SetProperty(ref this.hasNavigationParameters, value);
        }

        public bool HighlightInfoMessage
        {
            get => this.highlightInfoMessage;
            private set => this.SetProperty(ref this.highlightInfoMessage, value);
        }

        public bool ShowInfoMessage
        {
            get => this.showInfoMessage;
            private set => this.SetProperty(ref this.showInfoMessage, value);
        }

        public string InfoMessageTitle
        {
            get => this.infoMessageTitle;
            private set => this.SetProperty(ref this.infoMessageTitle, value);
        }

        public string InfoMessageDescription
        {
            get => this.infoMessageDescription;
            private set => this.SetProperty(ref this.infoMessageDescription, value);
        }

        public string SuggestedAmountTitle
        {
            get => this.suggestedAmountTitle;
            private set => this.SetProperty(ref this.suggestedAmountTitle, value);
        }

        public string SuggestedAmountDescription
        {
            get => this.suggestedAmountDescription;
            private set => this.SetProperty(ref this.suggestedAmountDescription, value);
        }

        public string PaymentDetailsAccessibilityText
        {
            get => this.paymentDetailsAccessibilityText;
            private set => this.SetProperty(ref this.paymentDetailsAccessibilityText, value);
        }

        public ContactMethod SelectedPaymentMethod
        {
            get => this.selectedPaymentMethod;
            private set => this.SetProperty(ref this.selectedPaymentMethod, value);
        }

        public PaymentOption PaymentOption
        {
            get => this.paymentOption;
            private set => this.SetProperty(ref this.paymentOption, value);
        }

        public string CoveredUntilDateLabel => AppResources.DigitalCardCoveredUntilLabel;

        public string CoveredUntilDateValue => this.FormatDate(this.CoveredUntilDate);

        public string PaymentDateLabel => AppResources.PaymentsMenuItemLabelDirectDebit;

        public string PaymentDateValue => this.FormatDate(this.PaymentDate);

        public string PayButtonText => AppResources.UpliftedOneOffPaymentReviewLabel;

        public DateTime? CoveredUntilDate
        {
            get => this.coveredUntilDate;
            private set
            {
                // An unchanged value stops here; otherwise the formatted CoveredUntilDateValue is
                // raised as well, so bindings to the display text refresh.
                if (!this.SetProperty(ref this.coveredUntilDate, value))
                {
                    return;
                }

                this.OnPropertyChanged(nameof(this.CoveredUntilDate));
                this.OnPropertyChanged(nameof(this.CoveredUntilDateValue));
            }
        }

        public DateTime? PaymentDate
        {
            get => this.paymentDate;
            private set
            {
                // Same as CoveredUntilDate: a real change also raises PaymentDateValue, so the
                // displayed date follows.
                if (!this.SetProperty(ref this.paymentDate, value))
                {
                    return;
                }

                this.OnPropertyChanged(nameof(this.PaymentDate));
                this.OnPropertyChanged(nameof(this.PaymentDateValue));
            }
        }

        public DateTime SelectedDate
        {
            get => this.selectedDate;
            set
            {
                // The date-changed event is logged only when a date was already held (the field is
                // no longer MinValue), the new value differs, and no restore is running, so the
                // first assignment and rollbacks are not counted as user changes.
                if (this.selectedDate != DateTime.MinValue)
                {
                    if (this.selectedDate != value)
                    {
                        if (!this.isRestoringSelectedDate)
                        {
                            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.OneOffPaymentDateChanged);
                        }
                    }
                }

                // An unchanged date returns here, so setting the same date again never refetches.
                if (!this.SetProperty(ref this.selectedDate, value))
                {
                    return;
                }

                // A restore stops before recalculation; without this, rolling back after a failed
                // fetch would start another fetch for the old date.
                if (this.isRestoringSelectedDate)
                {
                    return;
                }

                // Every other real change fetches arrears or catch-up figures for the new date in
                // the background.
                this.StartDateCalculation();
            }
        }

        public OneOffPaymentDetails OneOffPaymentModel
        {
            get => this.oneOffPaymentModel;
            private set => this.oneOffPaymentModel = value;
        }

        public void LogPageViewed()
        {
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.OneOffPaymentPageViewed);
        }

        public void LogPaymentStarted()
        {
            // The event chosen depends on IsInArrears as it was last read from the membership
            // service.
            this.analyticsTracker.Value.LogEvent(this.IsInArrears ? AnalyticsEvents.ArrearsPaymentStarted : AnalyticsEvents.OneOffPaymentStarted);
        }

        /// <summary>
        /// Copies a saved model onto the screen, then ResetSelectedDate replaces the copied date
        /// with the default unless a navigation amount is set. Both assignments to SelectedDate can
        /// start a fetch if they change the date.
        /// </summary>
        public void ApplyPaymentModel(OneOffPaymentDetails paymentModel)
        {
            this.OneOffPaymentModel = paymentModel;
            this.PaymentDate = paymentModel.DateCoveredTo;
            this.SelectedDate = paymentModel.SelectedDate;
            this.PaymentAmount = paymentModel.PayTodayAmount;
            this.OutstandingAmount = paymentModel.OutstandingBalance;
            this.SuggestedAmount = paymentModel.AmountSuggested;

            this.ResetSelectedDate();
        }

        /// <summary>
        /// Fixes the amount that came from navigation: setting HasNavigationParameters first stops
        /// later resets and fetches from overwriting it. Because both amount rows are then hidden,
        /// the rebuilt accessibility text falls to the pay-today form.
        /// </summary>
        public void SetNavigationAmount(decimal amount)
        {
            this.HasNavigationParameters = true;
            this.PaymentAmount = amount.ToCurrencyForUnit(UnitType.Dollar);
            this.PaymentDetailsAccessibilityText = this.BuildAccessibilityText();
        }

        public async Task ShowPaymentDoneAlertAsync()
        {
            // The alert appears only when the loaded plan was found covered through its next
            // payment date.
            if (!this.isCoveredBeforePayment)
            {
                return;
            }

            // This flag blocks issue dialogs while the alert is open; OnPaymentDoneAlertDismissed
            // clears it and navigates back.
            this.isPaymentDoneAlertShowing = true;

            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.PaymentDoneAlertShown);

            await this.dialogService.Value.ShowMessage(
                    AppResources.DirectDebitDoneAlertBody,
                    AppResources.DirectDebitDoneAlertTitle,
                    AppResources.OkButton,
                    this.OnPaymentDoneAlertDismissed);
        }

        /// <summary>
        /// Returns true when both dates are known and cover runs up to or past the payment date.
        /// For example, covered until day 20 with payment due on day 15 gives true, covered until
        /// day 10 gives false, and a null date on either side gives false.
        /// </summary>
        public bool IsCoveredUntilBeforePayment()
        {
            DateTime? coveredUntilDate = this.CoveredUntilDate;
            DateTime? paymentDate = this.PaymentDate;
            if (coveredUntilDate == null || paymentDate == null)
            {
                return false;
            }

            return coveredUntilDate.GetValueOrDefault() >= paymentDate.GetValueOrDefault();
        }

        protected override void OnDeactivated()
        {
            // Undoes the three registrations made in the constructor before the base deactivation
            // runs.
            this.messenger.Value.Unregister<HomeItemsChangedMessage>(this);
            this.messenger.Value.Unregister<RefreshRequestedMessage>(this);
            this.messenger.Value.Unregister<PaymentSelectedMessage>(this);

            base.OnDeactivated();
        }

        protected override void SelectedTabIndexChanged()
        {
            base.SelectedTabIndexChanged();

            // Tab 0 is the bank account tab and tab 1 the card tab, the same mapping
            // OnReviewClicked and BuildPaymentDetails use; any other index logs nothing.
            switch (this.SelectedTabIndex)
            {
                case 0:
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.BankAccountTabSelected);
                    break;
                case 1:
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.CreditCardTabSelected);
                    break;
            }
        }

        /// <summary>
        /// The order of steps matters. Amounts are zeroed unless a navigation amount exists, the
        /// default date is set and saved as the rollback point, and the arrears flag is read before
        /// LoadPaymentDetailsAsync, because that flag picks both the agent/branch default date and
        /// which fetch StartDateCalculation runs.
        /// </summary>
        private async Task InitialiseAsync()
        {
            this.ResetAmounts(this.HasNavigationParameters == false);

            this.PaymentDetailsAccessibilityText = this.BuildAccessibilityText();

            // This runs before the plan is loaded, so it uses whatever PaymentOption and dates are
            // already held, which are the defaults on the first run.
            this.ResetSelectedDate();
            this.SaveSelectedDate();
            this.UpdateArrearsStatus();

            await this.LoadPaymentDetailsAsync();
        }

        private async Task LoadPaymentDetailsAsync()
        {
            try
            {
                // The wait sits inside the try, so the finally below always releases the slot,
                // whether loading succeeds or fails.
                await this.paymentDetailsLock.WaitAsync();

                PaymentPlan paymentPlan = await this.coverMembershipService.Value.GetCurrentPaymentDetailsAsync();

                // When no plan comes back, the option falls to the enum's default value.
                this.PaymentOption = (paymentPlan?.PaymentOption).GetValueOrDefault();
                // Falls back to MinValue, so CoveredUntilDate is never null after a load and the
                // later .Value reads on it work.
                this.CoveredUntilDate = paymentPlan?.DatePaidTo ?? DateTime.MinValue;

                // For agent/branch plans, the reference payment date is the furthest selectable
                // month ahead. The default cover date is today plus 30 when in arrears; otherwise
                // it is the day after cover ends if cover reaches at least 30 days out, else today
                // plus 30. For example, cover 45 days ahead gives day 46, and cover 9 days ahead
                // gives today plus 30.
                if (this.PaymentOption == PaymentOption.AgentBranch)
                {
                    this.PaymentDate = DateTime.Today.AddMonths(this.coverMembershipService.Value.MaximumSelectableMonths);
                    this.SelectedDate = this.IsInArrears
                        ? DateTime.Today.AddDays(30)
                        : (this.CoveredUntilDate!.Value - DateTime.Today).TotalDays >= 30
                            ? this.CoveredUntilDate!.Value.AddDays(1)
                            : DateTime.Today.AddDays(30);
                }
                else
                {
                    // Other plans use the next due date, or MinValue when there is none, as both
                    // the reference date and the default cover date.
                    this.PaymentDate = paymentPlan?.NextPaymentDueDate ?? DateTime.MinValue;
                    this.SelectedDate = this.PaymentDate!.Value;
                    // Stored for ShowPaymentDoneAlertAsync; it is false whenever no plan was
                    // returned.
                    this.isCoveredBeforePayment = paymentPlan != null && this.IsCoveredUntilBeforePayment();
                }

                // The loaded default becomes the rollback point for any later failed fetch.
                this.SaveSelectedDate();
            }
            catch (Exception exception)
            {
                // Any failure while loading is logged and reported as a technical issue.
                await this.loggingService.Value.LogHandledExceptionAsync(exception);
                await this.ShowTechnicalIssuesAsync();
            }
            finally
            {
                this.paymentDetailsLock.Release();
            }
        }

        /// <summary>
        /// Fetches the arrears balance for the selected date while a wait indicator is shown;
        /// nothing is fetched when a navigation amount is set. A superseded request ends silently,
        /// a failure rolls the date back and shows a dialog, and a result is applied through
        /// ApplyArrearsDetails.
        /// </summary>
        private async Task LoadArrearsDetailsAsync(CancellationToken cancellationToken)
        {
            if (this.HasNavigationParameters)
            {
                return;
            }

            await this.dialogService.Value.ShowWaitAsync();

            AccountBalance accountBalance = null;

            bool errorOccurred = false;
            bool cancelled = false;
            try
            {
                // The token is checked before and after the call, so a result for a date that has
                // since been replaced is never applied.
                cancellationToken.ThrowIfCancellationRequested();

                accountBalance = await this.coverMembershipService.Value.GetArrearsDetailsAsync(this.SelectedDate.ToString(ArrearsDateFormat));

                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (Exception e) when (e is OperationCanceledException || cancellationToken.IsCancellationRequested)
            {
                cancelled = true;
            }
            catch (Exception exception)
            {
                // The failure type is judged from the exception text: if either marker is present,
                // the account issue dialog follows; otherwise the technical issue dialog does.
                this.hasAccountIssue = exception.Message.Contains(AccountIssueErrorCode) || exception.Message.Contains(UnprocessableEntityMessage);
                await this.loggingService.Value.LogHandledExceptionAsync(exception);

                // Puts the previous date back without starting another fetch.
                this.RestoreSelectedDate();
                this.LogError(exception.Message);

                errorOccurred = true;
            }
            finally
            {
                // The wait indicator is dismissed in every outcome, including cancellation, before
                // any dialog is shown.
                await this.dialogService.Value.DismissWaitAsync();
            }

            if (cancelled)
            {
                return;
            }

            if (errorOccurred)
            {
                if (this.hasAccountIssue)
                {
                    await this.ShowAccountIssueAsync();
                }
                else
                {
                    await this.ShowTechnicalIssuesAsync();
                }
            }
            else if (accountBalance != null)
            {
                this.ApplyArrearsDetails(accountBalance);
            }
            else
            {
                this.RestoreSelectedDate();

                this.LogError(NoArrearsDetailsMessage);

                await this.ShowTechnicalIssuesAsync();
            }
        }

        /// <summary>
        /// Turns an arrears balance into the amount rows, the pay amount, an optional info message
        /// and the accessibility text, and then saves the date as the new rollback point.
        /// </summary>
        private void ApplyArrearsDetails(AccountBalance accountBalance)
        {
            this.ShowInfoMessage = false;
            this.HighlightInfoMessage = false;

            // A negative remaining amount means the arrears part is suggested first. The suggested
            // value becomes today's outstanding amount, its text shows today's amount plus the
            // negative remainder, and the outstanding row is zeroed so HasOutstandingAmount hides
            // it. With a remaining amount of 40 and 25 due today, the suggested text is "$40.00"
            // and the outstanding text "$25.00".
            bool arrearsPaymentSuggestedFirst = accountBalance.RemainingOutstandingAmount < 0;

            this.suggestedAmountValue = arrearsPaymentSuggestedFirst ? accountBalance.OutstandingAmountToday : accountBalance.RemainingOutstandingAmount;
            this.SuggestedAmount = string.Format(this.displayCulture, CurrencyFormat, arrearsPaymentSuggestedFirst ? accountBalance.OutstandingAmountToday + accountBalance.RemainingOutstandingAmount : accountBalance.RemainingOutstandingAmount);

            this.outstandingAmountValue = arrearsPaymentSuggestedFirst ? 0m : accountBalance.OutstandingAmountToday;
            this.OutstandingAmount = string.Format(this.displayCulture, CurrencyFormat, arrearsPaymentSuggestedFirst ? 0m : accountBalance.OutstandingAmountToday);

            // The pay amount is always the balance total, whichever rows are shown.
            this.PaymentAmount = string.Format(this.displayCulture, CurrencyFormat, accountBalance.TotalAmount);

            // The reference date is today plus 30 for agent/branch plans, and the loaded payment
            // date for all other plans.
            DateTime? paymentDate = this.PaymentOption == PaymentOption.AgentBranch ? DateTime.Today.AddDays(30) : this.PaymentDate;

            // Only dates before the reference date get an info message; if the reference is null,
            // this comparison is false and no message is set.
            if (this.SelectedDate < paymentDate)
            {
                TimeSpan dateDifference = this.SelectedDate - DateTime.Today;
                double numberOfDaysCovered = dateDifference.TotalDays;
                // For a date 1 to 29 days ahead, plans that are not agent/branch show the gap up
                // to the payment date, and agent/branch plans show the days covered. For example,
                // a date 10 days out with payment due 25 days out gives a 15-day gap.
                if (numberOfDaysCovered > 0 && numberOfDaysCovered < 30)
                {
                    this.InfoMessageTitle = this.PaymentOption != PaymentOption.AgentBranch
                        ? string.Format(AppResources.OneOffPaymentWithGapCoveredDaysLabel, (this.PaymentDate.Value - this.SelectedDate).TotalDays, this.FormatDate(this.PaymentDate))
                        : string.Format(AppResources.OneOffPaymentCoveredDaysLabel, numberOfDaysCovered);
                    this.InfoMessageDescription = string.Format(AppResources.OneOffPaymentMakeAnotherPaymentLabel, this.FormatDate(this.SelectedDate));
                    this.ShowInfoMessage = true;
                }
                else if (numberOfDaysCovered < 0)
                {
                    this.InfoMessageTitle = string.Format(AppResources.OneOffPaymentCoveredDateLabel, this.FormatDate(this.SelectedDate));
                    this.InfoMessageDescription = AppResources.OneOffPaymentAccountInArrearsLabel;
                    this.HighlightInfoMessage = true;
                    this.ShowInfoMessage = true;
                }
            }

            // The suggested title appears only when the selected date equals the reference date
            // exactly; any other date gets the plain amount title.
            this.SuggestedAmountTitle = this.SelectedDate == paymentDate ? AppResources.OneOffPaymentSuggestedAmountLabel : AppResources.OneOffPaymentAmountLabel;

            this.SuggestedAmountDescription = string.Format(AppResources.OneOffPaymentToCoverYouUntilLabel, this.FormatDate(this.SelectedDate));

            this.PaymentDetailsAccessibilityText = this.BuildAccessibilityText();

            this.SaveSelectedDate();

            // The info-shown event is logged only when one of the branches above turned the
            // message on.
            if (this.ShowInfoMessage)
            {
                this.LogInfoMessage(AnalyticsEvents.ArrearsPaymentInfoMessage);
            }
        }

        /// <summary>
        /// Same flow as LoadArrearsDetailsAsync, but it asks the catch-up calculator for the amount
        /// needed to reach the selected date.
        /// </summary>
        private async Task LoadCatchupDetailsAsync(CancellationToken cancellationToken)
        {
            if (this.HasNavigationParameters)
            {
                return;
            }

            await this.dialogService.Value.ShowWaitAsync();

            CatchUpBalance catchUpBalance = null;

            bool errorOccurred = false;
            bool cancelled = false;
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Catch-up payment calculator requires covered until and the selected payment date
                DateTime catchupPaymentCalculatorDateFrom = this.CoveredUntilDate!.Value.Date.AddDays(1);
                DateTime catchuPaymentCalculatorDateTo = this.SelectedDate.Date;

                catchUpBalance = await this.coverMembershipService.Value.GetCatchupPaymentCalculatorAsync(catchupPaymentCalculatorDateFrom, catchuPaymentCalculatorDateTo);

                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (Exception e) when (e is OperationCanceledException || cancellationToken.IsCancellationRequested)
            {
                cancelled = true;
            }
            catch (Exception exception)
            {
                this.hasAccountIssue = exception.Message.Contains(AccountIssueErrorCode) || exception.Message.Contains(UnprocessableEntityMessage);
                await this.loggingService.Value.LogHandledExceptionAsync(exception);

                this.RestoreSelectedDate();
                this.LogError(exception.Message);

                errorOccurred = true;
            }
            finally
            {
                await this.dialogService.Value.DismissWaitAsync();
            }

            if (cancelled)
            {
                return;
            }

            if (errorOccurred)
            {
                if (this.hasAccountIssue)
                {
                    await this.ShowAccountIssueAsync();
                }
                else
                {
                    await this.ShowTechnicalIssuesAsync();
                }
            }
            else if (catchUpBalance != null)
            {
                this.ApplyCatchupDetails(catchUpBalance);
            }
            else
            {
                this.RestoreSelectedDate();

                this.LogError(NoCatchupDetailsMessage);

                await this.ShowTechnicalIssuesAsync();
            }
        }

        /// <summary>
        /// Turns a catch-up amount into the info message, the suggested title and description, and
        /// the suggested and pay amounts, then saves the date as the rollback point. The
        /// outstanding row is not touched.
        /// </summary>
        private void ApplyCatchupDetails(CatchUpBalance catchUpBalance)
        {
            this.ShowInfoMessage = false;
            this.HighlightInfoMessage = false;

            // For direct-debit plans, a date before the next debit shows the gap until that debit;
            // any later date uses the description saying the debit continues cover.
            if (this.PaymentOption == PaymentOption.DirectDebit)
            {
                if (this.SelectedDate < this.PaymentDate!.Value)
                {
                    // A date selected 12 days before the payment date puts a 12-day gap in the
                    // title.
                    double overdueInDays = (this.PaymentDate!.Value - this.SelectedDate).TotalDays;
                    this.InfoMessageTitle = string.Format(AppResources.OneOffPaymentWithGapCoveredDaysLabel, overdueInDays, this.FormatDate(this.PaymentDate));
                    this.InfoMessageDescription = string.Format(AppResources.OneOffPaymentMakeAnotherPaymentLabel, this.FormatDate(this.SelectedDate));
                    this.SuggestedAmountDescription = string.Format(AppResources.OneOffPaymentToCoverYouUntilLabel, this.FormatDate(this.SelectedDate));
                    this.ShowInfoMessage = true;
                }
                else
                {
                    this.SuggestedAmountDescription = string.Format(AppResources.OneOffPaymentDirectDebitToCoverYouUntilLabel, this.FormatDate(this.SelectedDate));
                }
            }
            else if (this.SelectedDate > this.CoveredUntilDate)
            {
                TimeSpan dateDifference = this.SelectedDate - DateTime.Today;
                if (dateDifference.TotalDays < 30)
                {
                    double numberOfDaysCovered = (this.SelectedDate - this.CoveredUntilDate!.Value).TotalDays;
                    this.InfoMessageTitle = string.Format(AppResources.OneOffPaymentCoveredDaysLabel, numberOfDaysCovered);
                    this.InfoMessageDescription = string.Format(AppResources.OneOffPaymentMakeAnotherPaymentLabel, this.FormatDate(this.SelectedDate));
                    this.ShowInfoMessage = true;
                }

                this.SuggestedAmountDescription = string.Format(AppResources.OneOffPaymentToCoverYouUntilLabel, this.FormatDate(this.SelectedDate));
            }
            else
            {
                this.SuggestedAmountDescription = string.Format(AppResources.OneOffPaymentToCoverYouUntilLabel, this.FormatDate(this.SelectedDate));
            }

            // Reference date for the title: for agent/branch plans it is the default-date rule
            // without the arrears case, and for all other plans it is the payment date.
            DateTime? isDirectDebitPaymentSelectedDateWithinRange = this.PaymentOption == PaymentOption.AgentBranch
                ? (this.CoveredUntilDate!.Value - DateTime.Today).TotalDays >= 30
                    ? this.CoveredUntilDate!.Value.AddDays(1)
                    : DateTime.Today.AddDays(30)
                : this.PaymentDate;

            this.SuggestedAmountTitle = this.SelectedDate == isDirectDebitPaymentSelectedDateWithinRange ? AppResources.OneOffPaymentSuggestedAmountLabel : AppResources.OneOffPaymentAmountLabel;

            // The calculator amount is text parsed with the invariant culture, so "123.45" becomes
            // 123.45, which is shown as "$123.45" in both the suggested amount and the pay amount.
            this.suggestedAmountValue = decimal.Parse(catchUpBalance.Amount, CultureInfo.InvariantCulture);
            this.SuggestedAmount = string.Format(this.displayCulture, CurrencyFormat, decimal.Parse(catchUpBalance.Amount, CultureInfo.InvariantCulture));
            this.PaymentAmount = string.Format(this.displayCulture, CurrencyFormat, decimal.Parse(catchUpBalance.Amount, CultureInfo.InvariantCulture));

            this.PaymentDetailsAccessibilityText = this.BuildAccessibilityText();

            // A successful result makes this date the new rollback point.
            this.SaveSelectedDate();

            if (this.ShowInfoMessage)
            {
                this.LogInfoMessage(AnalyticsEvents.CatchupPaymentInfoMessage);
            }
        }

        private void LogInfoMessage(string message)
        {
            // An empty key is dropped; otherwise it is sent as the message parameter of one
            // info-shown event.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.OneOffPaymentInfoMessageShown, new List<KeyValuePair<string, string>>
            {
                new (AnalyticsEvents.MessageParameter, message),
            });
        }

        private void LogError(string error)
        {
            // An empty error text is dropped; otherwise it is sent as the error parameter of one
            // error event.
            if (string.IsNullOrEmpty(error))
            {
                return;
            }

            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.OneOffPaymentError, new List<KeyValuePair<string, string>>
            {
                new (AnalyticsEvents.ErrorParameter, error),
            });
        }

        private async Task ShowTechnicalIssuesAsync()
        {
            // Skipped while the done alert or another issue dialog is open; the flag is cleared
            // once the dialog returns.
            if (this.isPaymentDoneAlertShowing || this.isIssueDialogShowing)
            {
                return;
            }

            this.isIssueDialogShowing = true;

            await this.dialogService.Value.ShowTechnicalIssuesDialogAsync();

            this.isIssueDialogShowing = false;
        }

        private async Task ShowAccountIssueAsync()
        {
            if (this.isPaymentDoneAlertShowing || this.isIssueDialogShowing)
            {
                return;
            }

            // The flag set here is cleared at the end of ShowAccountIssueDialogAsync, which runs
            // through the main thread dispatcher.
            this.isIssueDialogShowing = true;

            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.AccountIssueDialogShown);
            // The dialog is shown on the main thread through the dispatcher, which suits calls
            // that come from the background fetch tasks.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ShowAccountIssueDialogAsync);
        }

        private async Task ShowAccountIssueDialogAsync()
        {
            bool messageUs = await this.dialogService.Value.ShowMessage(
                    AppResources.AccountIssueBodyLabel,
                    AppResources.AccountIssueTitleLabel,
                    AppResources.MessageUsLabel,
                    AppResources.CancelButton);

            // The screen is left whichever button is pressed; when the dialog returns true, chat
            // is opened afterwards and the launch is logged.
            this.navigationService.Value.GoBack();

            if (messageUs)
            {
                await this.LaunchChatAsync();
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.AccountIssueChatLaunched);
            }

            this.isIssueDialogShowing = false;
        }

        private async Task LaunchChatAsync()
        {
            await this.chatService.Value.InitialiseAndLaunchChatAsync(null);
        }

        private void OnPaymentDoneAlertDismissed()
        {
            // Clearing the flag lets issue dialogs appear again before the screen goes back.
            this.isPaymentDoneAlertShowing = false;

            this.navigationService.Value.GoBack();
        }

        private void ResetAmounts(bool shouldReset = true)
        {
            // Skipped when false, which InitialiseAsync passes when a navigation amount has to
            // survive.
            if (!shouldReset)
            {
                return;
            }

            // Both numeric values and all three texts go to zero, so each text reads "$0.00" and
            // both rows are hidden.
            this.suggestedAmountValue = 0m;
            this.outstandingAmountValue = 0m;

            this.PaymentAmount = string.Format(this.displayCulture, CurrencyFormat, 0m);
            this.SuggestedAmount = string.Format(this.displayCulture, CurrencyFormat, 0m);
            this.OutstandingAmount = string.Format(this.displayCulture, CurrencyFormat, 0m);
        }

        private void RestoreSelectedDate()
        {
            // The flag wraps the assignment so the setter neither logs nor refetches; the setter
            // runs synchronously, so the flag is cleared straight after.
            this.isRestoringSelectedDate = true;
            this.SelectedDate = this.lastSelectedDate;
            this.isRestoringSelectedDate = false;
        }

        private void SaveSelectedDate()
        {
            this.lastSelectedDate = this.SelectedDate;
        }

        private void UpdateArrearsStatus()
        {
            // A null arrears flag from the membership service counts as not in arrears.
            this.IsInArrears = this.membershipService.Value.IsInArrears.GetValueOrDefault();
        }

        /// <summary>
        /// Sets the default cover date unless a navigation amount is in force. Agent/branch plans
        /// use the same rule as LoadPaymentDetailsAsync, and other plans use the payment date, or
        /// MinValue when none is known. The assignment starts a fetch whenever it changes the date.
        /// </summary>
        private void ResetSelectedDate()
        {
            if (this.HasNavigationParameters)
            {
                return;
            }

            if (this.PaymentOption == PaymentOption.AgentBranch)
            {
                this.SelectedDate = this.IsInArrears
                    ? DateTime.Today.AddDays(30)
                    : (this.CoveredUntilDate!.Value - DateTime.Today).TotalDays >= 30
                        ? this.CoveredUntilDate!.Value.AddDays(1)
                        : DateTime.Today.AddDays(30);
            }
            else
            {
                this.SelectedDate = this.PaymentDate != null ? this.PaymentDate!.Value : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Runs as an async void command handler and stops at the first failed step. With no
        /// network, a validation error is logged. A known account issue shows its dialog instead of
        /// the review. An invalid tab is logged, and for the card tab a message is shown as well.
        /// Only after all that is the review page opened.
        /// </summary>
        private async void OnReviewClicked()
        {
            bool isNetworkAvailable = await this.deviceCapabilities.Value.CheckNetworkAvailabilityWithErrorDialogAsync();

            if (!isNetworkAvailable)
            {
                this.LogValidationError(AppResources.NoInternetConnection);
                return;
            }

            if (this.hasAccountIssue)
            {
                await this.ShowAccountIssueAsync();
            }
            else
            {
                switch (this.SelectedTabIndex)
                {
                    case 0:
                        if (this.BankAccountViewModel.Validate() == false)
                        {
                            this.LogValidationError(AnalyticsEvents.InvalidBankAccountDetails);
                            return;
                        }

                        break;
                    case 1:
                        if (this.CreditCardViewModel.Validate() == false)
                        {
                            await this.dialogService.Value.ShowMessage(AppResources.CreditCardDetailsRequiredDescriptionLabel, AppResources.CreditCardDetailsRequiredLabel);

                            this.LogValidationError(AnalyticsEvents.InvalidCreditCardDetails);
                            return;
                        }

                        break;
                }

                var paymentDetails = this.BuildPaymentDetails();
                this.navigationService.Value.NavigateTo("TheOneOffPaymentReviewView", paymentDetails);
            }
        }

        private PaymentDetails4 BuildPaymentDetails()
        {
            // The displayed amount is parsed back with currency style and the display culture, so
            // "$30.00" becomes 30.00, and a null amount gives 0.
            var viewModel = new PaymentDetails4
                            {
                                IsFromOneOffScreen = true,
                                PayToBeCoveredUntil = this.SelectedDate,
                                PayToBeCoveredUntilPrice = this.PaymentAmount != null ? decimal.Parse(this.PaymentAmount, NumberStyles.Currency, this.displayCulture) : 0m,
            };

            // Tab 0 copies the bank fields and tab 1 the card fields; any other index leaves the
            // payment method and its details unset.
            switch (this.SelectedTabIndex)
            {
                case 0:
                    viewModel.PaymentMethod = FlowStep.Option1;
                    viewModel.AccountBankDetails = BankAccountViewModel.BankName;
                    viewModel.AccountNumber = BankAccountViewModel.AccountNumber;
                    viewModel.AccountBsb = BankAccountViewModel.BsbNumber;
                    viewModel.AccountName = BankAccountViewModel.AccountName;
                    break;
                case 1:
                    viewModel.PaymentMethod = FlowStep.Option2;
                    viewModel.CardholderName = CreditCardViewModel.CardHolderName;
                    viewModel.CardType = CreditCardViewModel.CreditCardType;
                    viewModel.CardExpiryDate = CreditCardViewModel.CardExpiry;
                    viewModel.CardNumberMasked = CreditCardViewModel.CardNumberMasked;
                    viewModel.ValidatedCardToken = CreditCardViewModel.ValidatedCardToken;
                    break;
            }

            return viewModel;
        }

        private async void OnHomeItemsChanged(object recipient, HomeItemsChangedMessage message)
        {
            // Reruns the whole initialisation, and the semaphore serialises it with any load still
            // running.
            await this.InitialiseAsync();
        }

        private async void OnPaymentSelected(object recipient, PaymentSelectedMessage message)
        {
            await this.ShowPaymentDoneAlertAsync();
        }

        private void OnRefreshRequested(object recipient, RefreshRequestedMessage message)
        {
            // Only the arrears flag is reread; the amounts and dates stay as they are until the
            // next date change.
            if (message.ShouldRefresh)
            {
                this.UpdateArrearsStatus();
            }
        }

        /// <summary>
        /// Picks the fullest template the visible rows allow: both rows; outstanding only, with
        /// fixed labels; suggested only; or else the pay-today label followed by the amount, such
        /// as "…. $0.00".
        /// </summary>
        private string BuildAccessibilityText()
        {
            if (this.HasOutstandingAmount && this.HasSuggestedAmount)
            {
                return string.Format(AppResources.OneOffPaymentDetailsAllAmountsAccessibilityText, this.PaymentAmount, this.OutstandingAmount, this.SuggestedAmountTitle, this.SuggestedAmountDescription, this.SuggestedAmount);
            }

            if (this.HasOutstandingAmount)
            {
                return string.Format(AppResources.OneOffPaymentDetailsSingleAmountsAccessibilityText, this.PaymentAmount, AppResources.OneOffPaymentOutstandingBalanceLabel, AppResources.OneOffPaymentToCoverYouUntilTodayLabel, this.OutstandingAmount);
            }

            if (this.HasSuggestedAmount)
            {
                return string.Format(AppResources.OneOffPaymentDetailsSingleAmountsAccessibilityText, this.PaymentAmount, this.SuggestedAmountTitle, this.SuggestedAmountDescription, this.SuggestedAmount);
            }

            return AppResources.OneOffPaymentPayTodayLabel + ". " + this.PaymentAmount;
        }

        private string FormatDate(DateTime? date)
        {
            // A null date becomes an empty string, so dates that are not loaded yet display as
            // blank.
            if (date != null)
            {
                return this.dateFormatter.Value.FormatDate(date.Value, DateFormat2.Numeric);
            }

            return string.Empty;
        }

        private async void OnBackClicked()
        {
            // Unsaved bank or card edits need confirmation first, and declining keeps the user on
            // the screen; both paths navigate back and then log the back event.
            if (this.BankAccountViewModel?.HasDataChanged() == true ||
                this.CreditCardViewModel?.HasDataChanged() == true)
            {
                bool confirmCancelEdit = await this.dialogService.Value
                    .ShowMessage(
                        AppResources.PaymentManageDirectDebitBackButtonMessage,
                        AppResources.PaymentManageDirectDebitBackButtonTitle,
                        AppResources.PaymentManageDirectDebitBackButtonOk,
                        AppResources.CancelButton);
                if (!confirmCancelEdit)
                {
                    return;
                }

                this.NavigateBack();
                this.LogBackClicked();
            }
            else
            {
                this.NavigateBack();
                this.LogBackClicked();
            }
        }

        private void NavigateBack()
        {
            // Card validation state is cleared with null before navigating back.
            this.cardValidation.Value.UpdateValidation(null);

            this.navigationService.Value.GoBack();
        }

        private void LogBackClicked()
        {
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.OneOffPaymentBackClicked);
        }

        private void LogValidationError(string error)
        {
            // Every tab other than 0 is logged under the card validation key.
            string key = this.SelectedTabIndex == 0
                ? AnalyticsEvents.BankAccountValidationError
                : AnalyticsEvents.CreditCardValidationError;

            this.analyticsTracker.Value.LogEvent(key, new List<KeyValuePair<string, string>>
            {
                new (AnalyticsEvents.ErrorParameter, error),
            });
        }

        /// <summary>
        /// Cancels the previous fetch's token before making a new one, so an older fetch still
        /// running ends silently and only the latest date's result is applied. The work runs on the
        /// thread pool and is not awaited, and IsInArrears picks the arrears or the catch-up fetch.
        /// </summary>
        private void StartDateCalculation()
        {
            var cts = this.dateCalculationCancellation;
            cts?.Cancel();
            this.dateCalculationCancellation = new CancellationTokenSource();

            var token = this.dateCalculationCancellation.Token;
            try
            {
                Task.Run(async () =>
                {
                    if (this.IsInArrears)
                    {
                        await this.LoadArrearsDetailsAsync(token);
                    }
                    else
                    {
                        await this.LoadCatchupDetailsAsync(token);
                    }
                }, token);
            }
            catch (OperationCanceledException)
            {
                // Ignoring the watch task cancellation
            }
        }
    }
}
