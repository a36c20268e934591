/*
 * Decides when to ask the user for an app rating and runs the two-step dialog that follows.
 * ShowPreRatingDialogAsync optionally waits, asks ShouldShowRatingAsync for eligibility, then
 * shows a feedback question under an async lock. Eligibility combines the timestamp stored under
 * LastRatingUserFeedbackAsked, the app-updated flag and the platform check in
 * CanShowRatingScreenInternalAsync. Both eligibility methods read and write that timestamp. The
 * feedback answer leads either to a second rating alert, whose acceptance calls the platform's
 * ShowAppStoreRatingScreen, or to a survey form, and each choice logs an analytics event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Repositories.Persistance;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public abstract class RatingPromptManager : ClaimStatusService
    {
        /// <summary>
        /// IsRatingDueAsync treats a rating as due once the stored timestamp is older than this
        /// 21-day window.
        /// </summary>
        private static readonly TimeSpan HoldDuration = TimeSpan.FromDays(21);
        private readonly Lazy<IStorageService> persistManager;
        private readonly Lazy<IUserFeedbackService> alertDialogService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IDeviceService> applicationService;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IObvetraSurvey> ratingService;
        /// <summary>
        /// Serializes the feedback ShowMessage calls across concurrent invocations of
        /// ShowPreRatingDialogAsync.
        /// </summary>
        private readonly AsyncLock rateAppHelper = new AsyncLock();

        protected RatingPromptManager(
            Lazy<IStorageService> persistManager,
            Lazy<IUserFeedbackService> alertDialogService,
            Lazy<INavigationService> navigationService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IDeviceService> applicationService,
            Lazy<IObvetraSurvey> ratingService)
        {
            this.persistManager = persistManager;
            this.analyticsService = analyticsService;
            this.alertDialogService = alertDialogService;
            this.applicationService = applicationService;
            this.navigationService = navigationService;
            this.exceptionLogger = exceptionLogger;
            this.ratingService = ratingService;
        }

        public async Task ShowPreRatingDialogAsync(bool isInitRatingButton, CancellationToken cancellationToken)
        {
            if (isInitRatingButton)
            {
                // If the token is cancelled during this wait, Task.Delay throws instead of
                // reaching the return below.
                await Task
                .Delay(TimeSpan.FromMilliseconds(1500), cancellationToken);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // When this returns true it has already saved the current time, so a cancellation
            // after this point still counts as having asked.
            var shouldShowRating = await ShouldShowRatingAsync();

            if (cancellationToken.IsCancellationRequested || !shouldShowRating)
            {
                return;
            }

            using (await rateAppHelper.LockAsync())
            {
                // Checked again because the token may have been cancelled while waiting for the
                // lock.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                await alertDialogService.Value.ShowMessage(
                    AppResources.FeedbackAlertMessage,
                    AppResources.FeedbackAlertTitle,
                    AppResources.Yes,
                    AppResources.No,
                    OnFeedbackResponse);
            }
        }

        protected abstract void ShowAppStoreRatingScreen();

        protected abstract Task<bool> CanShowRatingScreenInternalAsync();

        protected async Task<bool> ShouldShowRatingAsync()
        {
            var shouldShowRating = false;
            // This is read before IsRatingDueAsync, which may seed the key when it is empty. On a
            // first run value stays null here, but isRatingDue is false, so the result is false.
            var value = await this.persistManager.Value.GetDateTimeAsync(KnownConstants.PersistenceKeys.LastRatingUserFeedbackAsked);
            var isRatingDue = await IsRatingDueAsync();
            if (isRatingDue)
            {
                if (value is null)
                {
                    shouldShowRating = true;
                }
                else
                {
                    // Both gates must pass, and an app update does not bypass this one. For
                    // example, if the user was asked 4 months ago, the rating is due after the
                    // 21-day window but is still refused here.
                    var sixMonthsFromNow = DateTime.UtcNow.AddMonths(-6);
                    if (sixMonthsFromNow > value)
                    {
                        shouldShowRating = true;
                    }
                }
            }

            if (shouldShowRating)
            {
                // The platform check runs only after the time gates pass.
                shouldShowRating = await CanShowRatingScreenInternalAsync();
            }

            if (shouldShowRating)
            {
                // Saving now restarts both the 21-day and the six-month windows.
                await this.persistManager.Value.SaveDateTimeAsync(KnownConstants.PersistenceKeys.LastRatingUserFeedbackAsked, DateTime.UtcNow);
            }

            return shouldShowRating;
        }

        private async Task<bool> IsRatingDueAsync()
        {
            var value = await persistManager.Value.GetDateTimeAsync(KnownConstants.PersistenceKeys.LastRatingUserFeedbackAsked);
            if (value is null)
            {
                // The first call only seeds the timestamp and returns false, so the earliest
                // prompt comes on a later call.
                await this.persistManager.Value.SaveDateTimeAsync(KnownConstants.PersistenceKeys.LastRatingUserFeedbackAsked, DateTime.UtcNow);
                return false;
            }

            var threestMonthsDayFromNow = DateTime.UtcNow - RatingPromptManager.HoldDuration;
            var hasAppUpdated = await this.applicationService.Value.HasAppUpdatedAsync();
            // The rating is due when the app was updated or when more than 21 days have passed
            // since the stored time.
            return hasAppUpdated || threestMonthsDayFromNow > value;
        }

        private async Task ShowRatingAlertAsync()
        {
            await alertDialogService.Value.ShowMessage(
                AppResources.RatingAlertMessage,
                AppResources.RatingAlertTitle,
                AppResources.RatingAlertPositiveButtonText,
                AppResources.RatingkAlertNegativeButtonText,
                OnRatingAlertResponse);
        }

        private void OnFeedbackResponse(bool wasAccepted)
        {
            if (wasAccepted)
            {
                analyticsService.Value.LogEvent(StringTable.Text259, null, false, false, null);
                // The callback is void, so the task is not awaited; it is handed to
                // ObserveExceptions with the exception logger.
                TaskExtensions.ObserveExceptions(ShowRatingAlertAsync(), exceptionLogger);
                return;
            }

            analyticsService.Value.LogEvent(StringTable.Text260, null, false, false, null);
            // A declined feedback question opens the survey form instead of the rating alert.
            TaskExtensions.ObserveExceptions(this.ratingService.Value.ShowFormAsync(true, null, this.ratingService.Value.GetValueForPageRating()), exceptionLogger);
        }

        private void OnRatingAlertResponse(bool wasAccepted)
        {
            if (wasAccepted)
            {
                analyticsService.Value.LogEvent(StringTable.Text261, null, false, false, null);
                // This is the only path that reaches the store rating screen.
                ShowAppStoreRatingScreen();
            }
            else
            {
                analyticsService.Value.LogEvent(StringTable.Text262, null, false, false, null);
            }
        }
    }
}
