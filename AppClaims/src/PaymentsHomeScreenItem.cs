/*
 * Builds and maintains the payments tile on the home screen and the outstanding-balance alert that
 * goes with it, and routes pay-now taps to the payments pages or to an explanatory dialog.
 * UpdateDetailsAsync runs on startup (via the base class) and again on every
 * HomeItemsChangedMessage. It hides the tile unless the payment feature is on and the member has
 * payment permission, then fills in the date and label for the payment option.
 * ApplyPaymentDetailsAsync then adds, refreshes or removes the arrears alert. Pay-now actions go
 * through ShowWaitAsync, which checks the feature again before NavigateToPaymentsAsync picks a
 * page or dialog.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using DroidSecurity = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.SecurityPermissions;

namespace App.Claims
{
    /// <summary>
    /// Gets the Payments Menu Item.
    /// </summary>
    public sealed class PaymentsHomeScreenItem : HomeScreenViewModelBase, AlertingItem
    {
        /// <summary>
        /// Analytics tracker that LogEvent forwards every event to.
        /// </summary>
        private readonly Lazy<IAnalyticsTracker> communicationsService;
        private readonly Lazy<IDateFormatter> dateTimeHelperService;
        private readonly Lazy<IExtendedDialogService> dialogViewModelService;
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        private readonly string primaryNavigationPath;
        /// <summary>
        /// Serialises PrimaryNavigationAction, so repeated taps wait for the running navigation
        /// attempt instead of starting overlapping ones.
        /// </summary>
        private readonly AsyncLockProvider navigationLock = new AsyncLockProvider();
        /// <summary>
        /// The tile itself, returned by HomeScreenItem. Its AttachedScreenItem is turned into the
        /// urgent pay-now card while the member is in arrears and reset otherwise.
        /// </summary>
        private readonly HomeScreenItem arrearsAlertItem = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            Title = AppResources.PaymentsMenuItemTitle,
            TileIcon = HomeScreenIcon.Payments,
            OrderSequence = HomeScreenOrder.Three,
            AttachedScreenItem = new HomeScreenItem(HomeScreenItemType.Standard),
        };

        /// <summary>
        /// Initial count of one, so only one UpdateDetailsAsync body runs at a time.
        /// </summary>
        private readonly SemaphoreSlim updateDetailsSemaphoreSlim = new SemaphoreSlim(1);
        private readonly Lazy<CoverMembershipService> paymentService;
        private readonly Lazy<IChatService> nawService;

        /// <summary>
        /// Null whenever the member is not in arrears; created once by AddAlertIfNeededAsync and
        /// reused for later updates.
        /// </summary>
        private HomeScreenItem outstandingBillAlert;
        /// <summary>
        /// Replaced on each UpdateDetailsAsync call; cancelling the previous one makes an older,
        /// still-running update give up.
        /// </summary>
        private CancellationTokenSource detailsCancellationTokenSource;

        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="PaymentsHomeScreenItem" /> class.
        /// </summary>
        /// <param name="membershipService">Membership service lazy resolver.</param>
        /// <param name="navigationService">Navigation service lazy reolver.</param>
        /// <param name="paymentService">Payment service lazy resolver.</param>
        /// <param name="dateTimeHelperService">Date formatter lazy resolver.</param>
        /// <param name="dialogViewModelService">Dialog service lazy resolver.</param>
        /// <param name="communicationsService">The analytics tracker lazy resolver.</param>
        /// <param name="sharedMessenger">Shared messenger lazy resolver.</param>
        /// <param name="loggingService">Logging service lazy resolver.</param>
        /// <param name="nawService">Chat service lazy resolver.</param>
        public PaymentsHomeScreenItem(
            Lazy<MembershipService> membershipService,
            Lazy<INavigationService> navigationService,
            Lazy<CoverMembershipService> paymentService,
            Lazy<IDateFormatter> dateTimeHelperService,
            Lazy<IExtendedDialogService> dialogViewModelService,
            Lazy<IAnalyticsTracker> communicationsService,
            Lazy<ISharedMessenger> sharedMessenger,
            Lazy<ILoggingService> loggingService,
            Lazy<IChatService> nawService)
              : base(
                  membershipService,
                  navigationService,
                  sharedMessenger,
                  loggingService)
        {
            this.paymentService = paymentService;
            this.dateTimeHelperService = dateTimeHelperService;
            this.dialogViewModelService = dialogViewModelService;
            this.communicationsService = communicationsService;
            this.sharedMessenger = sharedMessenger;
            this.nawService = nawService;
            // The message handler is registered before StartInitialization is called.
            this.RegisterMessages();
            this.StartInitialization();
        }

        /// <inheritdoc/>
        public override HomeScreenItem HomeScreenItem => this.arrearsAlertItem;

        /// <inheritdoc/>
        protected override string PrimaryNavigationPath => this.primaryNavigationPath;

        /// <inheritdoc/>
        public override async Task AddActionsIfNeededAsync()
        {
            // The base actions are added first; the checks below only fill sub actions that are
            // still empty.
            await base.AddActionsIfNeededAsync();

            // Assigning only when PrimarySubAction is null keeps repeated calls from replacing a
            // handler that is already set.
            if (this.HomeScreenItem.AttachedScreenItem is not null && this.HomeScreenItem.AttachedScreenItem.PrimarySubAction is null)
            {
                this.HomeScreenItem.AttachedScreenItem.PrimarySubAction = this.AlertActionPayNow;
            }

            // The alert may not exist yet; AddAlertIfNeededAsync calls back into this method after
            // creating it, so its action is set before it is added to Alerts.
            if (this.outstandingBillAlert is not null && this.outstandingBillAlert.PrimarySubAction is null)
            {
                this.outstandingBillAlert.PrimarySubAction = this.OutstandingBillPayNowPrimaryAction;
            }
        }

        /// <inheritdoc/>
        protected override async void PrimaryNavigationAction()
        {
            // ShowWaitAsync catches and logs its own exceptions, so nothing escapes this async
            // void method while the lock is held.
            using (await this.navigationLock.LockAsync())
            {
                // No error handling needed as this is handled by the method as a private function
                await this.ShowWaitAsync(false).ConfigureAwait(false);
            }
        }

        /// <inheritdoc/>
        protected override async Task UpdateDetailsAsync()
        {
            // Cancelling first means an earlier call that is still waiting on the semaphore, or
            // between awaits, stops rather than overwriting newer results.
            this.detailsCancellationTokenSource?.Cancel();
            this.detailsCancellationTokenSource = new CancellationTokenSource();

            var detailCancellationToken = this.detailsCancellationTokenSource.Token;
            var semaphoreEntered = false;

            try
            {
                // Waiting with the token lets a superseded call leave the queue with
                // OperationCanceledException without ever entering the semaphore.
                await this.updateDetailsSemaphoreSlim.WaitAsync(detailCancellationToken).ConfigureAwait(false);
                // The flag records that the semaphore was really acquired, so the finally block
                // releases it only in that case and never over-releases.
                semaphoreEntered = true;

                // The cancellation checks after each await discard results from a call that a
                // newer call has already replaced.
                detailCancellationToken.ThrowIfCancellationRequested();

                var hasPaymentPermission = this.LazyDataService.Value.Permissions.HasFlag(DroidSecurity.AccessPayment);

                if (!await this.paymentService.Value.IsPaymentFeatureOnAsync().ConfigureAwait(false) ||
                    !hasPaymentPermission)
                {
                    // If the feature is off or the member lacks the AccessPayment flag, the whole
                    // tile is hidden.
                    this.IsVisible = false;
                    return;
                }

                var outstandingBalance =
                    await this.paymentService.Value.GetCurrentPaymentDetailsAsync().ConfigureAwait(false);

                detailCancellationToken.ThrowIfCancellationRequested();

                if (outstandingBalance == null)
                {
                    this.IsVisible = false;
                    return;
                }

                DateTime? displayDate = null;
                string subText = null;

                var paymentOption = outstandingBalance.PaymentOption;
                // DirectDebit and AgentBranch get a date and a label. Any other option gets only
                // the generic subtitle, so SubText and SubValue below end up empty.
                switch (paymentOption)
                {
                    case PaymentOption.DirectDebit:
                        {
                            displayDate = this.CheckDirectDebitDateIsInFuture(outstandingBalance);

                            this.HomeScreenItem.Description = AppResources.PaymentsMenuManageItemSubtitle;

                            // The comparison is exact, time of day included. Example: paid to day
                            // 5 and next due day 12 at midnight gives displayDate day 12, so the
                            // active direct debit label is used. A fallback to the paid-to date
                            // gives the agent branch label.
                            var directDebitPaying = displayDate == outstandingBalance.NextPaymentDueDate;

                            subText =
                                directDebitPaying
                                    ? AppResources.PaymentsMenuItemLabelDirectDebitActive
                                    : AppResources.PaymentsMenuItemLabelAgentBranch;
                            break;
                        }

                    case PaymentOption.AgentBranch:
                        // Agent branch members are shown the date their cover is paid to, labelled
                        // as cover expiry.
                        displayDate = outstandingBalance.DatePaidTo;
                        this.HomeScreenItem.Description = AppResources.PaymentsMenuManageItemSubtitle;
                        subText = AppResources.MainScreenCoverExpiry;
                        break;

                    default:
                        this.HomeScreenItem.Description = AppResources.PaymentsMenuItemSubtitle;
                        break;
                }

                var dateFormat = displayDate.HasValue
                    ? this.dateTimeHelperService.Value.FormatDate(
                        displayDate.Value.Date,
                        DateFormat2.Numeric)
                    : null;

                // The label is shown only when a formatted date exists, and both texts fall back
                // to an empty string rather than null.
                this.HomeScreenItem.SubText = (string.IsNullOrWhiteSpace(dateFormat)
                                                   ? null
                                                   : subText) ?? string.Empty;

                this.HomeScreenItem.SubValue = dateFormat ?? string.Empty;

                // Arrears handling runs before the tile is made visible, so the tile appears with
                // its alert state already applied.
                await this.ApplyPaymentDetailsAsync(outstandingBalance).ConfigureAwait(false);

                detailCancellationToken.ThrowIfCancellationRequested();

                this.IsVisible = true;
            }
            catch (OperationCanceledException)
            {
                // Cancelling previous /payment operations is expected.
                // No logging required.
            }
            catch (Exception exception)
            {
                // Any other failure is logged, and the tile keeps whatever visibility it already
                // had.
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }
            finally
            {
                if (semaphoreEntered)
                {
                    // Released only by the call that acquired it, which lets the next queued
                    // update run.
                    this.updateDetailsSemaphoreSlim.Release();
                }
            }
        }

        /// <inheritdoc/>
        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();
            // Drops the HomeItemsChangedMessage registration made by RegisterMessages.
            this.sharedMessenger.Value.Unregister<HomeItemsChangedMessage>(this);
        }

        /// <summary>
        /// Updates the arrears state from the member's arrears flag, using the balance details only
        /// to word the message.
        /// </summary>
        private async Task ApplyPaymentDetailsAsync(PaymentDetails3 paymentPlan)
        {
            AccountBalance arrearsDetails = null;

            // A failed arrears lookup is logged and not rethrown. arrearsDetails stays null, so
            // the generic arrears message is used.
            try
            {
                arrearsDetails = await this.paymentService.Value.GetArrearsDetailsAsync(null).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }

            var datePaidTo = paymentPlan.DatePaidTo;

            // Compared with true because the flag is nullable; null is treated as not in arrears.
            if (this.LazyDataService.Value.IsInArrears == true)
            {
                await this.AddOutstandingBillIfNeededAsync(datePaidTo, arrearsDetails).ConfigureAwait(false);
            }
            else
            {
                if (this.HomeScreenItem.AttachedScreenItem is not null)
                {
                    // Clearing ItemType takes the attached card out of its urgent state.
                    this.HomeScreenItem.AttachedScreenItem.ItemType = null;
                }

                if (this.outstandingBillAlert is not null)
                {
                    this.Alerts.Remove(this.outstandingBillAlert);
                    // AlertInformation is cleared only if it still points to this alert, leaving
                    // any other alert that was assigned there untouched.
                    if (ReferenceEquals(this.HomeScreenItem.AlertInformation, this.outstandingBillAlert))
                    {
                        this.HomeScreenItem.AlertInformation = null;
                    }

                    this.outstandingBillAlert = null;
                }
            }
        }

        /// <summary>
        /// Picks one of three messages: the amount plus the paid-to date, the amount alone, or a
        /// generic arrears text when no amount is known.
        /// </summary>
        private async Task AddOutstandingBillIfNeededAsync(DateTime? datePaidTo, AccountBalance arrearsDetails)
        {
            var outstandingBalanceToday = arrearsDetails?.OutstandingAmountToday;

            string arrearsMessage;
            if (outstandingBalanceToday.HasValue)
            {
                // The amount today is formatted as a dollar currency string before it is placed
                // into the message.
                var arrearsValue = CurrencyExtensions.ToCurrencyForUnit(outstandingBalanceToday.Value, UnitType.Dollar);

                arrearsMessage = datePaidTo is null
                    ? string.Format(AppResources.ArrearsAlertBannerMessage, arrearsValue)
                    : string.Format(
                        AppResources.HomeScreenArrearsCoveredMessage,
                        arrearsValue,
                        this.dateTimeHelperService.Value.FormatDate(
                            datePaidTo.Value.Date,
                            DateFormat2.Numeric));
            }
            else
            {
                arrearsMessage = AppResources.PaymentInArrearsTileMessage;
            }

            if (this.HomeScreenItem.AttachedScreenItem is not null)
            {
                this.HomeScreenItem.AttachedScreenItem.Title = AppResources.OutstandingBalanceLabel;
                this.HomeScreenItem.AttachedScreenItem.Description = arrearsMessage;
                this.HomeScreenItem.AttachedScreenItem.SubText = AppResources.ArrearsCoveredPayNowLabel;
                this.HomeScreenItem.AttachedScreenItem.ItemType = HomeScreenItemType.Urgent;
                // Called after ItemType becomes urgent, so the attached card gets its pay-now
                // action if it has none.
                await this.AddActionsIfNeededAsync().ConfigureAwait(false);
            }

            await this.AddAlertIfNeededAsync(arrearsMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates the alert on the first arrears update and edits it in place afterwards. This
        /// keeps the same instance in Alerts and in AlertInformation.
        /// </summary>
        private async Task AddAlertIfNeededAsync(string arrearsMessage)
        {
            if (this.outstandingBillAlert == null)
            {
                // The fixed Id gives the alert the same identity every time it is recreated.
                this.outstandingBillAlert = new HomeScreenItem(HomeScreenItemType.Urgent)
                {
                    Id = new Guid("255D4FE8-6247-401A-9B2F-75FC433BA157"),
                    Title = AppResources.OutstandingBalanceLabel,
                    Description = arrearsMessage,
                    SubText = AppResources.ArrearsCoveredPayNowLabel,
                };

                await this.AddActionsIfNeededAsync().ConfigureAwait(false);

                // The alert is added only after AddActionsIfNeededAsync has set its
                // PrimarySubAction.
                this.Alerts.Add(this.outstandingBillAlert);
                this.HomeScreenItem.AlertInformation = this.outstandingBillAlert;
            }
            else
            {
                this.outstandingBillAlert.Title = AppResources.OutstandingBalanceLabel;
                this.outstandingBillAlert.Description = arrearsMessage;
                this.outstandingBillAlert.SubText = AppResources.ArrearsCoveredPayNowLabel;
            }
        }

        /// <summary>
        /// Chooses the date to show for a direct debit, or returns null if either date is missing.
        /// </summary>
        private DateTime? CheckDirectDebitDateIsInFuture(PaymentDetails3 paymentModel)
        {
            DateTime? scheduledPaymentDate = default(DateTime?);

            if (paymentModel.NextPaymentDueDate != null && paymentModel.DatePaidTo != null)
            {
                // A next due date later than the paid-to date is shown as a date only, without the
                // time.
                if (paymentModel.NextPaymentDueDate > paymentModel.DatePaidTo)
                {
                    scheduledPaymentDate = paymentModel.NextPaymentDueDate.Value.Date;
                }
                else if (paymentModel.NextPaymentDueDate < paymentModel.DatePaidTo)
                {
                    // Example: paid to day 20 and next due day 15. If today is day 10, day 15 is
                    // returned; if today is day 17, the paid-to day 20 is returned. These values
                    // keep their time of day.
                    var now = DateTime.Now.Date;

                    scheduledPaymentDate = now <= paymentModel.NextPaymentDueDate
                                               ? paymentModel.NextPaymentDueDate
                                               : paymentModel.DatePaidTo;
                }
                else
                {
                    // When both dates are equal, the paid-to date is returned without its time.
                    scheduledPaymentDate = paymentModel.DatePaidTo.Value.Date;
                }
            }

            return scheduledPaymentDate;
        }

        private void AlertActionPayNow()
        {
            // Started without awaiting; ShowWaitAsync logs its own failures. The alternate path
            // leads to the manage direct debit page.
            _ = this.ShowWaitAsync(true);
        }

        private void OutstandingBillPayNowPrimaryAction()
        {
            // The payment flow runs on the thread pool, so the two analytics events are logged
            // right away without waiting for it.
            Task.Run(this.PayNowOutstandingBillPrimaryActionAsync);

            this.LogEvent(
                AnalyticsEvents.PayNowTapped,
                new KeyValuePair<string, string>(AnalyticsEvents.SourceParameter, AnalyticsEvents.HomeScreenSource));
            this.LogEvent(AnalyticsEvents.BillingHubArrearsPayNow);
        }

        private async Task PayNowOutstandingBillPrimaryActionAsync()
        {
            await this.ShowWaitAsync(true);
        }

        private void LogEvent(string eventName, params KeyValuePair<string, string>[] parameters)
        {
            this.communicationsService.Value.LogEvent(eventName, parameters, false, false, null);
        }

        private void RegisterMessages()
        {
            // Every home items change triggers a background UpdateDetailsAsync; overlapping runs
            // are handled by its cancellation and semaphore.
            this.sharedMessenger.Value.Register<HomeItemsChangedMessage>(this, this.OnHomeItemsChangedMessageReceived);
        }

        private void OnHomeItemsChangedMessageReceived(object sender, HomeItemsChangedMessage args)
        {
            // Running on the thread pool keeps the message callback from waiting on network calls.
            Task.Run(this.UpdateDetailsInBackgroundAsync).ConfigureAwait(false);
        }

        private async Task UpdateDetailsInBackgroundAsync()
        {
            await this.UpdateDetailsAsync();
        }

        /// <summary>
        /// Fetches the payment details again at tap time instead of using what UpdateDetailsAsync
        /// loaded.
        /// </summary>
        private async Task NavigateToPaymentsAsync(bool useAlternatePath)
        {
            var outstandingBalance = await this.paymentService.Value.GetCurrentPaymentDetailsAsync().ConfigureAwait(false);

            if (outstandingBalance is null)
            {
                // No payment details at all gets the general technical issues dialog.
                await this.dialogViewModelService.Value.ShowTechnicalIssuesDialogAsync(null).ConfigureAwait(false);
                return;
            }

            // A missing paid-to date is treated as an account problem and gets the account issue
            // dialog.
            if (!outstandingBalance.DatePaidTo.HasValue)
            {
                await this.ShowTechnicalIssuesDialogAsync(true).ConfigureAwait(false);
                return;
            }

            if (outstandingBalance.PaymentOption == PaymentOption.DirectDebit)
            {
                // Direct debit members only reach a payments page when the service reports their
                // debit date as being in the future; otherwise the overdue payment dialog is
                // shown.
                if (await this.paymentService.Value.CheckUserDirectDebitDateIsInFutureAsync(false).ConfigureAwait(false))
                {
                    this.NavigateToPaymentsPage(useAlternatePath);
                }
                else
                {
                    await this.ShowTechnicalIssuesDialogAsync(false).ConfigureAwait(false);
                }

                return;
            }

            this.NavigateToPaymentsPage(useAlternatePath);
        }

        /// <summary>
        /// The cast needs the registered navigation service to be the concrete NavigationService,
        /// otherwise it throws InvalidCastException. The flag chooses the manage direct debit page
        /// over the general payments page.
        /// </summary>
        private void NavigateToPaymentsPage(bool useAlternatePath)
        {
            ((NavigationService)this.LazyNavigationService.Value).NavigateTo(
                useAlternatePath
                    ? HomePageNavigationPaths.PaymentManageDirectDebitFullPageLinkPath
                    : HomePageNavigationPaths.PaymentsFullPageLinkPath);
        }

        private async Task InitialiseAndLaunchWebDialogAsync()
        {
            // The chat-launched event is logged only when the launch reports success.
            if (await this.nawService.Value.InitialiseAndLaunchChatAsync(null).ConfigureAwait(false))
            {
                this.LogEvent(AnalyticsEvents.MessageUsChatLaunched);
            }
        }

        private async Task ShowWaitAsync(bool useAlternatePath)
        {
            try
            {
                // The wait indicator is dismissed before any navigation or dialog. If the feature
                // check throws, the wait indicator is still dismissed and the exception is logged.
                await this.dialogViewModelService.Value.ShowWaitAsync().ConfigureAwait(false);

                bool hasPaymentFeature;
                try
                {
                    // The feature is checked again at tap time, since it may have changed since
                    // the tile was last updated.
                    hasPaymentFeature = await this.paymentService.Value.IsPaymentFeatureOnAsync();
                }
                finally
                {
                    await this.dialogViewModelService.Value.DismissWaitAsync().ConfigureAwait(false);
                }

                if (hasPaymentFeature)
                {
                    await this.NavigateToPaymentsAsync(useAlternatePath).ConfigureAwait(false);
                }
                else
                {
                    // With the feature off, the general technical issues dialog is shown and no
                    // page is opened.
                    await this.dialogViewModelService.Value.ShowTechnicalIssuesDialogAsync(null).ConfigureAwait(false);
                }
            }
            catch (Exception exception)
            {
                // Catches failures from the whole flow, including navigation and dialogs, so
                // callers that discard the task lose nothing unlogged.
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(exception);
            }
        }

        /// <summary>
        /// The flag chooses between account issue and overdue payment wording; both offer a
        /// message-us button and a cancel button.
        /// </summary>
        private async Task ShowTechnicalIssuesDialogAsync(bool isAccountIssue = false)
        {
            var result =
                    await this.dialogViewModelService.Value
                    .ShowMessage(
                        isAccountIssue ? AppResources.AccountIssueBodyLabel : AppResources.OverduePaymentAlertBody,
                        isAccountIssue ? AppResources.AccountIssueTitleLabel : AppResources.OverduePaymentAlertMessage,
                        AppResources.MessageUsLabel,
                        AppResources.CancelButton,
                        null);

            // A true result starts chat and logs that message-us was tapped.
            if (result)
            {
                this.LogEvent(AnalyticsEvents.OverduePaymentMessageUsTapped);
                await this.InitialiseAndLaunchWebDialogAsync().ConfigureAwait(false);
            }

            // The dismissed event is logged in both cases, even after chat was launched.
            this.LogEvent(AnalyticsEvents.OverduePaymentAlertDismissed);
        }
    }
}
