/*
 * Android rating prompt built on RatingPromptManager. Whether the prompt may appear is decided by
 * asking the current activity, on the main thread, through IRatingEligibility. Showing it opens
 * the store URL read from configuration with a view intent. The launch is started from a
 * synchronous override without awaiting it, and the logger is handed along with the task.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public class AppStoreRatingService : RatingPromptManager
    {
        /// <summary>
        /// Resolved on first use inside ShowInAppRating, so configuration is only built when the
        /// rating screen is actually shown.
        /// </summary>
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<IExceptionLogger> logger;

        public AppStoreRatingService(
            Lazy<IConfigurationService> configurationService,
            Lazy<IStorageService> storageService,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<INavigationService> navigationService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IExceptionLogger> logger,
            Lazy<IDeviceService> deviceService,
            Lazy<IObvetraSurvey> obvetraSurvey)
            : base(storageService, userFeedbackService, navigationService, analyticsService, logger, deviceService, obvetraSurvey)
        {
            this.configurationService = configurationService;
            this.logger = logger;
        }

        protected override void ShowAppStoreRatingScreen()
        {
            // The base override returns void, so the async launch is passed to ObserveExceptions
            // with the logger instead of being awaited.
            TaskExtensions.ObserveExceptions(this.ShowInAppRating(), this.logger);
        }

        protected override async Task<bool> CanShowRatingScreenInternalAsync()
        {
            // Platform.CurrentActivity is read on the main thread. The result is true only when
            // that activity implements IRatingEligibility and its CanShowRating is true. A null
            // activity, or one without the interface, gives false.
            var canShow = await MainThread.InvokeOnMainThreadAsync(() =>
            {
                var ratingEligibility = Platform.CurrentActivity as IRatingEligibility;
                return ratingEligibility is { CanShowRating: true };
            });

            return canShow;
        }

        private async Task ShowInAppRating()
        {
            var androidAppStoreUrl = await this.configurationService.Value.GetStringAsync(
                Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys.AndroidAppStoreUrl);

            var uri = Android.Net.Uri.Parse(androidAppStoreUrl);
            var intent = new Intent(Intent.ActionView, uri);

            Context context = Platform.CurrentActivity;

            // With no current activity the store is not opened and nothing is reported.
            if (context != null)
            {
                context.StartActivity(intent);
            }
        }
    }
}
