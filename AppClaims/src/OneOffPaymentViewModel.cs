/*
 * Drives the one-off payment screen: it loads the member's current payment details, proposes a
 * date to be covered until, fetches the amount for whatever date the user picks, and turns each
 * answer into amount text, info messages and an accessibility summary. The constructor registers
 * three messenger handlers and starts InitializeAsync on the thread pool, which resets amounts and
 * then runs RefreshPaymentDetailsAsync under a semaphore. Each change of SelectedDate, except a
 * revert, goes through RetryGetAmounts, which cancels the previous request and runs either the
 * arrears load or the catch-up load. A successful result sets the amounts and stores its date as
 * the target that a later failure reverts to. The review command checks the network and the
 * selected tab's payment form, then navigates with a PaymentDetails7 built from the selected date
 * and amount.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;

    /// <summary>
    /// View model of the one-off payment screen.
    /// </summary>
    public sealed class OneOffPaymentViewModel : PaymentTabsViewModel<OneOffPaymentViewModel>
    {
        /// <summary>
        /// Uplifted one-off payment feature key.
        /// </summary>
        public const string UpliftedOneOffPaymentKey = "payments.upliftedoneoffpayment";

        /// <summary>
        /// Two-decimal currency format, always applied with currencyCultureInstance, so 12.5
        /// becomes a two-decimal amount with that culture's symbol and separators;
        /// CreateRegistrationData parses such text back with the same culture.
        /// </summary>
        private const string AmountCurrencyFormat = "{0:C2}";
        /// <summary>
        /// Date text sent with the arrears request; on-screen dates use the DateFormat2.Iso style
        /// through the date formatter instead.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";
        private const decimal ZeroAmount = 0M;
        /// <summary>
        /// Substrings searched for in the arrears request's exception message; a match classes the
        /// failure as an account issue rather than a technical one.
        /// </summary>
        private const string NoArrearsDetailsMessage = "No arrears details";
        private const string NoCatchupPaymentMessage = "No catchup payment details";
        /// <summary>
        /// Substrings searched for in the catch-up calculator's exception message, with the same
        /// effect as the arrears pair above.
        /// </summary>
        private const string RccrError = "RCCR";
        private const string StatusUnprocessableEntity = "Unprocessable Entity";
        private readonly Lazy<IPaymentService> paymentService;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IUserFeedbackService> dialogService;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IDateFormatter> dateFormatter;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IMessagingService> messagingService;
        private readonly Lazy<IMessenger> messengerService;
        private readonly Lazy<IDeviceService> deviceService;
        private readonly Lazy<ICreditCardValidator> creditCardValidator;
        /// <summary>
        /// Lets only one RefreshPaymentDetailsAsync run at a time, so the start-up run and a run
        /// started by an AlertWrapper message cannot interleave their writes to the dates and the
        /// payment option.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new (1);
        /// <summary>
        /// Captured once at construction, so every amount formatted here and the parse in
        /// CreateRegistrationData use the same culture, and formatted text parses back to the value
        /// it came from.
        /// </summary>
        private readonly CultureInfo currencyCultureInstance = CultureInfo.CurrentCulture;

        /// <summary>
        /// Set while a technical or account issue dialog is open, so a second failure does not
        /// stack another dialog on top of it.
        /// </summary>
        private bool isIssueDialogShown;
        /// <summary>
        /// True only inside RestoreSelectedDate; the SelectedDate setter then neither logs the
        /// change nor starts another load.
        /// </summary>
        private bool isRevertingSelectedDate;
        /// <summary>
        /// Written only in the failure branches of the two load methods; while it is true,
        /// GoToReviewCommand shows the account issue dialog instead of continuing to review.
        /// </summary>
        private bool isAccountInArrearMethodResponse;
        /// <summary>
        /// The date whose amounts last loaded, or the date stored during initialization;
        /// RestoreSelectedDate puts SelectedDate back to it after a failed or empty load.
        /// </summary>
        private DateTime lastSelectedDate;
        private bool isInArrears;
        private DateTime? coveredUntilDate;
        private DateTime? paymentDate;
        private string paymentAmount;
        /// <summary>
        /// Numeric counterpart of OutstandingAmount; HasOutstandingAmount tests this value, not the
        /// display text.
        /// </summary>
        private decimal outstandingAmountRaw;
        private string outstandingAmount;
        /// <summary>
        /// Numeric counterpart of SuggestedAmount; HasSuggestedAmount tests this value, not the
        /// display text.
        /// </summary>
        private decimal suggestedAmountRaw;
        private string suggestedAmount;
        private bool showInfoMessage;
        private bool highlightInfoMessage;
        private bool hasNavigationParameters;
        /// <summary>
        /// Set by RefreshPaymentDetailsAsync on the non-agent-branch path;
        /// ShowDirectDebitDoneAlertAsync returns at once while it is false.
        /// </summary>
        private bool isPaymentCovered;
        /// <summary>
        /// True while the direct debit done alert is up; both issue dialogs are suppressed until
        /// OnDirectDebitDoneDismissed clears it.
        /// </summary>
        private bool isDirectDebitDoneShown;
        private string infoMessageTitle;
        private string infoMessageDescription;
        private string suggestedAmountTitle;
        private string suggestedAmountDescription;
        private string paymentDetailsAccessibilityText;
        private DateTime selectedDate;
        private PaymentOptionMethod selectedPaymentMethod;
        private PaymentOption paymentOption;
        private RelayCommand backCommand;
        private RelayCommand reviewCommand;
        private RelayCommand resetSelectedDateCommand;
        /// <summary>
        /// Source for the load currently in flight; RetryGetAmounts cancels it before creating the
        /// next one, so only the newest date's result is applied.
        /// </summary>
        private CancellationTokenSource retryAmountsCancellation;
        private Action dismissMethodViewAction;
        private PaymentSummary oneOffPaymentModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneOffPaymentViewModel" /> class.
        /// </summary>
        /// <param name="paymentServiceActivator">Payment Service.</param>
        /// <param name="membershipSessionActivator">Membership Session.</param>
        /// <param name="dialogServiceActivator">Dialog Service.</param>
        /// <param name="exceptionLoggerActivator">Exception Logger.</param>
        /// <param name="analyticsService">Analytics Service.</param>
        /// <param name="dateFormatterActivator">Date Formatter.</param>
        /// <param name="mainThreadDispatcherActivator">Main Thread Dispatcher.</param>
        /// <param name="navigationServiceActivator">Navigation Service.</param>
        /// <param name="deviceServiceActivator">Device Service.</param>
        /// <param name="creditCardValidatorActivator">Credit Card Validator.</param>
        /// <param name="storageServiceActivator">Storage Service.</param>
        /// <param name="messagingServiceActivator">Messaging Service.</param>
        /// <param name="messengerActivator">Messenger.</param>
        public OneOffPaymentViewModel(
            Lazy<IPaymentService> paymentServiceActivator,
            Lazy<IMembershipSession> membershipSessionActivator,
            Lazy<IUserFeedbackService> dialogServiceActivator,
            Lazy<IExceptionLogger> exceptionLoggerActivator,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IDateFormatter> dateFormatterActivator,
            Lazy<IMainThreadDispatcher> mainThreadDispatcherActivator,
            Lazy<INavigationService> navigationServiceActivator,
            Lazy<IDeviceService> deviceServiceActivator,
            Lazy<ICreditCardValidator> creditCardValidatorActivator,
            Lazy<IStorageService> storageServiceActivator,
            Lazy<IMessagingService> messagingServiceActivator,
            Lazy<IMessenger> messengerActivator)
            : base(
                  paymentServiceActivator,
                  dialogServiceActivator,
                  exceptionLoggerActivator,
                  analyticsService,
                  mainThreadDispatcherActivator,
                  navigationServiceActivator,
                  deviceServiceActivator,
                  creditCardValidatorActivator,
                  storageServiceActivator)
        {
            // Keeps its own references to the services it also hands to the base class, plus the
            // ones only this screen uses: the membership session, date formatter, messaging
            // service and messenger.
            this.paymentService = paymentServiceActivator;
            this.membershipSession = membershipSessionActivator;
            this.dialogService = dialogServiceActivator;
            this.navigationService = navigationServiceActivator;
            this.exceptionLogger = exceptionLoggerActivator;
            this.analyticsService = analyticsService;
            this.dateFormatter = dateFormatterActivator;
            this.mainThreadDispatcher = mainThreadDispatcherActivator;
            this.deviceService = deviceServiceActivator;
            this.creditCardValidator = creditCardValidatorActivator;
            this.messagingService = messagingServiceActivator;
            this.messengerService = messengerActivator;

            // Sets IsFromOneOffScreen on both payment form view models before any tab is used.
            BankAccountViewModel.IsFromOneOffScreen = true;
            CreditCardViewModel.IsFromOneOffScreen = true;

            // The handlers are registered before initialization starts, so an AlertWrapper,
            // PromptWrapper or MembershipState message sent at any point after construction
            // reaches this instance; OnDeactivated unregisters the same three message types.
            this.messengerService.Value.Register<MembershipState>(this, this.OnMembershipStateReceived);
            this.messengerService.Value.Register<AlertWrapper>(this, this.OnAlertReceived);
            this.messengerService.Value.Register<PromptWrapper>(this, this.OnPromptReceived);

            // Initialization runs on the thread pool and is not awaited, so the constructor
            // returns before any payment details arrive, and the properties fill in later through
            // their change notifications.
            _ = Task.Run(() => this.InitializeAsync());
        }

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public RelayCommand BackCommand => this.backCommand ??= new RelayCommand(this.NotifyBackButtonPressed);

        /// <summary>
        /// Gets the review command.
        /// </summary>
        public RelayCommand ReviewCommand => this.reviewCommand ??= new RelayCommand(this.GoToReviewCommand);

        /// <summary>
        /// Gets the reset selected date command.
        /// </summary>
        public RelayCommand ResetSelectedDateCommand => this.resetSelectedDateCommand ??= new RelayCommand(this.ResetSelectedDateCommandExecute);

        /// <summary>
        /// Gets or sets the dismiss method view action.
        /// </summary>
        public Action DismissMethodViewAction
        {
            get => this.dismissMethodViewAction;
            set => this.dismissMethodViewAction = value;
        }

        /// <summary>
        /// Gets a value indicating whether the customer is in arrears.
        /// </summary>
        public bool IsInArrears
        {
            get => this.isInArrears;

            private set => this.SetProperty(ref this.isInArrears, value);
        }

        /// <summary>
        /// Gets or sets the payment amount to show in the screen.
        /// </summary>
        public string PaymentAmount
        {
            get => this.paymentAmount;

            set => this.SetProperty(ref this.paymentAmount, value);
        }

        /// <summary>
        /// Gets the outstanding amount to show in the screen.
        /// </summary>
        public string OutstandingAmount
        {
            get => this.outstandingAmount;

            private set
            {
                // Only when the text actually changes does it raise notifications for the
                // dependent names from the string table, so bindings derived from the outstanding
                // amount refresh together with it.
                if (this.SetProperty(ref this.outstandingAmount, value))
                {
                    this.OnPropertyChanged(StringTable3.Get(23213));
                    this.OnPropertyChanged(StringTable3.Get(23090));
                    this.OnPropertyChanged(StringTable3.Get(23216));
                    this.OnPropertyChanged(StringTable3.Get(23155));
                    this.OnPropertyChanged(StringTable3.Get(23071));
                }
            }
        }

        /// <summary>
        /// Gets the suggested amount to show in the screen.
        /// </summary>
        public string SuggestedAmount
        {
            get => this.suggestedAmount;

            private set
            {
                // As with OutstandingAmount, the dependent notifications fire only on a real
                // change of the text.
                if (this.SetProperty(ref this.suggestedAmount, value))
                {
                    this.OnPropertyChanged(StringTable3.Get(24015));
                    this.OnPropertyChanged(StringTable3.Get(23909));
                    this.OnPropertyChanged(StringTable3.Get(23976));
                    this.OnPropertyChanged(StringTable3.Get(23988));
                    this.OnPropertyChanged(StringTable3.Get(23876));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether there is outstanding amount to show in the screen.
        /// </summary>
        public bool HasOutstandingAmount => !this.HasNavigationParameters && this.outstandingAmountRaw > decimal.Zero;

        /// <summary>
        /// Gets a value indicating whether there is suggested amount to show in the screen.
        /// </summary>
        public bool HasSuggestedAmount => !this.HasNavigationParameters && this.suggestedAmountRaw > decimal.Zero;

        /// <summary>
        /// Gets or sets a value indicating whether the screen was opened with a given amount.
        /// </summary>
        public bool HasNavigationParameters
        {
            get => this.hasNavigationParameters;

            set => this.SetProperty(ref this.hasNavigationParameters, value);
        }

        /// <summary>
        /// Gets a value indicating whether the information for the customer must be highlighted.
        /// </summary>
        public bool HighlightInfoMessage
        {
            get => this.highlightInfoMessage;

            private set => this.SetProperty(ref this.highlightInfoMessage, value);
        }

        /// <summary>
        /// Gets a value indicating whether the information for the customer must be shown.
        /// </summary>
        public bool ShowInfoMessage
        {
            get => this.showInfoMessage;

            private set => this.SetProperty(ref this.showInfoMessage, value);
        }

        /// <summary>
        /// Gets the title for the information for the customer to show.
        /// </summary>
        public string InfoMessageTitle
        {
            get => this.infoMessageTitle;

            private set => this.SetProperty(ref this.infoMessageTitle, value);
        }

        /// <summary>
        /// Gets the description for the information for the customer to show.
        /// </summary>
        public string InfoMessageDescription
        {
            get => this.infoMessageDescription;

            private set => this.SetProperty(ref this.infoMessageDescription, value);
        }

        /// <summary>
        /// Gets the title for the suggested amount to show for the customer.
        /// </summary>
        public string SuggestedAmountTitle
        {
            get => this.suggestedAmountTitle;

            private set => this.SetProperty(ref this.suggestedAmountTitle, value);
        }

        /// <summary>
        /// Gets the description for the suggested amount to show for the customer.
        /// </summary>
        public string SuggestedAmountDescription
        {
            get => this.suggestedAmountDescription;

            private set => this.SetProperty(ref this.suggestedAmountDescription, value);
        }

        /// <summary>
        /// Gets the screen reader message.
        /// </summary>
        public string PaymentDetailsAccessibilityText
        {
            get => this.paymentDetailsAccessibilityText;

            private set => this.SetProperty(ref this.paymentDetailsAccessibilityText, value);
        }

        /// <summary>
        /// Gets the selected payment method.
        /// </summary>
        public PaymentOptionMethod SelectedPaymentMethod
        {
            get => this.selectedPaymentMethod;

            private set => this.SetProperty(ref this.selectedPaymentMethod, value);
        }

        /// <summary>
        /// Gets the value of the payment option.
        /// </summary>
        public PaymentOption PaymentOption
        {
            get => this.paymentOption;

            private set => this.SetProperty(ref this.paymentOption, value);
        }

        /// <summary>
        /// Gets the covered until date label to show the user.
        /// </summary>
        public string CoveredUntilDateLabel => AppResources.DigitalCardCoveredUntilLabel;

        /// <summary>
        /// Gets the covered until date value to show the user.
        /// </summary>
        public string CoveredUntilDateValue => this.CreateDateText(this.CoveredUntilDate);

        /// <summary>
        /// Gets the payment date label to show the user.
        /// </summary>
        public string PaymentDateLabel => AppResources.PaymentsMenuItemLabelDirectDebit;

        /// <summary>
        /// Gets the payment date value to show the user.
        /// </summary>
        public string PaymentDateValue => this.CreateDateText(this.PaymentDate);

        /// <summary>
        /// Gets the pay button text to show the user.
        /// </summary>
        public string PayButtonText => AppResources.UpliftedOneOffPaymentReviewLabel;

        /// <summary>
        /// Gets the last covered until date to cover.
        /// </summary>
        public DateTime? CoveredUntilDate
        {
            get => this.coveredUntilDate;

            private set
            {
                // SetProperty returns false for an unchanged value, and then the dependent
                // notifications below are skipped.
                if (!this.SetProperty(ref this.coveredUntilDate, value))
                {
                    return;
                }

                // Raises change notifications for the names from the string table, so bindings
                // that depend on this date can refresh.
                this.OnPropertyChanged(StringTable3.Get(24321));
                this.OnPropertyChanged(StringTable3.Get(24299));
            }
        }

        /// <summary>
        /// Gets the payment date.
        /// </summary>
        public DateTime? PaymentDate
        {
            get => this.paymentDate;

            private set
            {
                // An unchanged payment date skips the dependent notifications, as in
                // CoveredUntilDate.
                if (!this.SetProperty(ref this.paymentDate, value))
                {
                    return;
                }

                this.OnPropertyChanged(StringTable3.Get(24271));
                this.OnPropertyChanged(StringTable3.Get(24247));
            }
        }

        /// <summary>
        /// Gets or sets the payment date the user selected.
        /// </summary>
        public DateTime SelectedDate
        {
            get => this.selectedDate;

            set
            {
                // Represents the default value used before initialization
                if (this.selectedDate != DateTime.MinValue)
                {
                    // A date change is logged to analytics only when an earlier date existed, the
                    // new one differs from it, and the change is not a revert; the very first
                    // assignment away from MinValue is never logged.
                    if (this.selectedDate != value)
                    {
                        if (!this.isRevertingSelectedDate)
                        {
                            this.analyticsService.Value.LogEvent(StringTable.Text276);
                        }
                    }
                }

                // An unchanged value stops here, so setting the same date again starts no load.
                if (!this.SetProperty(ref this.selectedDate, value))
                {
                    return;
                }

                // A revert must not start a load: the amounts on screen already belong to the
                // restored date, and reloading after each failed load would repeat the failing
                // request.
                if (this.isRevertingSelectedDate)
                {
                    return;
                }

                // Any other change cancels the pending load and starts one for the new date.
                this.RetryGetAmounts();
            }
        }

        /// <summary>
        /// Gets the value of the one-off payment model property.
        /// </summary>
        public PaymentSummary OneOffPaymentModel
        {
            get => this.oneOffPaymentModel;

            private set => this.oneOffPaymentModel = value;
        }

        /// <summary>
        /// Gets the navigation key of the screen.
        /// </summary>
        public string NavigableKey => StringTable3.Get(23495);

        /// <summary>
        /// Logs that the page was loaded.
        /// </summary>
        public void TrackPageLoaded()
        {
            this.analyticsService.Value.LogEvent(StringTable.Text275);
        }

        /// <summary>
        /// Logs that the payment was tapped.
        /// </summary>
        public void TrackArrearsPaymentTapped()
        {
            // Logs one of two events depending on whether the member is currently in arrears.
            this.analyticsService.Value.LogEvent(this.IsInArrears ? StringTable.Text281 : StringTable.Text280);
        }

        /// <summary>
        /// Setup view from a payment model.
        /// </summary>
        /// <param name="dataModel">Model containing the payment data.</param>
        public void ApplyPaymentModel(PaymentSummary dataModel)
        {
            // Each setter below runs its own side effects in order: setting SelectedDate can start
            // a load, and the amount setters raise their dependent notifications.
            this.OneOffPaymentModel = dataModel;

            // amounts parameters
            this.PaymentDate = dataModel.DateCoveredTo;
            this.SelectedDate = dataModel.SelectedDate;
            this.PaymentAmount = dataModel.PayTodayAmount;
            this.OutstandingAmount = dataModel.OutstandingBalance;
            this.SuggestedAmount = dataModel.AmountSuggested;
            // Unless HasNavigationParameters is set, the reset then replaces the model's selected
            // date with the computed default, and that change again goes through the SelectedDate
            // setter.
            this.ResetSelectedDateCommandExecute();
        }

        /// <summary>
        /// Setup view from a given amount.
        /// </summary>
        /// <param name="remainingOutstandingAmount">The value of the remaining outstanding amount.</param>
        public void ApplyNavigationAmount(decimal remainingOutstandingAmount)
        {
            // Setting this first makes both load methods and the date reset return early and makes
            // HasOutstandingAmount and HasSuggestedAmount false, so the given amount stays fixed
            // on screen.
            this.HasNavigationParameters = true;

            // amounts parameters
            this.PaymentAmount = DecimalExtensions.ToClaimUnitText(remainingOutstandingAmount, UnitType.Dollar);
            // With navigation parameters both amount checks are false, so this produces the plain
            // pay-today text built from the given amount.
            this.PaymentDetailsAccessibilityText = this.GetPaymentDetailsAccessibleText();
        }

        /// <summary>
        /// Shows the direct debit done alert when the payment is already covered.
        /// </summary>
        /// <returns>A task.</returns>
        public async Task ShowDirectDebitDoneAlertAsync()
        {
            // Shown only when RefreshPaymentDetailsAsync found details whose covered-until date
            // reaches the payment date.
            if (!this.isPaymentCovered)
            {
                return;
            }

            // Set before the dialog opens, so technical and account issue dialogs raised meanwhile
            // are suppressed; dismissing the alert clears it and leaves the screen.
            this.isDirectDebitDoneShown = true;

            this.analyticsService.Value.LogEvent(StringTable.Text283);

            await this.dialogService.Value.ShowMessage(
                AppResources.DirectDebitDoneAlertBody,
                AppResources.DirectDebitDoneAlertTitle,
                AppResources.OkButton,
                this.OnDirectDebitDoneDismissed);
        }

        /// <summary>
        /// Checks if the covered until date reaches the payment date.
        /// </summary>
        /// <returns>A value indicating whether the payment is covered.</returns>
        public bool IsPaymentCoveredAfterDate()
        {
            // Either date missing counts as not covered. Example: cover ending 40 days from today
            // with a payment due 35 days out gives true, and equal dates also give true.
            if (this.CoveredUntilDate == null || this.PaymentDate == null)
            {
                return false;
            }

            return this.CoveredUntilDate >= this.PaymentDate;
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Matches the three registrations made in the constructor, so the messenger no longer
            // calls into this instance.
            this.messengerService.Value.Unregister<AlertWrapper>(this);
            this.messengerService.Value.Unregister<MembershipState>(this);
            this.messengerService.Value.Unregister<PromptWrapper>(this);

            base.OnDeactivated();
        }

        /// <inheritdoc/>
        protected override void SelectedTabIndexChanged()
        {
            base.SelectedTabIndexChanged();

            // Index 0 is the bank account tab and 1 the credit card tab, the same mapping used by
            // validation and by the payment data; any other index logs nothing.
            var selectedItemIndex = this.SelectedTabIndex;

            if (selectedItemIndex == 0)
            {
                this.analyticsService.Value.LogEvent(StringTable.Text292);
            }
            else if (selectedItemIndex == 1)
            {
                this.analyticsService.Value.LogEvent(StringTable.Text291);
            }
        }

        private async Task InitializeAsync()
        {
            // Amounts are zeroed only when the screen was not opened with a given amount, so a
            // navigation amount stays on screen.
            this.ResetAmounts(!this.HasNavigationParameters);
            this.PaymentDetailsAccessibilityText = this.GetPaymentDetailsAccessibleText();
            // Runs before the payment details load, so it works from whatever option and dates are
            // set at this point; on the non-agent-branch path a still-null payment date gives
            // MinValue, which equals an unset SelectedDate and so starts no load.
            this.ResetSelectedDateCommandExecute();
            // Snapshots the current date as the revert target before any load can fail.
            this.StoreSelectedDate();
            // Reads arrears from the membership session; this value decides between the arrears
            // and catch-up loads on every later date change.
            this.UpdateArrearsState();

            // Fetches the real option and dates; setting SelectedDate inside that method starts
            // the first amounts load.
            await this.RefreshPaymentDetailsAsync();
        }

        private async Task RefreshPaymentDetailsAsync()
        {
            try
            {
                // Serializes with any other refresh, so the option and dates are written by one
                // run at a time.
                await this.semaphore.WaitAsync();

                var paymentDetails = await this.paymentService.Value.GetCurrentPaymentDetailsAsync();

                // A null response yields the enum default and MinValue, so the date arithmetic
                // further down still has values to work on.
                this.PaymentOption = paymentDetails?.PaymentOption ?? default;
                this.CoveredUntilDate = paymentDetails?.DatePaidTo ?? DateTime.MinValue;

                // Agent branch members get an open range: PaymentDate becomes the latest
                // selectable date, MaximumSelectableMonths months from today, rather than a due
                // date.
                if (this.PaymentOption == PaymentOption.AgentBranch)
                {
                    // define max selectable date for the user
                    this.PaymentDate = DateTime.Today.AddMonths(this.paymentService.Value.MaximumSelectableMonths);

                    // In arrears the suggestion is always 30 days from today. Otherwise cover
                    // ending 10 days out gives today plus 30, while cover ending 45 days out gives
                    // the day after it, 46 days out.
                    if (this.IsInArrears)
                    {
                        // suggested date
                        this.SelectedDate = DateTime.Today.AddDays(30);
                    }
                    else
                    {
                        // suggested date
                        this.SelectedDate = (this.CoveredUntilDate.Value - DateTime.Today).TotalDays < 30 ? DateTime.Today.AddDays(30) : this.CoveredUntilDate.Value.AddDays(1);
                    }
                }
                else
                {
                    // Other options use the next due date both as the selection limit and as the
                    // initial selection; with no details both become MinValue.
                    this.PaymentDate = paymentDetails?.NextPaymentDueDate ?? DateTime.MinValue;
                    this.SelectedDate = this.PaymentDate.Value;
                    // Covered only when details arrived and the cover reaches the due date; this
                    // is what allows the direct debit done alert to show.
                    this.isPaymentCovered = paymentDetails != null && this.IsPaymentCoveredAfterDate();
                }

                // From here on, a failed load reverts to the date chosen above.
                this.StoreSelectedDate();
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown as a technical issue dialog, subject to that
                // dialog's suppression flags; the semaphore is still released below.
                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                await this.ShowTechnicalIssuesAsync();
            }
            finally
            {
                this.semaphore.Release();
            }
        }

        /// <summary>
        /// Fetches arrears figures for SelectedDate and applies them, with the wait indicator shown
        /// for the request's duration and one outcome chosen: cancelled, failed, empty or applied.
        /// </summary>
        private async Task LoadArrearsAmountsAsync(CancellationToken cancellationToken)
        {
            // A screen opened with a given amount never loads amounts.
            if (this.HasNavigationParameters)
            {
                return;
            }

            await this.dialogService.Value.ShowWaitAsync();

            AccountBalance result = null;
            var isFailed = false;
            var isCancelled = false;

            try
            {
                try
                {
                    // Checked before and after the request, so once a newer date's load cancels
                    // this token, this call drops its response instead of overwriting the newer
                    // one.
                    cancellationToken.ThrowIfCancellationRequested();

                    result = await this.paymentService.Value.GetArrearsDetailsAsync(this.SelectedDate.ToString(DateFormat));

                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (Exception e) when (e is OperationCanceledException || cancellationToken.IsCancellationRequested)
                {
                    // Cancellation is silent: no revert, no log and no dialog, because the newer
                    // load now owns the screen.
                    isCancelled = true;
                }
                catch (Exception ex)
                {
                    // A failure whose message contains either arrears marker is classed as an
                    // account issue; the same flag also blocks the review command later.
                    this.isAccountInArrearMethodResponse = ex.Message.Contains(NoArrearsDetailsMessage) || ex.Message.Contains(NoCatchupPaymentMessage);

                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);

                    // The date goes back to the last one that loaded, and the error text is logged
                    // with the failure event.
                    this.RestoreSelectedDate();
                    this.ShowConfirmationLog(ex.Message);
                    isFailed = true;
                }
            }
            finally
            {
                // The wait indicator is dismissed on every outcome, before any dialog below is
                // shown.
                await this.dialogService.Value.DismissWaitAsync();
            }

            if (isCancelled)
            {
                return;
            }

            if (isFailed)
            {
                if (this.isAccountInArrearMethodResponse)
                {
                    await this.ShowAccountIssueAsync();
                }
                else
                {
                    await this.ShowTechnicalIssuesAsync();
                }

                return;
            }

            // A call that succeeds with no body is treated like a technical failure: the date
            // reverts, a fallback text is logged and the technical issue dialog is shown.
            if (result == null)
            {
                this.RestoreSelectedDate();
                this.ShowConfirmationLog(StringTable3.Get(41128));
                await this.ShowTechnicalIssuesAsync();
                return;
            }

            this.ProcessArrearsDetailsResult(result);
        }

        /// <summary>
        /// Turns the arrears response into the three amounts, the info message and the suggested
        /// amount labels; both message flags start false, so a result without a message clears the
        /// previous one.
        /// </summary>
        private void ProcessArrearsDetailsResult(AccountBalance arrearsDetails)
        {
            this.ShowInfoMessage = false;
            this.HighlightInfoMessage = false;

            // A negative remaining amount changes which figures show. Example: today 100 and
            // remaining -20 give suggested raw 100 shown as 80, outstanding raw 0 shown as 0;
            // today 30 and remaining 50 give suggested 50 and outstanding 30.
            var isNegative = arrearsDetails.RemainingOutstandingAmount < decimal.Zero;

            this.suggestedAmountRaw = isNegative
                ? arrearsDetails.OutstandingAmountToday
                : arrearsDetails.RemainingOutstandingAmount;

            this.SuggestedAmount = string.Format(
                    this.currencyCultureInstance,
                    AmountCurrencyFormat,
                    isNegative ? arrearsDetails.OutstandingAmountToday + arrearsDetails.RemainingOutstandingAmount : arrearsDetails.RemainingOutstandingAmount);

            this.outstandingAmountRaw = isNegative
                ? decimal.Zero
                : arrearsDetails.OutstandingAmountToday;

            this.OutstandingAmount = string.Format(
                this.currencyCultureInstance,
                AmountCurrencyFormat,
                isNegative ? decimal.Zero : arrearsDetails.OutstandingAmountToday);

            // The pay amount is always the response total, whatever the sign handled above.
            this.PaymentAmount = string.Format(
                this.currencyCultureInstance,
                AmountCurrencyFormat,
                arrearsDetails.TotalAmount);

            // The date at which the suggested label applies: 30 days from today for agent branch,
            // otherwise the payment date; it also caps the dates that get an info message.
            var maxSelectableDate = this.PaymentOption == PaymentOption.AgentBranch
                                        ? DateTime.Today.AddDays(30)
                                        : this.PaymentDate;

            // Info Messages
            double totalDays;

            // Messages appear only for dates before that limit. A date 12 days ahead gives the
            // covered-days message; a past date gives the highlighted arrears message; today
            // itself or a date 30 or more days ahead gives none.
            if (this.SelectedDate < maxSelectableDate)
            {
                totalDays = (this.SelectedDate - DateTime.Today).TotalDays;

                if (totalDays > 0 && totalDays < 30)
                {
                    // Agent branch shows the days from today to the date; other options show the
                    // gap from the date to the payment date, so a date 12 days out with payment 20
                    // days out gives 8 days.
                    this.InfoMessageTitle = this.PaymentOption == PaymentOption.AgentBranch
                        ? string.Format(AppResources.OneOffPaymentCoveredDaysLabel, totalDays)
                        : string.Format(
                            AppResources.OneOffPaymentWithGapCoveredDaysLabel,
                            (this.PaymentDate.Value - this.SelectedDate).TotalDays,
                            this.CreateDateText(this.PaymentDate));

                    this.InfoMessageDescription =
                        string.Format(
                            AppResources.OneOffPaymentMakeAnotherPaymentLabel,
                            this.CreateDateText(this.SelectedDate));
                    this.ShowInfoMessage = true;
                }
                else if (totalDays < 0)
                {
                    this.InfoMessageTitle =
                        string.Format(
                            AppResources.OneOffPaymentCoveredDateLabel,
                            this.CreateDateText(this.SelectedDate));

                    this.InfoMessageDescription = AppResources.OneOffPaymentAccountInArrearsLabel;
                    this.HighlightInfoMessage = true;
                    this.ShowInfoMessage = true;
                }
            }

            // Suggested Amount
            this.SuggestedAmountTitle = this.SelectedDate == maxSelectableDate
                ? AppResources.OneOffPaymentSuggestedAmountLabel
                : AppResources.OneOffPaymentAmountLabel;

            // The label above is the suggested one only when the date equals that limit exactly,
            // and otherwise the plain amount label; this description always names the selected
            // date.
            this.SuggestedAmountDescription =
                string.Format(
                    AppResources.OneOffPaymentToCoverYouUntilLabel,
                    this.CreateDateText(this.SelectedDate));

            // Built after the labels and amounts are set, because the accessible text reads them.
            this.PaymentDetailsAccessibilityText = this.GetPaymentDetailsAccessibleText();
            // A successful result makes this date the new revert target.
            this.StoreSelectedDate();

            // The analytics event is logged only when an info message is visible.
            if (this.ShowInfoMessage)
            {
                this.ShowLog(StringTable.Text279);
            }
        }

        /// <summary>
        /// Same flow as the arrears load, but asks the calculator for the cost from the day after
        /// CoveredUntilDate through the selected date; cover ending 5 days out and a date 20 days
        /// out asks for days 6 through 20.
        /// </summary>
        private async Task LoadCatchupAmountsAsync(CancellationToken cancellationToken)
        {
            if (this.HasNavigationParameters)
            {
                return;
            }

            await this.dialogService.Value.ShowWaitAsync();

            CatchUpBalance result = null;
            var isFailed = false;
            var isCancelled = false;

            try
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // today selection date will be minimum covered to date of user
                    DateTime dateFrom = this.CoveredUntilDate.Value.Date.AddDays(1);

                    // we want to check arrears until selected date
                    DateTime dateTo = this.SelectedDate.Date;

                    // As in the arrears path, a response arriving after cancellation is
                    // dropped here.
                    result = await this.paymentService.Value.GetCatchupPaymentCalculatorAsync(dateFrom, dateTo);

                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (Exception e) when (e is OperationCanceledException || cancellationToken.IsCancellationRequested)
                {
                    isCancelled = true;
                }
                catch (Exception ex)
                {
                    // Here the account issue markers are the catch-up pair: the error code and the
                    // status text.
                    this.isAccountInArrearMethodResponse = ex.Message.Contains(RccrError) || ex.Message.Contains(StatusUnprocessableEntity);

                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);

                    this.RestoreSelectedDate();
                    this.ShowConfirmationLog(ex.Message);
                    isFailed = true;
                }
            }
            finally
            {
                await this.dialogService.Value.DismissWaitAsync();
            }

            if (isCancelled)
            {
                return;
            }

            if (isFailed)
            {
                if (this.isAccountInArrearMethodResponse)
                {
                    await this.ShowAccountIssueAsync();
                }
                else
                {
                    await this.ShowTechnicalIssuesAsync();
                }

                return;
            }

            // No body is handled as in the arrears path, with its own fallback log text.
            if (result == null)
            {
                this.RestoreSelectedDate();
                this.ShowConfirmationLog(StringTable3.Get(41693));
                await this.ShowTechnicalIssuesAsync();
                return;
            }

            this.ProcessCalculatorResult(result);
        }

        /// <summary>
        /// Builds messages per option: direct debit compares the date with the due date, other
        /// options compare it with the cover end; then the suggested label and the calculator
        /// amount are applied to every field.
        /// </summary>
        private void ProcessCalculatorResult(CatchUpBalance calculatorResult)
        {
            this.ShowInfoMessage = false;
            this.HighlightInfoMessage = false;

            double totalDays;

            if (this.PaymentOption == PaymentOption.DirectDebit)
            {
                // Picking a date before the due date leaves a gap; a due date 20 days out and a
                // date 15 days out shows 5 days and the due date.
                if (this.SelectedDate < this.PaymentDate.Value)
                {
                    totalDays = (this.PaymentDate.Value - this.SelectedDate).TotalDays;

                    this.InfoMessageTitle = string.Format(AppResources.OneOffPaymentWithGapCoveredDaysLabel, totalDays, this.CreateDateText(this.PaymentDate));

                    this.InfoMessageDescription =
                        string.Format(
                            AppResources.OneOffPaymentMakeAnotherPaymentLabel,
                            this.CreateDateText(this.SelectedDate));

                    this.SuggestedAmountDescription =
                        string.Format(
                            AppResources.OneOffPaymentToCoverYouUntilLabel,
                            this.CreateDateText(this.SelectedDate));

                    this.ShowInfoMessage = true;
                }
                else
                {
                    // A date on or after the due date gets the direct debit variant of the
                    // description and no info message.
                    this.SuggestedAmountDescription =
                        string.Format(
                            AppResources.OneOffPaymentDirectDebitToCoverYouUntilLabel,
                            this.CreateDateText(this.SelectedDate));
                }
            }
            else
            {
                // For other options a message shows only when the date is past the cover end and
                // less than 30 days from today; cover ending 5 days out with a date 20 days out
                // shows 15 covered days.
                if (this.SelectedDate > this.CoveredUntilDate)
                {
                    totalDays = (this.SelectedDate - DateTime.Today).TotalDays;

                    if (totalDays < 30)
                    {
                        totalDays = this.SelectedDate.Subtract(this.CoveredUntilDate.Value).TotalDays;

                        this.InfoMessageTitle = string.Format(AppResources.OneOffPaymentCoveredDaysLabel, totalDays);

                        this.InfoMessageDescription =
                            string.Format(
                                AppResources.OneOffPaymentMakeAnotherPaymentLabel,
                                this.CreateDateText(this.SelectedDate));

                        this.ShowInfoMessage = true;
                    }
                }

                this.SuggestedAmountDescription =
                    string.Format(
                            AppResources.OneOffPaymentToCoverYouUntilLabel,
                            this.CreateDateText(this.SelectedDate));
            }

            // Same rule as the agent branch default in ResetSelectedDateCommandExecute, so a
            // member who keeps the suggested date sees the suggested label; other options compare
            // with the due date.
            DateTime? selectableDateLimit = this.PaymentOption == PaymentOption.AgentBranch
                ? (this.CoveredUntilDate.Value - DateTime.Today).TotalDays >= 30 ? this.CoveredUntilDate.Value.AddDays(1) : DateTime.Today.AddDays(30)
                : this.PaymentDate;

            this.SuggestedAmountTitle =
                this.SelectedDate == selectableDateLimit
                    ? AppResources.OneOffPaymentSuggestedAmountLabel
                    : AppResources.OneOffPaymentAmountLabel;

            // Amount is parsed with the invariant culture, whereas the display uses the
            // currency culture; the same value fills the suggested and pay-today amounts.
            this.suggestedAmountRaw = decimal.Parse(calculatorResult.Amount, CultureInfo.InvariantCulture);
            this.SuggestedAmount = string.Format(this.currencyCultureInstance, AmountCurrencyFormat, decimal.Parse(calculatorResult.Amount, CultureInfo.InvariantCulture));
            this.PaymentAmount = string.Format(this.currencyCultureInstance, AmountCurrencyFormat, decimal.Parse(calculatorResult.Amount, CultureInfo.InvariantCulture));
            // Read after the labels and amounts so the accessible text matches them; the store
            // that follows makes this date the revert target.
            this.PaymentDetailsAccessibilityText = this.GetPaymentDetailsAccessibleText();
            this.StoreSelectedDate();

            if (this.ShowInfoMessage)
            {
                this.ShowLog(StringTable.Text278);
            }
        }

        /// <summary>
        /// Logs the info-message event with the given text under a single key; null or empty text
        /// logs nothing.
        /// </summary>
        private void ShowLog(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            this.analyticsService.Value.LogEvent(StringTable.Text277, new List<KeyValuePair<string, string>>() { new (StringTable.Text019, errorMessage) });
        }

        /// <summary>
        /// Like ShowLog but for the failure event, carrying the exception message or a load's
        /// fallback text.
        /// </summary>
        private void ShowConfirmationLog(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return;
            }

            this.analyticsService.Value.LogEvent(StringTable.Text282, new List<KeyValuePair<string, string>>() { new (StringTable.Text014, errorMessage) });
        }

        private async Task ShowTechnicalIssuesAsync()
        {
            // Skipped while the direct debit done alert or another issue dialog is open; the flag
            // clears once the dialog task finishes, so later failures can show it again.
            if (this.isDirectDebitDoneShown || this.isIssueDialogShown)
            {
                return;
            }

            this.isIssueDialogShown = true;
            await this.dialogService.Value.ShowTechnicalIssuesDialogAsync(null);
            this.isIssueDialogShown = false;
        }

        private async Task ShowAccountIssueAsync()
        {
            // Same suppression rule as the technical issue dialog.
            if (this.isDirectDebitDoneShown || this.isIssueDialogShown)
            {
                return;
            }

            // The flag stays set after this method returns and is cleared by
            // ShowAccountIssueDialogAsync once the user answers, so it covers the whole dialog.
            this.isIssueDialogShown = true;

            this.analyticsService.Value.LogEvent(StringTable.Text284);

            // Loads run on the thread pool, so the dialog is shown through the main thread
            // dispatcher.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.ShowAccountIssueDialogAsync());
        }

        private async Task ShowAccountIssueDialogAsync()
        {
            var messageUs = await this.dialogService.Value.ShowMessage(
                AppResources.AccountIssueBodyLabel,
                AppResources.AccountIssueTitleLabel,
                AppResources.MessageUsLabel,
                AppResources.CancelButton,
                null);

            // The screen closes whichever button the user picks; only the message-us choice
            // continues to messaging and its analytics event.
            this.navigationService.Value.GoBack();

            if (messageUs)
            {
                await this.OpenMessagingAsync();

                this.analyticsService.Value.LogEvent(StringTable.Text285);
            }

            this.isIssueDialogShown = false;
        }

        private async Task OpenMessagingAsync()
        {
            if (await this.messagingService.Value.IsFeatureOnAsync())
            {
                // Waits 100 milliseconds after the GoBack in ShowAccountIssueDialogAsync before
                // navigating to the messaging route.
                await Task.Delay(100);

                this.navigationService.Value.NavigateTo(StringTable3.Get(41617));
            }
            else
            {
                await this.ShowTechnicalIssuesAsync();
            }
        }

        private void OnDirectDebitDoneDismissed()
        {
            // Clears the suppression flag before leaving the screen, so issue dialogs work again.
            this.isDirectDebitDoneShown = false;
            this.navigationService.Value.GoBack();
        }

        /// <summary>
        /// Zeroes both raw amounts and sets all three texts to a formatted zero; a false argument
        /// leaves everything unchanged.
        /// </summary>
        private void ResetAmounts(bool reset = true)
        {
            if (!reset)
            {
                return;
            }

            this.suggestedAmountRaw = default;
            this.outstandingAmountRaw = default;
            this.PaymentAmount = string.Format(this.currencyCultureInstance, AmountCurrencyFormat, decimal.Zero);
            this.SuggestedAmount = string.Format(this.currencyCultureInstance, AmountCurrencyFormat, decimal.Zero);
            this.OutstandingAmount = string.Format(this.currencyCultureInstance, AmountCurrencyFormat, decimal.Zero);
        }

        private void RestoreSelectedDate()
        {
            // The flag wraps the assignment so the setter neither logs nor reloads; it must be
            // cleared afterwards for user changes to load again.
            this.isRevertingSelectedDate = true;
            this.SelectedDate = this.lastSelectedDate;
            this.isRevertingSelectedDate = false;
        }

        private void StoreSelectedDate()
        {
            this.lastSelectedDate = this.SelectedDate;
        }

        private void UpdateArrearsState()
        {
            // A null arrears state counts as not in arrears.
            this.IsInArrears = this.membershipSession.Value.IsInArrears.GetValueOrDefault();
        }

        /// <summary>
        /// Picks the default date and is bound to ResetSelectedDateCommand; a changed date passes
        /// through the setter and starts a load. Nothing happens with a navigation amount.
        /// </summary>
        private void ResetSelectedDateCommandExecute()
        {
            if (this.HasNavigationParameters)
            {
                return;
            }

            if (this.PaymentOption == PaymentOption.AgentBranch)
            {
                if (this.IsInArrears)
                {
                    this.SelectedDate = DateTime.Today.AddDays(30);
                }
                else
                {
                    // Cover ending 10 days out gives today plus 30; cover ending 45 days out gives
                    // the day after it.
                    this.SelectedDate = (this.CoveredUntilDate.Value - DateTime.Today).TotalDays < 30 ? DateTime.Today.AddDays(30) : this.CoveredUntilDate.Value.AddDays(1);
                }

                return;
            }

            // Other options reset to the payment date, or MinValue when none is known yet.
            this.SelectedDate = this.PaymentDate ?? DateTime.MinValue;
        }

        private async void GoToReviewCommand()
        {
            // Checks run in order: network, known account issue, then the current tab's form; each
            // failure stops before navigation, and the network and form failures log a review
            // error.
            if (!await this.deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
            {
                this.LogReviewError(AppResources.NoInternetConnection);
                return;
            }

            if (this.isAccountInArrearMethodResponse)
            {
                await this.ShowAccountIssueAsync();
                return;
            }

            var selectedItemIndex = this.SelectedTabIndex;

            if (selectedItemIndex == 0)
            {
                // Bank details that fail validation only log the error; card details below also
                // show a message first.
                if (!this.BankAccountViewModel.Validate())
                {
                    this.LogReviewError(StringTable.Text310);
                    return;
                }
            }
            else if (selectedItemIndex == 1)
            {
                if (!this.CreditCardViewModel.Validate())
                {
                    await this.dialogService.Value.ShowMessage(
                        AppResources.CreditCardDetailsRequiredDescriptionLabel,
                        AppResources.CreditCardDetailsRequiredLabel);

                    this.LogReviewError(StringTable.Text313);
                    return;
                }
            }

            var paymentData = this.CreateRegistrationData();
            this.navigationService.Value.NavigateTo(StringTable3.Get(41572), paymentData);
        }

        private PaymentDetails7 CreateRegistrationData()
        {
            // The amount is parsed back from the displayed text with the currency style and the
            // culture that formatted it, so text formatted from 80 yields 80; a null text gives
            // zero.
            PaymentDetails7 paymentData = new PaymentDetails7
            {
                IsFromOneOffScreen = true,
                PayToBeCoveredUntil = this.SelectedDate,
                PayToBeCoveredUntilPrice = this.PaymentAmount != null
                    ? decimal.Parse(this.PaymentAmount, NumberStyles.Currency, this.currencyCultureInstance)
                    : decimal.Zero,
            };

            // Tab 0 copies the bank account fields and tab 1 the card fields; any other index
            // leaves the method and account fields unset.
            switch (this.SelectedTabIndex)
            {
                case 0:
                    paymentData.PaymentMethod = ConfigSource.Local;
                    paymentData.AccountName = this.BankAccountViewModel.AccountName;
                    paymentData.AccountNumber = this.BankAccountViewModel.AccountNumber;
                    paymentData.AccountBsb = this.BankAccountViewModel.BsbNumber;
                    paymentData.AccountBankDetails = this.BankAccountViewModel.BankName;
                    break;
                case 1:
                    paymentData.PaymentMethod = ConfigSource.Remote;
                    paymentData.CardholderName = this.CreditCardViewModel.CardHolderName;
                    paymentData.CardNumberMasked = this.CreditCardViewModel.CardNumberMasked;
                    paymentData.CardType = this.CreditCardViewModel.CreditCardType;
                    paymentData.CardExpiryDate = this.CreditCardViewModel.CardExpiry;
                    paymentData.ValidatedCardToken = this.CreditCardViewModel.ValidatedCardToken;
                    break;
            }

            return paymentData;
        }

        private async void OnAlertReceived(object recipient, AlertWrapper message)
        {
            // An AlertWrapper message reruns the full initialization, including a new payment
            // details refresh under the semaphore.
            await this.InitializeAsync();
        }

        private async void OnPromptReceived(object recipient, PromptWrapper message)
        {
            // A PromptWrapper message shows the direct debit done alert, which does nothing unless
            // the payment is covered.
            await this.ShowDirectDebitDoneAlertAsync();
        }

        private void OnMembershipStateReceived(object recipient, MembershipState message)
        {
            // Arrears state is reread only when the message reports HasCompleteSuffix; the next
            // date change then follows the new value's load path.
            if (message.HasCompleteSuffix)
            {
                this.UpdateArrearsState();
            }
        }

        private string GetPaymentDetailsAccessibleText()
        {
            // Picks a template by which amounts are present: both, outstanding only with fixed
            // labels, suggested only with the current labels, or neither, which joins the
            // pay-today label, a string table value and the amount.
            if (this.HasOutstandingAmount && this.HasSuggestedAmount)
            {
                return string.Format(
                    AppResources.OneOffPaymentDetailsAllAmountsAccessibilityText,
                    this.PaymentAmount,
                    this.OutstandingAmount,
                    this.SuggestedAmountTitle,
                    this.SuggestedAmountDescription,
                    this.SuggestedAmount);
            }

            if (this.HasOutstandingAmount)
            {
                return string.Format(
                    AppResources.OneOffPaymentDetailsSingleAmountsAccessibilityText,
                    this.PaymentAmount,
                    AppResources.OneOffPaymentOutstandingBalanceLabel,
                    AppResources.OneOffPaymentToCoverYouUntilTodayLabel,
                    this.OutstandingAmount);
            }

            if (this.HasSuggestedAmount)
            {
                return string.Format(
                    AppResources.OneOffPaymentDetailsSingleAmountsAccessibilityText,
                    this.PaymentAmount,
                    this.SuggestedAmountTitle,
                    this.SuggestedAmountDescription,
                    this.SuggestedAmount);
            }

            return AppResources.OneOffPaymentPayTodayLabel + StringTable3.Get(41269) + this.PaymentAmount;
        }

        private string CreateDateText(DateTime? date)
        {
            // A null date gives an empty string, so unset dates show nothing.
            if (date.HasValue)
            {
                return this.dateFormatter.Value.FormatDate(date.Value, DateFormat2.Iso);
            }

            return string.Empty;
        }

        private async void NotifyBackButtonPressed()
        {
            // Either payment form with changed data asks for confirmation first; choosing cancel
            // keeps the screen open and logs nothing.
            if ((this.BankAccountViewModel != null && this.BankAccountViewModel.HasDataChanged())
                || (this.CreditCardViewModel != null && this.CreditCardViewModel.HasDataChanged()))
            {
                var discardChanges = await this.dialogService.Value.ShowMessage(
                    AppResources.PaymentManageDirectDebitBackButtonMessage,
                    AppResources.PaymentManageDirectDebitBackButtonTitle,
                    AppResources.PaymentManageDirectDebitBackButtonOk,
                    AppResources.CancelButton,
                    null);

                if (discardChanges)
                {
                    this.CloseOneOffModal();
                    this.TrackBackNavigation();
                }

                return;
            }

            this.CloseOneOffModal();
            this.TrackBackNavigation();
        }

        private void CloseOneOffModal()
        {
            // Clears the card validator's state before leaving the screen.
            this.creditCardValidator.Value.UpdateValidation(null);
            this.navigationService.Value.GoBack();
        }

        private void TrackBackNavigation()
        {
            this.analyticsService.Value.LogEvent(StringTable.Text288);
        }

        private void LogReviewError(string reason)
        {
            // Index 0 uses the bank event; every other index uses the card event.
            var eventName = this.SelectedTabIndex == 0 ? StringTable.Text293 : StringTable.Text294;

            this.analyticsService.Value.LogEvent(eventName, new List<KeyValuePair<string, string>>() { new (StringTable.Text014, reason) });
        }

        private void RetryGetAmounts()
        {
            // Cancelling first makes any in-flight load drop its result at its next token check.
            this.retryAmountsCancellation?.Cancel();

            this.retryAmountsCancellation = new CancellationTokenSource();
            var cancellationToken = this.retryAmountsCancellation.Token;

            try
            {
                // The load path is chosen when the task runs, from IsInArrears at that moment. The
                // token given to Task.Run only stops a task that has not started; a started load
                // checks the token itself.
                _ = Task.Run(
                    async () =>
                    {
                        if (this.IsInArrears)
                        {
                            await this.LoadArrearsAmountsAsync(cancellationToken);
                        }
                        else
                        {
                            await this.LoadCatchupAmountsAsync(cancellationToken);
                        }
                    },
                    this.retryAmountsCancellation.Token);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }
}
