/*
 * Keeps the home screen's payments tile current and handles taps on it. UpdateDetailsAsync decides
 * whether the tile is shown, sets its subtitle, date label and date from the current payment
 * details, and adds, updates or removes an urgent arrears alert. It runs once on a thread-pool
 * task started from the constructor and again each time an AlertWrapper message arrives. A newer
 * run cancels the token of an older one, and a one-slot semaphore lets only one run change the
 * tile at a time. The primary navigation action, the attached item and the arrears alert all lead
 * to RunWithWaitDialogAsync, which checks the payment feature under a wait dialog and then
 * navigates or shows a dialog.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using CommunityToolkit.Mvvm.Messaging;

internal sealed class PaymentsMenuViewModel : HomeItemViewModelBase, IHomeViewModel
{
    /// <summary>
    /// The tile this view model owns. Its attached item starts empty and is filled in only while
    /// the member is in arrears; otherwise its ItemType is cleared.
    /// </summary>
    private readonly HomeScreenItem homeScreenItem = new HomeScreenItem(HomeScreenItemType.Standard)
    {
        Title = AppResources.PaymentsMenuItemTitle,
        Icon = ScreenKind.Offers,
        AttachedScreenItem = new HomeScreenItem(HomeScreenItemType.Standard),
    };

    private readonly Lazy<IPaymentService> paymentService;
    private readonly Lazy<IDateFormatter> dateFormatter;
    private readonly Lazy<IUserFeedbackService> userFeedbackService;
    private readonly Lazy<IAnalyticsService> analyticsService;
    private readonly Lazy<IMessagingService> messagingService;
    private readonly Lazy<IMessenger> messenger;
    /// <summary>
    /// The lock makes a second PrimaryNavigationAction wait until the first flow ends. The
    /// semaphore, with a count of 1, admits one UpdateDetailsAsync at a time.
    /// </summary>
    private readonly AsyncLock navigationLock = new();
    private readonly SemaphoreSlim updateSemaphore = new(1);
    /// <summary>
    /// The alert currently added to Alerts, or null when not in arrears. It is kept so later
    /// refreshes can update it in place and remove it by reference.
    /// </summary>
    private HomeScreenItem? arrearsAlert;
    /// <summary>
    /// Token source of the latest update run. Cancelling it stops an older run that is waiting on
    /// the semaphore or has reached the check after the feature call.
    /// </summary>
    private CancellationTokenSource? updateCancellation;
    private readonly string primaryNavigationPath;

    public PaymentsMenuViewModel(
        Lazy<IMembershipSession> membershipSession,
        Lazy<IBackstackNavigationService> navigationService,
        Lazy<IPaymentService> paymentService,
        Lazy<IDateFormatter> dateFormatter,
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMessagingService> messagingService,
        Lazy<IMessenger> messenger,
        Lazy<IExceptionLogger> exceptionLogger)
        : base(membershipSession, navigationService, messenger, exceptionLogger)
    {
        this.paymentService = paymentService;
        this.messagingService = messagingService;
        this.analyticsService = analyticsService;
        this.userFeedbackService = userFeedbackService;
        this.messenger = messenger;
        this.dateFormatter = dateFormatter;
        // All fields are assigned before this call because the background update it starts reads
        // them.
        this.RegisterMessages();
    }

    public override HomeScreenItem HomeScreenItem => this.homeScreenItem;

    protected override string PrimaryNavigationPath => this.primaryNavigationPath;

    public override async Task AddActionsIfNeededAsync()
    {
        await base.AddActionsIfNeededAsync();

        // Each handler is set only while it is still null, so the repeated calls from the arrears
        // refresh never replace a handler that is already set.
        if (this.HomeScreenItem.AttachedScreenItem is not null && this.HomeScreenItem.AttachedScreenItem.PrimarySubAction is null)
        {
            this.HomeScreenItem.AttachedScreenItem.PrimarySubAction = this.OnAttachedItemAction;
        }

        if (this.arrearsAlert is not null && this.arrearsAlert.PrimarySubAction is null)
        {
            this.arrearsAlert.PrimarySubAction = this.OnArrearsAlertAction;
        }
    }

    /// <summary>
    /// The false argument marks the tile as the source, which selects the non-alert navigation
    /// target in NavigateToPaymentsAsync. Failures are logged inside RunWithWaitDialogAsync, so
    /// none reach this async void method.
    /// </summary>
    protected override async void PrimaryNavigationAction()
    {
        using (await this.navigationLock.LockAsync())
        {
            await this.RunWithWaitDialogAsync(false).ConfigureAwait(false);
        }
    }

    protected override async Task UpdateDetailsAsync()
    {
        // An older run still queued on the semaphore sees its token cancelled and leaves through
        // the OperationCanceledException catch. A run already past the semaphore stops only at the
        // ThrowIfCancellationRequested check below.
        this.updateCancellation?.Cancel();
        this.updateCancellation = new CancellationTokenSource();
        var cancellationToken = this.updateCancellation.Token;
        // The finally block releases only when WaitAsync succeeded. A release after a cancelled
        // wait would raise the count to 2 and let two runs in together.
        bool semaphoreAcquired = false;

        try
        {
            await this.updateSemaphore.WaitAsync(cancellationToken);
            semaphoreAcquired = true;

            var hasPaymentAccess = this.lazyDataService.Value.Permissions.HasFlag(SecurityPermissions.AccessPayment);
            var isPaymentFeatureOn = await this.paymentService.Value.IsPaymentFeatureOnAsync();
            cancellationToken.ThrowIfCancellationRequested();

            // The tile is hidden when the feature is off or the permission flag is missing, and
            // also, below, when no payment details come back.
            if (!isPaymentFeatureOn || !hasPaymentAccess)
            {
                this.IsVisible = false;
                return;
            }

            var paymentDetails = await this.paymentService.Value.GetCurrentPaymentDetailsAsync();
            if (paymentDetails is null)
            {
                this.IsVisible = false;
                return;
            }

            DateTime? paymentDate;
            string? dateLabel;
            // Direct debit shows the date from GetNextPaymentDate. It uses the active label when
            // that date is the due date and the agent-branch label otherwise. For example, due 10
            // June and paid to 1 June gives the due date and the active label. Agent branch shows
            // the paid-to date as cover expiry. Any other option shows the plain subtitle and no
            // date.
            switch (paymentDetails.PaymentOption)
            {
                case PaymentOption.DirectDebit:
                    paymentDate = this.GetNextPaymentDate(paymentDetails);
                    this.HomeScreenItem.Description = AppResources.PaymentsMenuManageItemSubtitle;
                    dateLabel = paymentDate == paymentDetails.NextPaymentDueDate
                        ? AppResources.PaymentsMenuItemLabelDirectDebitActive
                        : AppResources.PaymentsMenuItemLabelAgentBranch;
                    break;
                case PaymentOption.AgentBranch:
                    paymentDate = paymentDetails.DatePaidTo;
                    this.HomeScreenItem.Description = AppResources.PaymentsMenuManageItemSubtitle;
                    dateLabel = AppResources.MainScreenCoverExpiry;
                    break;
                default:
                    this.HomeScreenItem.Description = AppResources.PaymentsMenuItemSubtitle;
                    paymentDate = null;
                    dateLabel = null;
                    break;
            }

            var formattedDate = paymentDate.HasValue
                ? this.dateFormatter.Value.FormatDate(paymentDate.Value.Date, DateFormat2.Iso)
                : null;

            // The label is shown only when the date formats to non-blank text, and both fields
            // fall back to an empty string. In the default case formattedDate is null, so SubText
            // and SubValue are both empty.
            this.HomeScreenItem.SubText = (string.IsNullOrWhiteSpace(formattedDate) ? null : dateLabel) ?? string.Empty;
            this.HomeScreenItem.SubValue = formattedDate ?? string.Empty;

            // The arrears state is set before the tile becomes visible, so it appears with its
            // alert already in place.
            await this.RefreshArrearsTileAsync(paymentDetails);
            this.IsVisible = true;
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception exception)
        {
            // Other failures are logged, and IsVisible keeps whatever value it had before this
            // run.
            await this.lazyTaskTracker.Value.LogHandledExceptionAsync(exception);
        }
        finally
        {
            if (semaphoreAcquired)
            {
                this.updateSemaphore.Release();
            }
        }
    }

    /// <summary>
    /// A failed balance fetch is logged and leaves arrearsDetails null, which selects the generic
    /// message. Whether the member is in arrears comes from the data service flag, not from this
    /// balance.
    /// </summary>
    private async Task RefreshArrearsTileAsync(PaymentDetails3 details)
    {
        AccountBalance? arrearsDetails = null;

        try
        {
            arrearsDetails = await this.paymentService.Value.GetArrearsDetailsAsync();
        }
        catch (Exception exception)
        {
            await this.lazyTaskTracker.Value.LogHandledExceptionAsync(exception);
        }

        var datePaidTo = details.DatePaidTo;
        var haveArrears = this.lazyDataService.Value.IsInArrears;
        // Only true counts as in arrears. False or null takes the clearing branch.
        if (haveArrears == true)
        {
            string message;
            var outstandingAmountToday = arrearsDetails?.OutstandingAmountToday;
            // An amount with no paid-to date uses the banner message with the amount. An amount
            // with a paid-to date uses the covered message with the amount and the formatted date.
            // No amount uses the fixed tile message.
            if (outstandingAmountToday.HasValue)
            {
                var outstandingAmountTodayString = DecimalExtensions.ToClaimUnitText(
                    outstandingAmountToday.Value,
                    Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UnitType.Dollar);
                if (!datePaidTo.HasValue)
                {
                    message = string.Format(
                        AppResources.ArrearsAlertBannerMessage,
                        outstandingAmountTodayString);
                }
                else
                {
                    message = string.Format(
                        AppResources.HomeScreenArrearsCoveredMessage,
                        outstandingAmountTodayString,
                        this.dateFormatter.Value.FormatDate(datePaidTo.Value.Date, DateFormat2.Iso));
                }
            }
            else
            {
                message = AppResources.PaymentInArrearsTileMessage;
            }

            if (this.HomeScreenItem.AttachedScreenItem is not null)
            {
                this.HomeScreenItem.AttachedScreenItem.Title = AppResources.OutstandingBalanceLabel;
                this.HomeScreenItem.AttachedScreenItem.Description = message;
                this.HomeScreenItem.AttachedScreenItem.SubText = AppResources.ArrearsCoveredPayNowLabel;
                // After the attached item is marked urgent, AddActionsIfNeededAsync gives it its
                // tap handler if it has none yet.
                this.HomeScreenItem.AttachedScreenItem.ItemType = HomeScreenItemType.Urgent;

                await this.AddActionsIfNeededAsync();
            }

            // The attached item and the alert carry the same message.
            await this.ShowArrearsAlertAsync(message);
        }
        else
        {
            if (this.HomeScreenItem.AttachedScreenItem is not null)
            {
                this.HomeScreenItem.AttachedScreenItem.ItemType = null;
            }

            if (this.arrearsAlert is not null)
            {
                // AlertInformation is cleared only while it still points at this alert, so an
                // alert set elsewhere is left alone.
                this.Alerts.Remove(this.arrearsAlert);
                if (ReferenceEquals(this.HomeScreenItem.AlertInformation, this.arrearsAlert))
                {
                    this.HomeScreenItem.AlertInformation = null;
                }

                this.arrearsAlert = null;
            }
        }
    }

    /// <summary>
    /// The alert is created once and updated in place on later refreshes, so repeated runs never
    /// add a duplicate to Alerts. Actions are attached after the field is assigned and before the
    /// alert is added, so it has its handler when it appears.
    /// </summary>
    private async Task ShowArrearsAlertAsync(string message)
    {
        if (this.arrearsAlert is null)
        {
            this.arrearsAlert = new HomeScreenItem(HomeScreenItemType.Urgent)
            {
                Id = new Guid(),
                Title = AppResources.OutstandingBalanceLabel,
                Description = message,
                SubText = AppResources.ArrearsCoveredPayNowLabel,
            };

            await this.AddActionsIfNeededAsync();
            this.Alerts.Add(this.arrearsAlert);
            this.HomeScreenItem.AlertInformation = this.arrearsAlert;
        }
        else
        {
            this.arrearsAlert.Title = AppResources.OutstandingBalanceLabel;
            this.arrearsAlert.Description = message;
            this.arrearsAlert.SubText = AppResources.ArrearsCoveredPayNowLabel;
        }
    }

    private void RegisterMessages()
    {
        this.messenger.Value.Register<AlertWrapper>(this, this.OnAlertReceived);
        // The task is discarded. UpdateDetailsAsync catches its own exceptions, so nothing
        // observes or rethrows them.
        _ = Task.Run(this.UpdateDetailsOnStartAsync).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns null unless both dates are present. A later due date wins. An earlier due date is
    /// used only while today, in local time, has not passed it; otherwise the paid-to date is used.
    /// For example, with due 10 June and paid to 20 June, today 8 June gives 10 June and today 12
    /// June gives 20 June. Equal dates give the paid-to date.
    /// </summary>
    private DateTime? GetNextPaymentDate(PaymentDetails3 details)
    {
        DateTime? result = null;

        if (details.NextPaymentDueDate.HasValue && details.DatePaidTo.HasValue)
        {
            if (details.NextPaymentDueDate > details.DatePaidTo)
            {
                result = details.NextPaymentDueDate.Value.Date;
            }
            else if (details.NextPaymentDueDate < details.DatePaidTo)
            {
                var today = DateTime.Now.Date;
                result = today <= details.NextPaymentDueDate ? details.NextPaymentDueDate : details.DatePaidTo;
            }
            else
            {
                result = details.DatePaidTo.Value.Date;
            }
        }

        return result;
    }

    /// <summary>
    /// isFromAlert only passes through to choose the navigation target. Every failure is logged
    /// here rather than rethrown, because callers discard the returned task.
    /// </summary>
    private async Task RunWithWaitDialogAsync(bool isFromAlert)
    {
        try
        {
            await this.userFeedbackService.Value.ShowWaitAsync();
            bool isPaymentFeatureOn;
            try
            {
                isPaymentFeatureOn = await this.paymentService.Value.IsPaymentFeatureOnAsync();
            }
            finally
            {
                // The wait dialog is dismissed before any navigation or dialog, so it never stays
                // over the next screen, and also when the feature check throws.
                await this.userFeedbackService.Value.DismissWaitAsync();
            }

            if (isPaymentFeatureOn)
            {
                await this.NavigateToPaymentsAsync(isFromAlert);
            }
            else
            {
                await this.userFeedbackService.Value.ShowTechnicalIssuesDialogAsync();
            }
        }
        catch (Exception exception)
        {
            await this.lazyTaskTracker.Value.LogHandledExceptionAsync(exception);
        }
    }

    /// <summary>
    /// The checks run in order. Missing details show the technical-issues dialog. A missing paid-to
    /// date shows the account-issue dialog. A direct debit whose date is not in the future shows
    /// the overdue dialog. Otherwise the app navigates to a target chosen by isFromAlert.
    /// </summary>
    private async Task NavigateToPaymentsAsync(bool isFromAlert)
    {
        var paymentDetails = await this.paymentService.Value.GetCurrentPaymentDetailsAsync();
        if (paymentDetails is null)
        {
            await this.userFeedbackService.Value.ShowTechnicalIssuesDialogAsync();
            return;
        }

        if (!paymentDetails.DatePaidTo.HasValue)
        {
            await this.ShowAccountIssueAsync(true);
            return;
        }

        if (paymentDetails.PaymentOption == PaymentOption.DirectDebit)
        {
            var isDirectDebitDateInFuture = await this.paymentService.Value.CheckUserDirectDebitDateIsInFutureAsync(false);
            if (!isDirectDebitDateInFuture)
            {
                await this.ShowAccountIssueAsync(false);
                return;
            }
        }

        this.lazyNavigation.Value.NavigateTo(isFromAlert ? StringTable3.Get(50368) : StringTable3.Get(50629));
    }

    /// <summary>
    /// True picks the account-issue texts and false the overdue-payment texts. The positive button
    /// opens messaging. The second event is logged whichever button is pressed, and the first only
    /// on the positive one.
    /// </summary>
    private async Task ShowAccountIssueAsync(bool isAccountIssue = false)
    {
        var messageUs = await this.userFeedbackService.Value.ShowConfirmDialogAsync(
            subtitle: isAccountIssue ? AppResources.AccountIssueBodyLabel : AppResources.OverduePaymentAlertBody,
            title: isAccountIssue ? AppResources.AccountIssueTitleLabel : AppResources.OverduePaymentAlertMessage,
            positiveButton: AppResources.MessageUsLabel,
            negativeButton: AppResources.CancelButton);

        if (messageUs)
        {
            this.LogEvent(StringTable.Text371, Array.Empty<KeyValuePair<string, string>>());
            await this.OpenMessagingAsync();
        }

        this.LogEvent(StringTable.Text370, Array.Empty<KeyValuePair<string, string>>());
    }

    /// <summary>
    /// Navigates to messaging only when that feature is on; otherwise the technical-issues dialog
    /// is shown.
    /// </summary>
    private async Task OpenMessagingAsync()
    {
        if (await this.messagingService.Value.IsFeatureOnAsync())
        {
            this.lazyNavigation.Value.NavigateTo(StringTable3.Get(50200));

            this.LogEvent(
                StringTable.Text365,
                Array.Empty<KeyValuePair<string, string>>());
        }
        else
        {
            await this.userFeedbackService.Value.ShowTechnicalIssuesDialogAsync();
        }
    }

    /// <summary>
    /// The message content is ignored, and each message starts a full refresh. When messages arrive
    /// quickly, each new run cancels the one before it.
    /// </summary>
    private void OnAlertReceived(object recipient, AlertWrapper message)
    {
        _ = Task.Run(this.UpdateDetailsOnMessageAsync).ConfigureAwait(false);
    }

    private void LogEvent(string eventName, params KeyValuePair<string, string>[] properties)
    {
        this.analyticsService.Value.LogEvent(eventName, properties);
    }

    private void OnAttachedItemAction()
    {
        // Calls the flow directly, without Task.Run or the navigation lock, and passes true so it
        // uses the same target as the alert.
        _ = this.RunWithWaitDialogAsync(true);
    }

    private void OnArrearsAlertAction()
    {
        // Navigation starts on the thread pool, and both analytics events are logged at once
        // without waiting for it to finish.
        _ = Task.Run(this.NavigateFromAlertAsync);

        this.LogEvent(
            StringTable.Text061,
            new KeyValuePair<string, string>(StringTable.Text062, StringTable.Text063));

        this.LogEvent(StringTable.Text069, Array.Empty<KeyValuePair<string, string>>());
    }

    private async Task NavigateFromAlertAsync()
    {
        await this.RunWithWaitDialogAsync(true);
    }

    /// <summary>
    /// Both wrappers only await UpdateDetailsAsync, giving Task.Run a Func&lt;Task&gt; for the
    /// start-up and message-triggered refreshes.
    /// </summary>
    private async Task UpdateDetailsOnStartAsync()
    {
        await this.UpdateDetailsAsync();
    }

    private async Task UpdateDetailsOnMessageAsync()
    {
        await this.UpdateDetailsAsync();
    }
}
