/*
 * Base view model that runs account management actions through a lazily resolved service. Each
 * action is wrapped in a wait overlay. A failure is logged and shows a technical-issues dialog,
 * while success logs an analytics event. On app resume, a cancellable two-second wait precedes a
 * forced access-token refresh. Each new resume cancels the pending wait through the shared
 * token-source field, and a semaphore lets only one wait-and-refresh hold the delay at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Base ViewModel class for account management flow.
    /// </summary>
    public abstract class AccountActionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Pause after a resume before the token refresh; another resume inside this window cancels
        /// the pending refresh and starts a new wait.
        /// </summary>
        private readonly TimeSpan waitDelay = TimeSpan.FromSeconds(2);
        private readonly Lazy<IAccountManagementService> accountManagementServiceLazy;
        private readonly Lazy<IUserFeedbackService> overlayServiceLazy;
        private readonly Lazy<IExceptionLogger> exceptionLoggingServiceLazy;
        private readonly Lazy<IAnalyticsService> analyticsServiceLazy;
        /// <summary>
        /// Count of one serializes waits; a caller cancelled while queued throws before acquiring
        /// it, so it never reaches the Release.
        /// </summary>
        private readonly SemaphoreSlim delaySemaphore = new SemaphoreSlim(1);
        private RelayCommand goBackCommand;
        private RelayCommand appResumedCommand;
        /// <summary>
        /// Replaced on every resume and holds the most recent wait's token, which the next resume
        /// cancels.
        /// </summary>
        private CancellationTokenSource waitDelayCancellationTokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccountActionsViewModel" /> class.
        /// </summary>
        /// <param name="accountManagementServiceLazy">The account management service lazy.</param>
        /// <param name="overlayServiceLazy">The overlay service lazy.</param>
        /// <param name="exceptionLoggingServiceLazy">The exception logging service lazy</param>
        /// <param name="analyticsServiceLazy">The event tracker service lazy</param>
        protected AccountActionsViewModel(
            Lazy<IAccountManagementService> accountManagementServiceLazy,
            Lazy<IUserFeedbackService> overlayServiceLazy,
            Lazy<IExceptionLogger> exceptionLoggingServiceLazy,
            Lazy<IAnalyticsService> analyticsServiceLazy)
        {
            this.accountManagementServiceLazy = accountManagementServiceLazy;
            this.overlayServiceLazy = overlayServiceLazy;
            this.exceptionLoggingServiceLazy = exceptionLoggingServiceLazy;
            this.analyticsServiceLazy = analyticsServiceLazy;
        }

        /// <summary>
        /// Gets the go back command.
        /// </summary>
        /// <value>
        /// The go back command.
        /// </value>
        public RelayCommand GoBackCommand
            => this.goBackCommand ?? (this.goBackCommand = new RelayCommand(async () => await this.AbandonAccountManagementActionAsync()));

        /// <summary>
        /// Gets the app resumed command.
        /// </summary>
        /// <value>
        /// The app resumed command.
        /// </value>
        public RelayCommand AppResumedCommand
            => this.appResumedCommand ?? (this.appResumedCommand = new RelayCommand(async () => await WaitAndForceRefreshAccessTokenAsync(this.waitDelayCancellationTokenSource)));

        /// <summary>
        /// Launches the account management task asynchronous.
        /// </summary>
        /// <param name="accountManageAction">The account manager action.</param>
        /// <returns>
        /// Represents an asynchronous operation.
        /// </returns>
        protected async Task ExecuteAccountAction(AccountManageAction accountManageAction)
        {
            var isSuccessful = true;

            try
            {
                // Showing the overlay sits inside the try, so a failure here is logged and treated
                // like a failed action.
                await this.overlayServiceLazy.Value.ShowWaitAsync();
                await this.accountManagementServiceLazy.Value.StartAccountManagementActivityAsync(accountManageAction);
            }
            catch (Exception ex)
            {
                await this.exceptionLoggingServiceLazy.Value.LogHandledExceptionAsync(ex);
                isSuccessful = false;
            }
            finally
            {
                // Runs on both paths, so the overlay is dismissed before the dialog or analytics
                // step below.
                await this.overlayServiceLazy.Value.DismissWaitAsync();
            }

            // The dialog and tracking run outside the try, so exceptions from them reach the
            // caller instead of being logged here.
            if (!isSuccessful)
            {
                await this.overlayServiceLazy.Value.ShowTechnicalIssuesDialogAsync();
            }
            else
            {
                this.TrackAnalyticsData(accountManageAction);
            }
        }

        private async Task AbandonAccountManagementActionAsync()
        {
            await this.accountManagementServiceLazy.Value.AbandonAccountManagementActionAsync();
        }

        private async Task WaitAndForceRefreshAccessTokenAsync(CancellationTokenSource previousCancelTokenSource)
        {
            try
            {
                // Cancelling makes an earlier call throw from the semaphore wait or Task.Delay.
                // For example, resumes at 0s and 1s cancel the first wait, so only one refresh
                // runs, about 3s in.
                previousCancelTokenSource?.Cancel();
                this.waitDelayCancellationTokenSource = new CancellationTokenSource();
                var cancelToken = this.waitDelayCancellationTokenSource.Token;

                await this.delaySemaphore.WaitAsync(cancelToken);

                try
                {
                    // Checks on both sides of the delay catch a cancellation that arrives while
                    // the semaphore is being taken or just as the delay ends.
                    cancelToken.ThrowIfCancellationRequested();
                    await Task.Delay(this.waitDelay, cancelToken);
                    cancelToken.ThrowIfCancellationRequested();

                    await this.accountManagementServiceLazy.Value.ForceRefreshAccessTokenAsync(this.waitDelayCancellationTokenSource.Token);
                }
                finally
                {
                    // Reached only after the semaphore was acquired, so the count returns to one
                    // even when the delay or refresh throws.
                    this.delaySemaphore.Release();
                }
            }
            catch (OperationCanceledException)
            {
                // Do nothing here
            }
            catch (Exception ex)
            {
                // Other failures are logged and swallowed, since nothing awaits the command's
                // task.
                await this.exceptionLoggingServiceLazy.Value.LogHandledExceptionAsync(ex);
            }
        }

        private void TrackAnalyticsData(AccountManageAction accountManageAction)
        {
            // Stays empty for actions without a mapped event, which ends tracking early.
            var eventName = string.Empty;

            switch (accountManageAction)
            {
                case AccountManageAction.UpdateEmail:
                    eventName = StringTable.Text216;
                    break;
                case AccountManageAction.UpdateMobile:
                    eventName = StringTable.Text217;
                    break;
                case AccountManageAction.UpdatePassword:
                    eventName = StringTable.Text215;
                    break;
                // Any other action logs no analytics event.
                default:
                    break;
            }

            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }

            // The event is sent without extra properties.
            this.analyticsServiceLazy.Value.LogEvent(eventName, null);
        }
    }
}
