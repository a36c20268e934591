using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// View Model for health share
    /// </summary>
    public sealed class ResultLinkViewModel : WebPageViewModel
    {
        /// <summary>
        /// Fragment Tag
        /// </summary>
        public const string ProductKey = "healthshare";
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IConfigurationService> configurationService;
        private RelayCommand<Uri> showResultCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ResultLinkViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="internalConfigService">internalConfigService.</param>
        /// <param name="logService">logService.</param>
        /// <param name="platformPageService">platformPageService.</param>
        /// <param name="pageService">Page service.</param>
        /// <param name="analyticsService">Analytics logging service.</param>
        public ResultLinkViewModel(
            Lazy<INavigationService> navigationService,
            Lazy<IConfigurationService> internalConfigService,
            Lazy<IExceptionLogger> logService,
            Lazy<IMainThreadDispatcher> platformPageService,
            Lazy<IUserFeedbackService> pageService,
            Lazy<IAnalyticsService> analyticsService)
            : base(platformPageService, logService, pageService, analyticsService)
        {
            this.navigationService = navigationService;

            this.configurationService = internalConfigService;

            // The address is fetched in the background so construction does not wait on
            // configuration; PageUrl stays null until the fetch completes and raises its change
            // notification.
            _ = Task.Run(this.FetchPageUrlAsync);
        }

        /// <summary>
        /// Gets command which sets result page
        /// </summary>
        public RelayCommand<Uri> ShowResultCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return this.showResultCommand ??= new RelayCommand<Uri>(this.ShowResult);
            }
        }

        /// <summary>
        /// Method to retrieve URL
        /// </summary>
        private async Task FetchPageUrlAsync()
        {
            // ConfigureAwait(true) resumes on the captured context, but under Task.Run there is
            // none, so the PageUrl setter may run on a pool thread.
            var url = await this.configurationService.Value.GetUriAsync(ConfigurationKeys.HealthShareUrl).ConfigureAwait(true);
            this.PageUrl = url;
        }

        /// <summary>
        /// Show Result method
        /// </summary>
        /// <param name="selectedItem">Selected result</param>
        private void ShowResult(Uri selectedItem)
        {
            // The selected result address is passed as the navigation parameter for the result
            // page.
            this.navigationService.Value.NavigateTo(StringTable3.Get(44574), selectedItem);
        }
    }
}
