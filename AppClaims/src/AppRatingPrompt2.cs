namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Prompts the user for feedback and an app store rating.
    /// </summary>
    public abstract class AppRatingPrompt2 : IConnectivityService
    {
        /// <summary>
        /// The minimum interval between rating prompts.
        /// </summary>
        private static readonly TimeSpan RatingInterval = TimeSpan.FromDays(21);
        private readonly System.Lazy<ISecureKeyStore> secureKeyStore;
        private readonly System.Lazy<IExtendedDialogService> alertMessageService;
        private readonly System.Lazy<NavigationService> originatorLocationService;
        private readonly System.Lazy<IAnalyticsTracker> analyticsService;
        private readonly System.Lazy<ILoggingService> loggingService;
        private readonly System.Lazy<IDeviceCapabilities> appVersionRepository;
        private readonly AsyncLockProvider lockProvider = new AsyncLockProvider();
        private readonly System.Lazy<ExtrasCatalogService> obvetraService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppRatingPrompt2" /> class.
        /// </summary>
        /// <param name="secureKeyStore">the secure key store.</param>
        /// <param name="alertMessageService">the alert message service.</param>
        /// <param name="originatorLocationService">the originator location service.</param>
        /// <param name="analyticsService">the analytics service.</param>
        /// <param name="loggingService">the logging service.</param>
        /// <param name="appVersionRepository">the application version repo.</param>
        /// <param name="obvetraService">the obvetra service.</param>
        protected AppRatingPrompt2(Lazy<ISecureKeyStore> secureKeyStore, Lazy<IExtendedDialogService> alertMessageService, Lazy<NavigationService> originatorLocationService, Lazy<IAnalyticsTracker> analyticsService, Lazy<ILoggingService> loggingService, Lazy<IDeviceCapabilities> appVersionRepository, Lazy<ExtrasCatalogService> obvetraService)
        {
            this.secureKeyStore = secureKeyStore;
            this.alertMessageService = alertMessageService;
            this.originatorLocationService = originatorLocationService;
            this.analyticsService = analyticsService;
            this.loggingService = loggingService;
            this.appVersionRepository = appVersionRepository;
            this.obvetraService = obvetraService;
        }

        /// <summary>
        /// Shows the pre rating dialog asynchronous.
        /// </summary>
        /// <param name="fromLifeStyle">if set to <c>true</c>, waits briefly before showing the prompt.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task ShowPreRatingDialogAsync(bool fromLifeStyle, CancellationToken cancellationToken)
        {
            if (fromLifeStyle)
            {
                // If the token is cancelled, Task.Delay throws instead of returning, so this
                // method faults rather than exiting quietly.
                await Task.Delay(TimeSpan.FromMilliseconds(1500), cancellationToken);
            }

            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            bool canShowRatingScreen = await this.ShouldShowRatingAsync();
            // The token is checked again because the caller may have cancelled while the stored
            // dates were being read.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            if (canShowRatingScreen)
            {
                // The lock stays held until the dialog call returns, so two concurrent callers
                // cannot stack feedback dialogs.
                using var loaderSuppressed = await this.lockProvider.LockAsync();

                // Waiting for the lock can take a while, so the token is checked again before any
                // UI is shown.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                await this.alertMessageService.Value.ShowMessage(AppResources.FeedbackAlertMessage, AppResources.FeedbackAlertTitle, AppResources.Yes, AppResources.No, this.OnFeedbackAnswered);
            }
        }

        /// <summary>
        /// Determines whether the rating prompt should be shown and records when it is.
        /// </summary>
        /// <returns>a bool.</returns>
        protected async Task<bool> ShouldShowRatingAsync()
        {
            bool showRatingScreen = false;
            // This date is read before IsRatingDueAsync runs, which may write its own date on the
            // first call.
            DateTime? lastRatingPromptDate = await this.secureKeyStore.Value.GetDateTimeAsync(ResourceStrings.GetString(60270));
            bool isRatingDue = await this.IsRatingDueAsync();
            if (isRatingDue)
            {
                // The six-month gap is counted from the last prompt actually shown. This date is
                // saved only when the prompt is approved. For example, a prompt shown on 1 March
                // blocks any other until after 1 September, even if the app updates in between.
                if (!lastRatingPromptDate.HasValue || DateTime.UtcNow.AddMonths(-6) > lastRatingPromptDate)
                {
                    showRatingScreen = true;
                }
            }

            if (showRatingScreen)
            {
                // The platform check runs only after both date gates pass, so it is skipped in the
                // common case.
                showRatingScreen = await this.CanShowRatingScreenInternalAsync();
            }

            // The prompt date is recorded before the dialog appears, and only when it will be
            // shown. A cancellation after this point still counts as a prompt.
            if (showRatingScreen)
            {
                await this.secureKeyStore.Value.SaveDateTimeAsync(ResourceStrings.GetString(60270), DateTime.UtcNow);
            }

            return showRatingScreen;
        }

        /// <summary>
        /// Determines whether the rating interval has elapsed or the app was updated.
        /// </summary>
        /// <returns>a bool.</returns>
        private async Task<bool> IsRatingDueAsync()
        {
            bool showRatingScreen = false;
            DateTime? sixMonthOldTestResultsLastDisplayedDate = await this.secureKeyStore.Value.GetDateTimeAsync(ResourceStrings.GetString(62647));
            // On the first check no date is stored yet. The current time is saved and false is
            // returned, so the prompt never appears on that first call. The 21-day interval starts
            // counting from here.
            if (sixMonthOldTestResultsLastDisplayedDate == null)
            {
                await this.secureKeyStore.Value.SaveDateTimeAsync(ResourceStrings.GetString(62647), DateTime.UtcNow);
                return false;
            }
            else
            {
                DateTime dateSixMonthsOld = DateTime.UtcNow - RatingInterval;
                bool isUpdated = await this.appVersionRepository.Value.HasAppUpdatedAsync();
                // The rating is due if the app has been updated or more than 21 days have passed
                // since the stored date. For example, a date stored on 1 January is due from 22
                // January. This stored date is never rewritten here once it is set.
                if (isUpdated || dateSixMonthsOld > sixMonthOldTestResultsLastDisplayedDate)
                {
                    showRatingScreen = true;
                }
            }

            return showRatingScreen;
        }

        /// <summary>
        /// Shows the rating alert.
        /// </summary>
        private async Task ShowRatingAlertAsync()
        {
            await this.alertMessageService.Value.ShowMessage(AppResources.RatingAlertMessage, AppResources.RatingAlertTitle, AppResources.RatingAlertPositiveButtonText, AppResources.RatingkAlertNegativeButtonText, this.OnRatingAnswered);
        }

        /// <summary>
        /// Feedback alert result.
        /// </summary>
        /// <param name="isYesClicked">if set to <c>true</c> [is yes clicked].</param>
        private void OnFeedbackAnswered(bool isYesClicked)
        {
            if (isYesClicked)
            {
                // The answer is logged before the follow-up is shown, so it is recorded even if
                // that step fails.
                this.analyticsService.Value.LogEvent(AnalyticsEvents.UserEnjoysApp);
                // The rating dialog is started without awaiting it, so this callback returns at
                // once. Any fault from it is logged through the logging service.
                TaskExtensions.ObserveFaultsWithLogging(this.ShowRatingAlertAsync(), this.loggingService);
            }
            else
            {
                this.analyticsService.Value.LogEvent(AnalyticsEvents.UserDoesNotEnjoyApp);
                // A "no" answer opens the Obvetra form instead of the store rating flow.
                TaskExtensions.ObserveFaultsWithLogging(this.obvetraService.Value.ShowFormAsync(true, null, this.obvetraService.Value.GetValueForPageRating()), this.loggingService);
            }
        }

        /// <summary>
        /// Rater rating result.
        /// </summary>
        /// <param name="isYesClicked">if set to <c>true</c> [is yes clicked].</param>
        private void OnRatingAnswered(bool isYesClicked)
        {
            if (isYesClicked)
            {
                this.analyticsService.Value.LogEvent(AnalyticsEvents.UserConfirmedRatingApp);
                this.ShowAppStoreRatingScreen();
            }
            else
            {
                this.analyticsService.Value.LogEvent(AnalyticsEvents.UserDeclinedRatingApp);
            }
        }

        /// <summary>
        /// Shows the store rating url.
        /// </summary>
        protected abstract void ShowAppStoreRatingScreen();

        /// <summary>
        /// Cans the show rating screen internally asynchronous.
        /// </summary>
        /// <returns>a bool.</returns>
        protected abstract Task<bool> CanShowRatingScreenInternalAsync();
    }
}
