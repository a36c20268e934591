namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Constants;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using CommunityToolkit.Mvvm.Input;

    /// <summary>
    /// View model for setting up or changing the direct debit.
    /// </summary>
    public sealed class DirectDebitSetupViewModel : PaymentTabsViewModel<DirectDebitSetupViewModel>
    {
        public const string DirectDebitUpliftFeatureKey = "payment.directdebit.uplift";

        /// <summary>
        /// Default payment amount.
        /// </summary>
        private const decimal DefaultPaymentAmount = 0m;

        /// <summary>
        /// Default catch up amount.
        /// </summary>
        private const decimal DefaultCatchUpAmount = 0m;

        /// <summary>
        /// Unknown frequency.
        /// </summary>
        private const string FrequencyPaymentsNullMessage = "Frequency payments are null";

        /// <summary>
        /// Payment assistance reason code - RCCR.
        /// </summary>
        private const string PaymentAssistanceReasonCode = "RCCR";

        /// <summary>
        /// Unprocessable entity string.
        /// </summary>
        private const string UnprocessableEntityMessage = "Unprocessable Entity";

        /// <summary>
        /// The navigation service.
        /// </summary>
        private readonly Lazy<INavigationService> navigationService;

        /// <summary>
        /// The exception logging service.
        /// </summary>
        private readonly Lazy<IExceptionLogger> exceptionLogger;

        /// <summary>
        /// The main thread dispatcher.
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// The payment service.
        /// </summary>
        private readonly Lazy<IPaymentService> paymentService;

        /// <summary>
        /// The date formatter.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateFormatter;

        /// <summary>
        /// The user feedback service.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> userFeedbackService;

        /// <summary>
        /// The device service.
        /// </summary>
        private readonly Lazy<IDeviceService> deviceService;

        /// <summary>
        /// The analytics service.
        /// </summary>
        private readonly Lazy<IAnalyticsService> analyticsService;

        /// <summary>
        /// The credit card validator.
        /// </summary>
        private readonly Lazy<ICreditCardValidator> creditCardValidator;

        /// <summary>
        /// The messaging service.
        /// </summary>
        private readonly Lazy<IMessagingService> messagingService;

        /// <summary>
        /// Defines a value indicating whether this instance has direct debit setup.
        /// </summary>
        private bool hasDirectDebitSetup;

        /// <summary>
        /// Defines whether a dialog is currently shown.
        /// </summary>
        private bool isDialogShowing;

        /// <summary>
        /// Determines if catch up payment is enabled.
        /// </summary>
        private bool isCatchUpPaymentEnabled;

        /// <summary>
        /// Payment frequency, has not been changed.
        /// </summary>
        private PaymentFrequencyType? initialFrequency;

        /// <summary>
        /// Determine if tab change in progress.
        /// </summary>
        private bool isTabChanging;

        /// <summary>
        /// The initial next direct debit payment date.
        /// </summary>
        private DateTime? initialNextDebitDate;

        /// <summary>
        /// Selected frequency.
        /// </summary>
        private PaymentFrequencyType? selectedFrequency;

        /// <summary>
        /// Frequency payments.
        /// </summary>
        private ScheduledPaymentAmount[] frequencyOptions;

        /// <summary>
        /// Frequency payments for bank account.
        /// </summary>
        private ScheduledPaymentAmount[] bankAccountFrequencies;

        /// <summary>
        /// Frequency payments for credit card.
        /// </summary>
        private ScheduledPaymentAmount[] creditCardFrequencies;

        /// <summary>
        /// Pending single payment transactions.
        /// </summary>
        private StatusResponse[] pendingTransactions;

        /// <summary>
        /// Header text value.
        /// </summary>
        private string catchUpPaymentHeaderText;

        /// <summary>
        /// Body text value.
        /// </summary>
        private string catchUpPaymentBodyText;

        /// <summary>
        /// Next debit date.
        /// </summary>
        private DateTime? nextDebitDate;

        /// <summary>
        /// Initial date.
        /// </summary>
        private DateTime? initialDate;

        /// <summary>
        /// Covered until date.
        /// </summary>
        private DateTime? coveredUntilDate;

        /// <summary>
        /// Payment date.
        /// </summary>
        private DateTime? paymentDate;

        /// <summary>
        /// Determines if the page is being initialized.
        /// </summary>
        private bool isInitializing;

        /// <summary>
        /// The current payment date.
        /// </summary>
        private DateTime currentPaymentDate;

        /// <summary>
        /// The date the member is paid to.
        /// </summary>
        private DateTime? datePaidTo;

        /// <summary>
        /// Next payment due date.
        /// </summary>
        private DateTime? nextPaymentDueDate;

        /// <summary>
        /// Determines if the catch up calculation has failed.
        /// </summary>
        private bool catchUpFailed;

        /// <summary>
        /// Catch up payment price.
        /// </summary>
        private decimal catchUpAmount;

        /// <summary>
        /// Catch up payment number of days.
        /// </summary>
        private int catchUpDays;

        /// <summary>
        /// Current direct debit details.
        /// </summary>
        private PaymentDetails2 currentDirectDebitDetails;

        /// <summary>
        /// Current payment details.
        /// </summary>
        private PaymentDetails3 currentPaymentDetails;

        /// <summary>
        /// BackCommand.
        /// </summary>
        private RelayCommand backCommand;

        /// <summary>
        /// ReviewTappedCommand.
        /// </summary>
        private RelayCommand reviewTappedCommand;

        /// <summary>
        /// CheckFrequencyPaymentsCommand command.
        /// </summary>
        private RelayCommand checkFrequencyPaymentsCommand;

        /// <summary>
        /// Payment amount.
        /// </summary>
        private decimal paymentFrequencyPrice;

        /// <summary>
        /// The analytics page state id.
        /// </summary>
        private string analyticsPageStateId;

        /// <summary>
        /// The semaphore lock for loading frequencies.
        /// </summary>
        private readonly SemaphoreSlim loadLock = new SemaphoreSlim(1);

        /// <summary>
        /// The semaphore lock for catch up calculation.
        /// </summary>
        private readonly SemaphoreSlim catchUpLock = new SemaphoreSlim(1);

        /// <summary>
        /// Determines if the catch up calculation is not running.
        /// </summary>
        private bool isReady = true;

        /// <summary>
        /// Number of catch up runs that are queued or running.
        /// </summary>
        private int queuedCatchUpRuns;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectDebitSetupViewModel"/> class.
        /// </summary>
        /// <param name="exceptionLogger">The exception logging service.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="paymentService">The payment service.</param>
        /// <param name="dateFormatter">The date formatter.</param>
        /// <param name="userFeedbackService">The user feedback service.</param>
        /// <param name="deviceService">The device service.</param>
        /// <param name="analyticsService">The analytics service.</param>
        /// <param name="creditCardValidator">The credit card validator.</param>
        /// <param name="storageService">The storage service.</param>
        /// <param name="messagingService">The messaging service.</param>
        public DirectDebitSetupViewModel(
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<INavigationService> navigationService,
            Lazy<IPaymentService> paymentService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IDeviceService> deviceService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<ICreditCardValidator> creditCardValidator,
            Lazy<IStorageService> storageService,
            Lazy<IMessagingService> messagingService)
            : base(
                  paymentService,
                  userFeedbackService,
                  exceptionLogger,
                  analyticsService,
                  mainThreadDispatcher,
                  navigationService,
                  deviceService,
                  creditCardValidator,
                  storageService)
        {
            this.navigationService = navigationService;
            this.exceptionLogger = exceptionLogger;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.paymentService = paymentService;
            this.dateFormatter = dateFormatter;
            this.userFeedbackService = userFeedbackService;
            this.deviceService = deviceService;
            this.analyticsService = analyticsService;
            this.creditCardValidator = creditCardValidator;
            this.messagingService = messagingService;

            // Loading starts on a thread-pool task as soon as the view model is built, so every
            // property below may still hold its default until the load finishes, and setters raise
            // change notifications off the main thread.
            Task.Run(this.LoadPaymentDetailsWithErrorHandlingAsync);
        }

        /// <summary>
        /// Loads the payment details and shows the technical issues dialog when loading fails.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task LoadPaymentDetailsWithErrorHandlingAsync()
        {
            try
            {
                await this.LoadPaymentDetailsAsync();
            }
            catch (Exception ex)
            {
                await this.ShowTechnicalIssuesDialogAsync();
                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has direct debit setup.
        /// </summary>
        public bool HasDirectDebitSetup
        {
            get => this.hasDirectDebitSetup;
            private set => this.SetProperty(ref this.hasDirectDebitSetup, value);
        }

        /// <summary>
        /// Gets or sets the selected frequency type.
        /// </summary>
        public PaymentFrequencyType? SelectedFrequency
        {
            get => this.selectedFrequency;
            set
            {
                // The display text is derived from this value, so it is refreshed only when
                // SetProperty reports an actual change.
                if (this.SetProperty(ref this.selectedFrequency, value))
                {
                    this.OnPropertyChanged(nameof(this.PaymentFrequencyDisplayText));
                }
            }
        }

        /// <summary>
        /// Gets a human readable string for the selected payment frequency.
        /// </summary>
        public string PaymentFrequencyDisplayText
        {
            get
            {
                PaymentFrequencyType? frequency = this.SelectedFrequency;
                if (!frequency.HasValue)
                {
                    return null;
                }

                // GetValueOrDefault is safe here because the null case has already returned.
                return PaymentFrequencyExtensions.GetPaymentFrequencyName(frequency.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Gets or sets the next debit date.
        /// </summary>
        public DateTime? NextDebitDate
        {
            get => this.nextDebitDate;
            set
            {
                // A recalculation runs only when the value really changes, is not null and the
                // change is not part of the initial load, so seeding the picker does not call the
                // catch-up service.
                if (this.SetProperty(ref this.nextDebitDate, value) && !this.isInitializing && this.nextDebitDate.HasValue)
                {
                    // Each distinct non-null date schedules its own recalculation on the thread
                    // pool; overlapping runs queue on the catch-up lock instead of running in
                    // parallel.
                    Task.Run(this.OnNextDebitDateChangedAsync);
                }
            }
        }

        /// <summary>
        /// Gets the value for the Catch up payment title.
        /// </summary>
        public string CatchUpPaymentHeaderText { get => this.catchUpPaymentHeaderText; private set => this.SetProperty(ref this.catchUpPaymentHeaderText, value); }

        /// <summary>
        ///  Gets the value for the Catch up payment body. This includes number of days and the date paid to.
        /// </summary>
        public string CatchUpPaymentBodyText { get => this.catchUpPaymentBodyText; private set => this.SetProperty(ref this.catchUpPaymentBodyText, value); }

        /// <summary>
        /// Gets a value indicating whether catch up payment is enabled.
        /// </summary>
        public bool IsCatchUpPaymentEnabled { get => this.isCatchUpPaymentEnabled; private set => this.SetProperty(ref this.isCatchUpPaymentEnabled, value); }

        /// <summary>
        /// Gets frequency options.
        /// </summary>
        public ScheduledPaymentAmount[] FrequencyOptions { get => this.frequencyOptions; private set => this.SetProperty(ref this.frequencyOptions, value); }

        /// <summary>
        /// Gets the initial direct debit date.
        /// </summary>
        public DateTime? InitialDate { get => this.initialDate; private set => this.SetProperty(ref this.initialDate, value); }

        /// <summary>
        /// Gets or sets the payment frequency price.
        /// </summary>
        public decimal PaymentFrequencyPrice { get => this.paymentFrequencyPrice; set => this.paymentFrequencyPrice = value; }

        /// <summary>
        /// Gets the covered until date.
        /// </summary>
        public DateTime? CoveredUntilDate { get => this.coveredUntilDate; private set => this.SetProperty(ref this.coveredUntilDate, value); }

        /// <summary>
        /// Gets the latest date a direct debit date can be selected.
        /// </summary>
        public DateTime? PaymentDate { get => this.paymentDate; private set => this.SetProperty(ref this.paymentDate, value); }

        /// <summary>
        /// Gets the analytics page state Id.
        /// </summary>
        public string AnalyticsPageStateId { get => this.analyticsPageStateId; private set => this.analyticsPageStateId = value; }

        /// <summary>
        /// Gets a command for when back button or shell back button is pressed.
        /// </summary>
        public RelayCommand BackCommand => this.backCommand ?? (this.backCommand = new RelayCommand(this.OnBack));

        /// <summary>
        /// Gets the command for review button tapped.
        /// </summary>
        public RelayCommand ReviewTappedCommand => this.reviewTappedCommand ?? (this.reviewTappedCommand = new RelayCommand(this.OnReviewTapped));

        /// <summary>
        /// Gets the command for check Frequency Payments.
        /// </summary>
        public RelayCommand CheckFrequencyPaymentsCommand => this.checkFrequencyPaymentsCommand ?? (this.checkFrequencyPaymentsCommand = new RelayCommand(this.CheckFrequencyPayments));

        /// <summary>
        /// Applies whether a direct debit is set up and the matching analytics page state.
        /// </summary>
        /// <param name="hasDirectDebitSetup">The has direct debit setup.</param>
        public void ApplyDirectDebitState(bool hasDirectDebitSetup)
        {
            this.HasDirectDebitSetup = hasDirectDebitSetup;
            // The analytics page state follows the same flag, so the two values are always set
            // together through this method.
            this.AnalyticsPageStateId = hasDirectDebitSetup ? StringTable2.Text073 : StringTable2.Text074;
        }

        /// <summary>
        /// Logs Analytics on Page Appear.
        /// </summary>
        public void LogDirectDebitScreenView()
        {
            this.analyticsService.Value.LogEvent(
                this.HasDirectDebitSetup
                ? StringTable.Text336
                : StringTable.Text329);
        }

        /// <summary>
        /// Calls when the selected tab index changed.
        /// </summary>
        protected override void SelectedTabIndexChanged()
        {
            // The frequency list is swapped before the early return, so tab changes made while
            // initializing still show the options for the new tab.
            base.SelectedTabIndexChanged();
            this.UpdateFrequencyForSelectedTab();

            // The tab set during loading is not a user choice, so it logs no tab analytics.
            if (this.isInitializing)
            {
                return;
            }

            switch (this.SelectedTabIndex)
            {
                case 0:
                    this.analyticsService.Value.LogEvent(
                        this.HasDirectDebitSetup
                        ? StringTable.Text347
                        : StringTable.Text348);

                    break;
                case 1:
                    this.analyticsService.Value.LogEvent(
                        this.HasDirectDebitSetup
                        ? StringTable.Text349
                        : StringTable.Text350);

                    break;
            }
        }

        /// <summary>
        /// Loads the pending transactions, payment details, dates and frequencies.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task LoadPaymentDetailsAsync()
        {
            // The order matters: the three service calls fill the fields that the following steps
            // read, and frequencies are filtered only after they are loaded.
            this.pendingTransactions = await this.paymentService.Value.GetPendingSinglePaymentTransactionsAsync();
            this.currentDirectDebitDetails = await this.paymentService.Value.GetCurrentDirectDebitDetailsAsync();
            this.currentPaymentDetails = await this.paymentService.Value.GetCurrentPaymentDetailsAsync();

            this.HasDirectDebitSetup = this.paymentService.Value.HasDirectDebitSetup();
            this.ApplyCurrentPaymentDetails();

            // Dates come before frequencies, and both before the frequency is chosen, because
            // InitializeSelectedFrequency filters the loaded arrays and prices the selection.
            await this.AssignDirectDebitDatesAsync();
            await this.LoadFrequencyOptionsAsync();

            this.InitializeSelectedFrequency();

            // The flag is raised only around the tab assignment so that the setter's tab analytics
            // are skipped; it is not raised while NextDebitDate is seeded, so that seeding can
            // still start a catch-up run.
            this.isInitializing = true;
            // A card payment type opens the card tab (index 1); anything else, including no
            // details, opens the bank account tab (index 0).
            this.SelectedTabIndex = this.currentDirectDebitDetails?.PaymentType == PaymentOptionType.PaymentCard ? 1 : 0;
            this.isInitializing = false;
        }

        /// <summary>
        /// Applies the bank account and credit card details.
        /// </summary>
        private void ApplyCurrentPaymentDetails()
        {
            this.datePaidTo = this.currentPaymentDetails?.DatePaidTo;
            this.nextPaymentDueDate = this.currentPaymentDetails?.NextPaymentDueDate;
            // Bank account details win when both are present; card details are applied only when
            // no bank account exists.
            if (this.currentDirectDebitDetails?.BankAccount != null)
            {
                this.BankAccountViewModel.LoadAccount(this.currentDirectDebitDetails.BankAccount);
            }
            else
            {
                if (this.currentDirectDebitDetails?.CreditCard != null)
                {
                    CreditCard creditCard = this.currentDirectDebitDetails.CreditCard;
                    string maskedCardNumber = MaskingHelpers.MaskSecret(creditCard?.CardNumberMasked);

                    DateTime? expiryDate =
                        creditCard?.CardExpiryDate?.Date;
                    // A missing expiry is formatted as DateTime.MinValue rather than skipped.
                    string formattedExpiry = this.dateFormatter.Value
                        .FormatDate(expiryDate ?? DateTime.MinValue, DateFormat2.Long);

                    this.CreditCardViewModel.ApplyCardDetails(
                        creditCard?.CardHolderName,
                        maskedCardNumber,
                        creditCard?.CardType ?? CardType.Unknown,
                        formattedExpiry,
                        creditCard?.PaymentCardId);
                }
            }

            // currentPaymentDate keeps its default of DateTime.MinValue when no payment date is
            // known, which RecalculateCatchUpPaymentAsync checks for.
            if (this.currentDirectDebitDetails?.PaymentDate != null)
            {
                this.currentPaymentDate = this.currentDirectDebitDetails.PaymentDate.Value;
            }
        }

        /// <summary>
        /// Assigns the direct debit dates.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task AssignDirectDebitDatesAsync()
        {
            DatePickerState dates = await this.paymentService.Value.AssignDirectDebitDatesAsync();

            // When the service returns no dates the picker limits stay unset and the initial date
            // falls back to the member's current payment details.
            if (dates == null)
            {
                await this.ShowTechnicalIssuesDialogAsync();

                // This branch reads currentPaymentDetails without a null check, so it assumes the
                // payment details were loaded.
                if (this.currentPaymentDetails.PaymentOption is
                    PaymentOption.DirectDebit)
                {
                    this.InitialDate = this.currentPaymentDetails.NextPaymentDueDate;
                }
                else if (this.currentPaymentDetails.PaymentOption is
                         PaymentOption.AgentBranch)
                {
                    this.InitialDate = this.currentPaymentDetails.DatePaidTo;
                }
                else
                {
                    this.InitialDate = this.InitialDate;
                }

                // Both the baseline and the picker get the same value, so HasChanges starts out
                // reporting no date change.
                this.initialNextDebitDate = this.NextDebitDate = this.InitialDate;
                return;
            }

            this.PaymentDate = dates.MaximumDate;
            this.CoveredUntilDate = dates.MinimumDate;
            this.InitialDate = dates.SelectedDate;
            // Maximum and minimum dates bound the picker; the selected date becomes both the
            // initial value and the change-tracking baseline.
            this.initialNextDebitDate = this.NextDebitDate = this.InitialDate;
        }

        /// <summary>
        /// Sets the selected frequency from the current payment details.
        /// </summary>
        private void InitializeSelectedFrequency()
        {
            if (this.currentPaymentDetails?.PaymentFrequency != null)
            {
                // The Unknown placeholder inserted by LoadFrequencyOptionsAsync is removed only
                // when the member already has a known frequency; otherwise it stays selectable.
                if (this.currentPaymentDetails.PaymentFrequency != PaymentFrequencyType.Unknown)
                {
                    // If loading failed the frequency arrays are still null here, and stay null.
                    this.bankAccountFrequencies = this.bankAccountFrequencies?.Where(x =>
                        x.PaymentFrequency != PaymentFrequencyType.Unknown).ToArray();

                    this.creditCardFrequencies = this.creditCardFrequencies?
                    .Where(x => x.PaymentFrequency != PaymentFrequencyType.Unknown).ToArray();
                }

                PaymentFrequencyType? frequency =
                    this.currentPaymentDetails?.PaymentFrequency;
                this.SelectedFrequency = frequency;
                this.initialFrequency = frequency;
            }
            else
            {
                // With no frequency on record the default depends on the tab: fortnightly for bank
                // account, monthly for card, since cards do not offer fortnightly.
                this.initialFrequency =
                    this.SelectedFrequency = this.SelectedTabIndex == 0
                    ? PaymentFrequencyType.Fortnightly
                    : PaymentFrequencyType.Monthly;
            }

            // The options list must be updated before pricing, because the price is looked up in
            // FrequencyOptions.
            this.UpdateFrequencyOptions();
            this.UpdateFrequencyPrice();
        }

        /// <summary>
        /// Frequency to be stored when tab selection changes.
        /// </summary>
        private void UpdateFrequencyForSelectedTab()
        {
            this.UpdateFrequencyOptions();

            // Credit card does not support fortnightly, so switch to monthly and remember the change.
            if (this.SelectedTabIndex == 1 && this.SelectedFrequency == PaymentFrequencyType.Fortnightly)
            {
                this.initialFrequency = this.SelectedFrequency = PaymentFrequencyType.Monthly;
                this.isTabChanging = true;
                this.UpdateFrequencyPrice();
                return;
            }

            // Fortnightly is restored only if the monthly value came from the forced switch above,
            // not from a choice the user made.
            if (this.SelectedTabIndex == 0 && this.isTabChanging && this.SelectedFrequency == PaymentFrequencyType.Monthly)
            {
                this.initialFrequency = this.SelectedFrequency = PaymentFrequencyType.Fortnightly;
                this.isTabChanging = false;
                this.UpdateFrequencyPrice();
                return;
            }

            // In every other case the baseline goes back to the recorded frequency, or to the
            // tab's default when none is recorded.
            this.initialFrequency = this.currentPaymentDetails?.PaymentFrequency
                ?? (this.SelectedTabIndex == 0 ? PaymentFrequencyType.Fortnightly : PaymentFrequencyType.Monthly);
            this.isTabChanging = false;

            this.UpdateFrequencyPrice();
        }

        /// <summary>
        /// Update frequency price.
        /// </summary>
        private void UpdateFrequencyPrice()
        {
            // When the selected frequency is not among the options the previous price is kept
            // rather than reset; a null amount prices as zero.
            ScheduledPaymentAmount option = this.FrequencyOptions?.FirstOrDefault(this.IsSelectedFrequency);

            if (option != null)
            {
                this.PaymentFrequencyPrice = option.Amount ?? default;
            }
        }

        /// <summary>
        /// Updates payment options with frequency info.
        /// </summary>
        private void UpdateFrequencyOptions()
        {
            this.FrequencyOptions = this.SelectedTabIndex == 0
                 ? this.bankAccountFrequencies
                 : this.creditCardFrequencies;
        }

        /// <summary>
        /// Method to call when the back button is clicked/tapped.
        /// </summary>
        private async void OnBack()
        {
            this.analyticsService.Value.LogEvent(
                this.HasDirectDebitSetup
                ? StringTable.Text344
                : StringTable.Text335);

            // Changes on either tab count here, so leaving warns even about edits made on the tab
            // that is not showing.
            if (this.HasChanges(true))
            {
                if (await this.userFeedbackService.Value.ShowMessage(
                    AppResources.PaymentManageDirectDebitBackButtonMessage,
                    AppResources.PaymentManageDirectDebitBackButtonTitle,
                    AppResources.PaymentManageDirectDebitBackButtonOk,
                    AppResources.CancelButton,
                    null))
                {
                    this.ClearValidationAndGoBack();
                }

                return;
            }

            this.ClearValidationAndGoBack();
        }

        /// <summary>
        /// Checks whether the user has changed any details.
        /// </summary>
        /// <param name="includeAllTabs">Whether both tabs are checked.</param>
        /// <returns>Whether details have changed.</returns>
        private bool HasChanges(bool includeAllTabs)
        {
            // A date change or a frequency change counts for both tabs; account and card edits
            // count only for their own tab unless all tabs are requested.
            bool frequencyChanged =
                this.initialNextDebitDate != this.NextDebitDate || this.initialFrequency != this.SelectedFrequency;

            bool bankAccountChanged = this.BankAccountViewModel != null && this.BankAccountViewModel.HasDataChanged();
            bool creditCardChanged = this.CreditCardViewModel != null && this.CreditCardViewModel.HasDataChanged();

            if (includeAllTabs)
            {
                return frequencyChanged || bankAccountChanged || creditCardChanged;
            }

            switch (this.SelectedTabIndex)
            {
                case 0:
                    return frequencyChanged || bankAccountChanged;
                case 1:
                    return frequencyChanged || creditCardChanged;
                // Any tab index other than 0 or 1 reports no changes.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Recalculates the catch up payment while showing the wait indicator.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task RecalculateCatchUpWithWaitAsync()
        {
            try
            {
                // The wait indicator is always dismissed, even when the recalculation throws.
                await this.userFeedbackService.Value.ShowWaitAsync();
                await this.RecalculateCatchUpPaymentAsync();
            }
            finally
            {
                await this.userFeedbackService.Value.DismissWaitAsync();
            }
        }

        /// <summary>
        /// Shows the technical issues dialog when no frequencies are available.
        /// </summary>
        private async void CheckFrequencyPayments()
        {
            // Both a null list and an empty list lead to the same technical issues dialog.
            if (this.FrequencyOptions == null)
            {
                await this.ShowTechnicalIssuesDialogAsync();
            }
            else if (EnumerableExtensions.IsNullOrEmpty(this.FrequencyOptions))
            {
                await this.ShowTechnicalIssuesDialogAsync();
            }
        }

        /// <summary>
        /// Gets a value indicating whether review button can be clicked/tapped.
        /// </summary>
        /// <returns>Result.</returns>
        private async Task<bool> CanNavigateToReviewAsync()
        {
            // The order of checks decides which message the user sees: network, then basic
            // validity, then frequency, then pending payments, then unchanged details.
            if (!await this.deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
            {
                this.LogErrorEvent(StringTable.Text303, AppResources.NoInternetConnection);
                return false;
            }

            // Review is blocked while a catch-up run is in progress (isReady false), when the bank
            // details fail validation, when no date is chosen, or when the last catch-up failed.
            if (!this.isReady
                || (this.SelectedTabIndex == 0 && !this.BankAccountViewModel.Validate())
                || !this.NextDebitDate.HasValue
                || this.catchUpFailed)
            {
                this.LogErrorEvent(StringTable.Text303, StringTable.Text310);
                return false;
            }

            if (await this.HasFrequencyIssueAsync())
            {
                return false;
            }

            // When the member is not paid up to the next due date, the unchanged-details check is
            // skipped and only pending payments can block review.
            if (this.datePaidTo != this.nextPaymentDueDate)
            {
                return !await this.CheckPendingPaymentsAsync();
            }

            if (!this.HasChanges(false))
            {
                this.LogErrorEvent(StringTable.Text303, StringTable.Text311);
                await this.userFeedbackService.Value.ShowMessage(
                    AppResources.DirectDebitNoChangesDescriptionText,
                    AppResources.DirectDebitNoChangesText);
                return false;
            }

            if (await this.CheckPendingPaymentsAsync())
            {
                return false;
            }

            // catchUpFailed was already rejected above, so in practice this returns true; the
            // retry below runs only if the flag is set between the two checks.
            if (!this.catchUpFailed)
            {
                return true;
            }

            await this.RecalculateCatchUpWithWaitAsync();

            if (!this.catchUpFailed)
            {
                return true;
            }

            this.LogErrorEvent(StringTable.Text303, StringTable.Text315);
            await this.ShowTechnicalIssuesDialogAsync();
            return false;
        }

        /// <summary>
        /// Checks the selected frequency and the frequency options.
        /// </summary>
        /// <returns>Whether there was a frequency issue.</returns>
        private async Task<bool> HasFrequencyIssueAsync()
        {
            // Unknown is only a problem when options exist; a missing options list is reported as
            // an account issue instead.
            if (this.SelectedFrequency == PaymentFrequencyType.Unknown && this.FrequencyOptions != null)
            {
                await this.ShowUnknownFrequencyDialogAsync();
                return true;
            }

            if (this.FrequencyOptions == null)
            {
                await this.ShowAccountIssueDialogAsync(true);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the validation and navigates back.
        /// </summary>
        private void ClearValidationAndGoBack()
        {
            // Card validation state is cleared before leaving so it is not kept after the screen
            // closes.
            this.creditCardValidator.Value.UpdateValidation(null);
            this.navigationService.Value.GoBack();
        }

        /// <summary>
        /// Method to call when the review button is clicked/tapped.
        /// </summary>
        private async void OnReviewTapped()
        {
            // On the card tab a card number is needed before any network or validation check runs.
            if (this.SelectedTabIndex == 1 && string.IsNullOrEmpty(this.CreditCardViewModel.CardNumberMasked))
            {
                this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(this.ShowCreditCardDetailsRequiredMessage);
                return;
            }

            if (!await this.CanNavigateToReviewAsync())
            {
                return;
            }

            // A stored card that is not associated with the member must be replaced before review
            // can continue.
            if (this.SelectedTabIndex == 1 && !this.CreditCardViewModel.CreditCardUpdated &&
                this.currentDirectDebitDetails != null && this.currentDirectDebitDetails.CreditCard is { IsCardAssociatedWithPerson: false })
            {
                this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(this.ShowUpdateCreditCardMessage);
            }
            else if (this.SelectedTabIndex == 1 &&
                     this.CreditCardViewModel?.ValidatedCardToken == null &&
                     this.CreditCardViewModel?.CardId == null)
            {
                this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(this.ShowCreditCardValidationMessage);
            }
            else
            {
                PaymentDetails7 request = this.BuildDirectDebitRequest();
                this.navigationService.Value.NavigateTo(RouteConstants.DirectDebitReview, request);
            }
        }

        /// <summary>
        /// Builds the direct debit request model.
        /// </summary>
        /// <returns>The request model.</returns>
        private PaymentDetails7 BuildDirectDebitRequest()
        {
            // The gap end date is the next debit date plus the catch-up days; for example a debit
            // on the 10th with 6 catch-up days ends the gap on the 16th. A missing paid-to date is
            // passed on as null.
            PaymentDetails7 request = new PaymentDetails7()
            {
                NextDirectDebitPaymentDate = this.NextDebitDate.Value,
                PaymentFrequency = this.SelectedFrequency,
                PaymentFrequencyPrice = this.PaymentFrequencyPrice,
                CatchupPaymentPrice = this.catchUpAmount,
                CatchupPaymentDayGap = this.catchUpDays,
                CatchupPaymentGapStartDate = this.NextDebitDate.Value,
                CatchupPaymentGapEndDate =
                    this.NextDebitDate.Value.AddDays(this.catchUpDays),
                DatePaidTo = this.datePaidTo,
                HasDirectDebitSetup = this.HasDirectDebitSetup,
            };

            if (this.SelectedTabIndex == 0)
            {
                // Bank account requests use ConfigSource.Local and card requests use
                // ConfigSource.Remote to mark the payment method.
                request.PaymentMethod = ConfigSource.Local;
                request.AccountBankDetails = this.BankAccountViewModel.BankName;
                request.AccountNumber = this.BankAccountViewModel.AccountNumber;
                request.AccountBsb = this.BankAccountViewModel.BsbNumber;
                request.AccountName = this.BankAccountViewModel.AccountName;
            }
            else if (this.SelectedTabIndex == 1)
            {
                request.PaymentMethod = ConfigSource.Remote;
                request.CardExpiryDate = this.CreditCardViewModel.CardExpiry;
                request.CardType = this.CreditCardViewModel.CreditCardType;
                request.CardNumberMasked = this.CreditCardViewModel.CardNumberMasked;
                request.CardholderName = this.CreditCardViewModel.CardHolderName;
                request.ValidatedCardToken = this.CreditCardViewModel.ValidatedCardToken;
                request.PaymentCardId = this.CreditCardViewModel.CardId;
            }

            return request;
        }

        /// <summary>
        /// Recalculates the catch up payment for the selected next debit date.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task RecalculateCatchUpPaymentAsync()
        {
            // Without a network the run is skipped and the earlier catch-up values and flags stay
            // as they were.
            if (!await this.deviceService.Value.CheckNetworkAvailabilityWithErrorDialogAsync())
            {
                return;
            }

            // isReady is cleared before waiting on the lock, so review stays blocked while a run
            // is queued as well as while it runs.
            Interlocked.Increment(ref this.queuedCatchUpRuns);
            this.isReady = false;
            this.catchUpFailed = false;

            try
            {
                try
                {
                    // The lock is acquired inside the try, but the finally always releases it; if
                    // the wait itself throws, Release is still called.
                    await this.catchUpLock.WaitAsync();
                    this.isReady = false;

                    if (this.NextDebitDate.HasValue)
                    {
                        // The start date is the current direct debit payment date when one is
                        // known, otherwise the paid-to date, or DateTime.MinValue when that is
                        // missing too.
                        DateTime startDate =
                            this.currentPaymentDate.Date != DateTime.MinValue ? this.currentPaymentDate.Date : this.currentPaymentDetails.DatePaidTo.GetValueOrDefault();

                        CatchUpBalance calculation = await this.paymentService.Value
                            .GetCatchupPaymentCalculatorAsync(startDate, this.NextDebitDate.Value.Date);

                        // A null result turns off the catch-up section and resets the days and
                        // amount to zero; the texts keep their previous values.
                        this.IsCatchUpPaymentEnabled = calculation != null;
                        this.catchUpDays = calculation != null ? calculation.CatchUpDays : 0;
                        this.catchUpAmount = calculation != null ? Convert.ToDecimal(calculation.Amount) : decimal.Zero;

                        if (calculation != null)
                        {
                            this.UpdateCatchUpPaymentTexts();
                        }

                        this.analyticsService.Value.LogEvent(
                            this.HasDirectDebitSetup
                            ? StringTable.Text339
                            : StringTable.Text332);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    await this.HandleCatchUpFailureAsync(ex);
                }
            }
            finally
            {
                // isReady is set back once no other run is queued, even when this run failed, so the
                // next run or review attempt is not blocked.
                this.isReady = Interlocked.Decrement(ref this.queuedCatchUpRuns) == 0;
                this.catchUpLock.Release();
            }
        }

        /// <summary>
        /// Handles the exception thrown by the catch up calculation.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <returns>Task.</returns>
        private async Task HandleCatchUpFailureAsync(Exception ex)
        {
            // Failures are sorted by message text: the payment assistance reason code or an
            // unprocessable entity response means an account issue, and anything else is treated
            // as technical.
            bool isAccountIssue = ex.Message.Contains(PaymentAssistanceReasonCode) || ex.Message.Contains(UnprocessableEntityMessage);
            this.catchUpFailed = true;

            if (isAccountIssue)
            {
                await this.ShowAccountIssueDialogAsync(false);
            }
            else
            {
                await this.ShowTechnicalIssuesDialogAsync();
                // Only technical failures go to the exception logger; account issues are reported
                // through analytics alone.
                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }

            this.LogErrorEvent(
                this.HasDirectDebitSetup
                ? StringTable.Text340
                : StringTable.Text333,
                ex.Message);
        }

        /// <summary>
        /// Shows the pending payment dialog when there are pending payments and a catch up payment.
        /// </summary>
        /// <returns>Whether the dialog was shown.</returns>
        private async Task<bool> CheckPendingPaymentsAsync()
        {
            // Pending payments matter only when a catch-up payment is also due.
            if (this.pendingTransactions != null && this.pendingTransactions.Any() && this.IsCatchUpPaymentEnabled)
            {
                await this.ShowPendingPaymentDialogAsync();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Loads the frequency options for bank account and credit card.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task LoadFrequencyOptionsAsync()
        {
            try
            {
                try
                {
                    // The lock stops concurrent loads from overwriting bankAccountFrequencies
                    // while it is being fetched.
                    await this.loadLock.WaitAsync();
                    this.bankAccountFrequencies = await this.paymentService.Value.GetPaymentFrequencyDetailsAsync();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    await this.ShowTechnicalIssuesDialogAsync();
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                    this.LogErrorEvent(
                        this.HasDirectDebitSetup
                        ? StringTable.Text338
                        : StringTable.Text331,
                        ex.Message);
                }
            }
            finally
            {
                // The post-processing runs in finally, so it also runs after a failed or cancelled
                // load; a null result shows the technical issues dialog there.
                this.loadLock.Release();

                if (this.bankAccountFrequencies != null)
                {
                    List<ScheduledPaymentAmount> frequencies = this.bankAccountFrequencies.ToList();

                    // Insert unknown.
                    frequencies.Insert(
                        0,
                        new ScheduledPaymentAmount
                        { Amount = default(decimal), PaymentFrequency = PaymentFrequencyType.Unknown });

                    this.bankAccountFrequencies = frequencies.ToArray();
                    // The card list is the bank list without fortnightly, because cards do not
                    // support that frequency.
                    this.creditCardFrequencies = this.bankAccountFrequencies
                        .Where(x => x.PaymentFrequency != PaymentFrequencyType.Fortnightly).ToArray();
                    this.analyticsService.Value.LogEvent(
                        this.HasDirectDebitSetup
                        ? StringTable.Text337
                        : StringTable.Text330);
                }
                else
                {
                    await this.ShowTechnicalIssuesDialogAsync();
                    this.LogErrorEvent(
                        this.HasDirectDebitSetup
                        ? StringTable.Text338
                        : StringTable.Text331,
                        AppResources.NoFrequencyPaymentError);
                }
            }
        }

        /// <summary>
        /// Called when the next debit date has changed.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task OnNextDebitDateChangedAsync()
        {
            await this.UpdateCatchUpDetailsAsync(this.nextDebitDate);
        }

        /// <summary>
        /// Recalculates the catch up payment and checks pending payments.
        /// </summary>
        /// <param name="dueDate">Due date.</param>
        /// <returns>Task.</returns>
        private async Task UpdateCatchUpDetailsAsync(DateTime? dueDate)
        {
            if (!dueDate.HasValue)
            {
                return;
            }

            this.analyticsService.Value.LogEvent(
                this.HasDirectDebitSetup
                ? StringTable.Text343
                : StringTable.Text334);

            await this.RecalculateCatchUpPaymentAsync();

            // Pending payments are checked only when the user moves away from the initial date.
            if (dueDate != this.InitialDate)
            {
                await this.CheckPendingPaymentsAsync();
            }
        }

        /// <summary>
        /// Shows the pending payment dialog.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ShowPendingPaymentDialogAsync()
        {
            // Only one dialog shows at a time; a request while another is open is dropped, not
            // queued.
            if (this.isDialogShowing)
            {
                return;
            }

            this.isDialogShowing = true;
            this.analyticsService.Value.LogEvent(
                this.HasDirectDebitSetup
                ? StringTable.Text324
                : StringTable.Text326);

            // Choosing the second button takes the member to payment assistance; either way the
            // date is reset in the close callback.
            await this.userFeedbackService.Value.ShowMessage(
                AppResources.PendingPaymentDialogDescription,
                AppResources.PendingPaymentDialogTitle,
                AppResources.OkButton,
                AppResources.PaymentAssistanceMenuItem,
                this.OnPendingPaymentDialogClosed);
        }

        /// <summary>
        /// Shows the account issue dialog.
        /// </summary>
        /// <param name="isFrequencyMissing">Whether the frequencies are missing.</param>
        /// <returns>Task.</returns>
        private async Task ShowAccountIssueDialogAsync(bool isFrequencyMissing = false)
        {
            if (this.isDialogShowing)
            {
                return;
            }

            this.isDialogShowing = true;
            this.LogAccountIssueEvent(isFrequencyMissing, false);

            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(
                async () =>
                {
                    bool accepted = await this.userFeedbackService.Value.ShowMessage(
                        AppResources.AccountIssueBodyLabel,
                        AppResources.AccountIssueTitleLabel,
                        AppResources.MessageUsLabel,
                        AppResources.CancelButton,
                        null);

                    // The screen is left whatever the user answers, so the setup cannot continue
                    // after an account issue.
                    this.ClearValidationAndGoBack();

                    if (accepted)
                    {
                        this.LogAccountIssueEvent(isFrequencyMissing, true);
                        await this.NavigateToMessagingOrShowTechnicalIssuesAsync();
                    }

                    // The flag is cleared only after any navigation to messaging has finished.
                    this.isDialogShowing = false;
                });
        }

        /// <summary>
        /// Navigates to messaging when available, otherwise shows the technical issues dialog.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task NavigateToMessagingOrShowTechnicalIssuesAsync()
        {
            if (await this.messagingService.Value.IsFeatureOnAsync())
            {
                this.navigationService.Value.NavigateTo(RouteConstants.Messaging);
            }
            else
            {
                await this.userFeedbackService.Value.ShowTechnicalIssuesDialogAsync(null);
            }
        }

        /// <summary>
        /// Shows the unknown frequency dialog.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ShowUnknownFrequencyDialogAsync()
        {
            if (this.isDialogShowing)
            {
                return;
            }

            this.isDialogShowing = true;
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.DisplayUnknownFrequencyMessageAsync);
        }

        /// <summary>
        /// Displays the unknown frequency message.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task DisplayUnknownFrequencyMessageAsync()
        {
            await this.userFeedbackService.Value.ShowMessage(
                AppResources.UnknownFrequencyBodyLabel,
                AppResources.UnknownFrequencyTitleLabel,
                AppResources.OkButton,
                this.OnUnknownFrequencyDialogClosed);
        }

        /// <summary>
        /// Logs an account issue event.
        /// </summary>
        /// <param name="isFrequencyMissing">Whether the frequencies are missing.</param>
        /// <param name="isAccepted">Whether the user accepted the dialog.</param>
        private void LogAccountIssueEvent(bool isFrequencyMissing, bool isAccepted)
        {
            // Four analytics keys come from whether frequencies were missing and whether a direct
            // debit exists, each in a shown and an accepted variant.
            string key = isAccepted
                ? this.GetAccountIssueAcceptedKey(isFrequencyMissing)
                : this.GetAccountIssueShownKey(isFrequencyMissing);

            this.analyticsService.Value.LogEvent(key);
        }

        /// <summary>
        /// Gets the analytics key for an accepted account issue dialog.
        /// </summary>
        /// <param name="isFrequencyMissing">Whether the frequencies are missing.</param>
        /// <returns>Analytics key.</returns>
        private string GetAccountIssueAcceptedKey(bool isFrequencyMissing)
        {
            if (isFrequencyMissing)
            {
                return this.HasDirectDebitSetup
                    ? StringTable.Text270
                    : StringTable.Text268;
            }

            return this.HasDirectDebitSetup
                ? StringTable.Text266
                : StringTable.Text264;
        }

        /// <summary>
        /// Gets the analytics key for a shown account issue dialog.
        /// </summary>
        /// <param name="isFrequencyMissing">Whether the frequencies are missing.</param>
        /// <returns>Analytics key.</returns>
        private string GetAccountIssueShownKey(bool isFrequencyMissing)
        {
            if (isFrequencyMissing)
            {
                return this.HasDirectDebitSetup
                ? StringTable.Text269
                : StringTable.Text267;
            }

            return this.HasDirectDebitSetup
                ? StringTable.Text265
                : StringTable.Text263;
        }

        /// <summary>
        /// Shows the technical issues dialog.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task ShowTechnicalIssuesDialogAsync()
        {
            if (this.isDialogShowing)
            {
                return;
            }

            this.isDialogShowing = true;
            await this.userFeedbackService.Value.ShowTechnicalIssuesDialogAsync(this.OnTechnicalIssuesDialogClosed);
        }

        /// <summary>
        /// Logs an error event with its detail.
        /// </summary>
        /// <param name="eventKey">The event key.</param>
        /// <param name="detail">The error detail.</param>
        private void LogErrorEvent(string eventKey, string detail)
        {
            // Events with an empty key or empty detail are dropped without being logged.
            if (string.IsNullOrEmpty(eventKey) || string.IsNullOrEmpty(detail))
            {
                return;
            }

            this.analyticsService.Value.LogEvent(eventKey, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text014, detail),
            });
        }

        /// <summary>
        /// Updates the catch up payment texts.
        /// </summary>
        private void UpdateCatchUpPaymentTexts()
        {
            this.CatchUpPaymentHeaderText = string.Format(
                AppResources.PaymentCatchUpPaymentRequiredLabel,
                DecimalExtensions.ToClaimUnitText(this.catchUpAmount, UnitType.Dollar));
            this.CatchUpPaymentBodyText = string.Format(
                AppResources.PaymentManageDirectDebitRequiredBodyLabel,
                this.catchUpDays,
                this.dateFormatter.Value.FormatDate(this.datePaidTo.Value, DateFormat2.Iso));
        }

        /// <summary>
        /// Compares the frequency of an option with the selected frequency.
        /// </summary>
        /// <param name="option">The payment option.</param>
        /// <returns>A value indicating whether the selected frequency matches this option.</returns>
        private bool IsSelectedFrequency(ScheduledPaymentAmount option)
        {
            return option.PaymentFrequency == this.SelectedFrequency;
        }

        /// <summary>
        /// Shows the credit card details required message.
        /// </summary>
        private void ShowCreditCardDetailsRequiredMessage()
        {
            this.LogErrorEvent(
                this.HasDirectDebitSetup
                ? StringTable.Text353
                : StringTable.Text354,
                StringTable.Text313);

            this.userFeedbackService.Value.ShowMessage(
                AppResources.CreditCardDetailsRequiredDescriptionLabel,
                AppResources.CreditCardDetailsRequiredLabel);
        }

        /// <summary>
        /// Shows the message asking to update the credit card.
        /// </summary>
        private void ShowUpdateCreditCardMessage()
        {
            this.LogErrorEvent(StringTable.Text353, StringTable.Text312);

            this.userFeedbackService.Value.ShowMessage(
               AppResources.UpdateCreditCardAlertDescription,
               AppResources.UpdateCreditCardAlertTitle);
        }

        /// <summary>
        /// Shows the message asking to update the credit card when it is not validated.
        /// </summary>
        private void ShowCreditCardValidationMessage()
        {
            this.userFeedbackService.Value.ShowMessage(
               AppResources.UpdateCreditCardAlertDescription,
               AppResources.UpdateCreditCardAlertTitle);
        }

        /// <summary>
        /// Called when the pending payment dialog is closed.
        /// </summary>
        /// <param name="isOk">Whether the ok button was chosen.</param>
        private void OnPendingPaymentDialogClosed(bool isOk)
        {
            if (!isOk)
            {
                this.analyticsService.Value.LogEvent(this.HasDirectDebitSetup
                    ? StringTable.Text325
                    : StringTable.Text327);

                // The current screen is removed from the stack before payment assistance opens, so
                // going back from there does not return here.
                this.navigationService.Value.GoBack();
                this.navigationService.Value.NavigateTo(RouteConstants.PaymentAssistance);
            }

            // Resetting to InitialDate starts a new catch-up run only if the date actually
            // changes; the dialog flag is then cleared.
            this.NextDebitDate = this.InitialDate;
            this.isDialogShowing = false;
        }

        /// <summary>
        /// Called when the technical issues dialog is closed.
        /// </summary>
        private void OnTechnicalIssuesDialogClosed()
        {
            this.isDialogShowing = false;
        }

        /// <summary>
        /// Called when the unknown frequency dialog is closed.
        /// </summary>
        private void OnUnknownFrequencyDialogClosed()
        {
            this.isDialogShowing = false;
        }
    }
}
