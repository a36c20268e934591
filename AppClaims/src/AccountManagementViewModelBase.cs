/*
 * Abstract view-model base that ties UI commands to an account management flow. It starts an
 * account action behind a wait dialog, abandons the current action when the user goes back, and
 * forces an access token refresh after the app resumes. Services are held as Lazy values and
 * resolved on first use. Resume handling cancels any pending resume, takes a one-slot semaphore so
 * refreshes never overlap, waits two seconds, then refreshes. Both commands run async void
 * handlers that capture and rethrow exceptions.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.AccountManagement;

namespace App.Claims
{
    /// <summary>
    /// AccountManagementViewModelBase
    /// expands DeactivatableBase to include account management.
    /// </summary>
    public abstract class AccountManagementViewModelBase : DeactivatableBase
    {
        private readonly Lazy<IAccountManagementFlow> accountManagementFlow;
        private readonly Lazy<IExtendedDialogService> lazyDialogService;
        private readonly Lazy<ILoggingService> lazyLoggingService;
        private readonly Lazy<IAnalyticsTracker> lazyAnalyticsTracker;
        private CommunityToolkit.Mvvm.Input.RelayCommand? goBackCommand;
        private CommunityToolkit.Mvvm.Input.RelayCommand? appResumedCommand;
        /// <summary>
        /// Delay before the refresh; a newer resume within this window cancels the waiting one, so
        /// quick repeated resumes lead to one refresh.
        /// </summary>
        private readonly TimeSpan appResumedDelay = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Initial count 1 makes this a mutex, so only one resume refresh runs at a time.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// Source for the most recent resume; each resume cancels it and replaces it.
        /// </summary>
        private CancellationTokenSource? applicationResumeCancellationTokenSource;

        protected AccountManagementViewModelBase(
            Lazy<IAccountManagementFlow> accountManagementFlow,
            Lazy<IExtendedDialogService> lazyDialogService,
            Lazy<ILoggingService> lazyLoggingService,
            Lazy<IAnalyticsTracker> lazyAnalyticsTracker)
        {
            this.accountManagementFlow = accountManagementFlow;
            this.lazyDialogService = lazyDialogService;
            this.lazyLoggingService = lazyLoggingService;
            this.lazyAnalyticsTracker = lazyAnalyticsTracker;
        }

        /// <summary>
        /// AppResumedCommand.
        /// </summary>
        public CommunityToolkit.Mvvm.Input.RelayCommand AppResumedCommand => this.appResumedCommand ??= new CommunityToolkit.Mvvm.Input.RelayCommand(HandleApplicationResumedAsync);

        /// <summary>
        /// GoBackCommand.
        /// </summary>
        public CommunityToolkit.Mvvm.Input.RelayCommand GoBackCommand => this.goBackCommand ??= new CommunityToolkit.Mvvm.Input.RelayCommand(HandleGoBackAsync);

        /// <summary>
        /// Shows the wait modal, then starts the account management activity.
        /// If that fails, logs the error and shows a generic tech error modal.
        /// </summary>
        /// <param name="accountManageAction">
        /// accountManageAction.
        /// </param>
        /// <returns>
        /// Task.
        /// </returns>
        protected async Task HandleAccountManageActionAsync(AccountManageAction accountManageAction)
        {
            // The failure is recorded and acted on after the finally block, so the error dialog
            // only appears once the wait dialog is dismissed.
            var hasFailed = false;

            try
            {
                await this.lazyDialogService.Value.ShowWaitAsync();
                await this.accountManagementFlow.Value.StartAccountManagementActivityAsync(accountManageAction);
            }
            catch (Exception e)
            {
                hasFailed = true;
                await this.lazyLoggingService.Value.LogHandledExceptionAsync(e);
            }
            finally
            {
                // Runs on both success and failure, so the wait dialog is always dismissed.
                await this.lazyDialogService.Value.DismissWaitAsync();
            }

            if (hasFailed)
            {
                await this.lazyDialogService.Value.ShowTechnicalIssuesDialogAsync();
            }
            else
            {
                // Analytics are logged only when the activity started without an exception.
                LogAccountManagementActionStarted(accountManageAction);
            }
        }

        private async Task HandleAppResumed()
        {
            if (this.applicationResumeCancellationTokenSource != null)
            {
                // A pending resume still waiting on the semaphore or in the delay gets
                // OperationCanceledException and exits quietly.
                this.applicationResumeCancellationTokenSource.Cancel();
            }

            this.applicationResumeCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = this.applicationResumeCancellationTokenSource.Token;
            var isSemaphoreAcquired = false;

            try
            {
                // If cancelled while waiting, the flag stays false and finally does not release a
                // semaphore this call never took.
                await this.semaphoreSlim.WaitAsync(cancellationToken);
                isSemaphoreAcquired = true;

                cancellationToken.ThrowIfCancellationRequested();
                // Example: resumes at 0s and 1s. The second cancels the first during its delay,
                // the first releases the semaphore, and the second waits until 3s and refreshes
                // once.
                await Task.Delay(this.appResumedDelay, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                await this.accountManagementFlow.Value.ForceRefreshAccessTokenAsync(this.applicationResumeCancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // Continue
            }
            catch (Exception e)
            {
                // Other errors are logged, not rethrown, so the command handler normally sees no
                // exception.
                await this.lazyLoggingService.Value.LogHandledExceptionAsync(e);
            }
            finally
            {
                // Releasing without acquiring would raise the count above one and let two
                // refreshes run together.
                if (isSemaphoreAcquired)
                {
                    this.semaphoreSlim.Release();
                }
            }
        }

        private async Task AbandonAccountManagementActionAsync()
        {
            await this.accountManagementFlow.Value.AbandonAccountManagementActionAsync();
        }

        private void LogAccountManagementActionStarted(AccountManageAction accountManageAction)
        {
            // Empty means no event, so actions other than the three handled cases log nothing.
            string analyticsInfoEventName = string.Empty;

            switch (accountManageAction)
            {
                case AccountManageAction.UpdatePassword:
                    analyticsInfoEventName = AnalyticsEvents.INFO_SPR_MANAGE_ACCOUNT_FROM_PWD_P;
                    break;

                case AccountManageAction.UpdateEmail:
                    analyticsInfoEventName = AnalyticsEvents.INFO_SPR_MANAGE_ACCOUNT_FROM_EMAIL_P;
                    break;

                case AccountManageAction.UpdateMobile:
                    analyticsInfoEventName = AnalyticsEvents.INFO_SPR_MANAGE_ACCOUNT_FROM_MOBILE_P;
                    break;
            }

            if (string.IsNullOrEmpty(analyticsInfoEventName))
            {
                return;
            }

            this.lazyAnalyticsTracker.Value.LogEvent(analyticsInfoEventName);
        }

        [SuppressMessage("Semantics", "S1226:Method parameters and caught exceptions should not be reassigned", Justification = "Use pattern")]
        private async void HandleGoBackAsync()
        {
            // Async void has no task for a caller to observe. The exception is captured and
            // rethrown with its original stack trace, and it surfaces through the synchronization
            // context.
            ExceptionDispatchInfo? edi = null;

            try
            {
                await AbandonAccountManagementActionAsync();
            }
            catch (Exception exception)
            {
                edi = ExceptionDispatchInfo.Capture(exception);
            }

            if (edi != null)
            {
                edi.Throw();
            }
        }

        [SuppressMessage("Semantics", "S1226:Method parameters and caught exceptions should not be reassigned", Justification = "Use pattern")]
        private async void HandleApplicationResumedAsync()
        {
            // Same capture-and-rethrow pattern as HandleGoBackAsync. HandleAppResumed already logs
            // most errors, so little reaches this point.
            ExceptionDispatchInfo? edi = null;

            try
            {
                await HandleAppResumed();
            }
            catch (Exception exception)
            {
                edi = ExceptionDispatchInfo.Capture(exception);
            }

            if (edi != null)
            {
                edi.Throw();
            }
        }
    }
}
