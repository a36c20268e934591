using System;
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// Base view model for web pages
    /// </summary>
    public class WebPageViewModel : ViewModelBase
    {
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IUserFeedbackService> feedbackService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private Uri pageUrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebPageViewModel"/> class.
        /// </summary>
        /// <param name="platformPageService">platformPageService</param>
        /// <param name="log">Log file</param>
        /// <param name="pageService">pageService</param>
        /// <param name="analyticsService">analyticsService</param>
        protected WebPageViewModel(
            Lazy<IMainThreadDispatcher> platformPageService,
            Lazy<IExceptionLogger> log,
            Lazy<IUserFeedbackService> pageService,
            Lazy<IAnalyticsService> analyticsService)
        {
            this.exceptionLogger = log;
            this.mainThreadDispatcher = platformPageService;
            this.feedbackService = pageService;
            this.analyticsService = analyticsService;
        }

        /// <summary>
        /// Gets or sets the page URL property
        /// </summary>
        public Uri PageUrl
        {
            get
            {
                return this.pageUrl;
            }

            set
            {
                this.SetProperty(ref this.pageUrl, value, StringTable3.Get(45539));
            }
        }

        /// <summary>
        /// Gets a value indicating whether if webcontent is for a result page
        /// </summary>
        protected virtual bool IsResultPage => false;

        /// <summary>
        /// Reports a web view load failure.
        /// </summary>
        /// <param name="cloudError">CloudErrors</param>
        /// <param name="retryAction">Retry Action.</param>
        public void ReportLoadFailure(string cloudError, Action retryAction)
        {
#pragma warning disable CS4014
            // The dialog action is built up front but only runs after the early return below is
            // passed, so an empty error never shows a dialog.
            Action viewLoadFailedAction = async () =>
            {
                await this.feedbackService.Value.ShowMessage(AppResources.WebLoadingErrorMessage, AppResources.WebLoadingErrorTitle, AppResources.OkButton, retryAction).ConfigureAwait(true);
            };
#pragma warning restore CS4014

            // A null or empty error is treated as no failure: nothing is logged and no retry
            // dialog appears.
            if (string.IsNullOrEmpty(cloudError))
            {
                return;
            }

            // Wrapping the error text in an exception lets the handled-exception logger record it
            // alongside other failures.
            var exception = new Exception(cloudError);

            this.exceptionLogger.Value.LogHandledException(exception);

            // Result pages and the main page log failures under different event names, chosen by
            // IsResultPage.
            this.analyticsService.Value.LogEvent(this.IsResultPage ? StringTable.Text180 : StringTable.Text177, new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(StringTable.Text014, cloudError),
            });

            // The dialog is dispatched to the main thread because this method may be called from a
            // web view callback off the UI thread.
            this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(viewLoadFailedAction);
        }

        /// <summary>
        /// Track web page view.
        /// </summary>
        public void LogPageViewed()
        {
            // The view event name also depends on IsResultPage, so subclasses that override it are
            // counted separately.
            this.analyticsService.Value.LogEvent(this.IsResultPage ? StringTable.Text179 : StringTable.Text176);
        }

        /// <summary>
        /// Track web page dismiss.
        /// </summary>
        public void LogPageDismissed()
        {
            this.analyticsService.Value.LogEvent(StringTable.Text178);
        }
    }
}
