/*
 * Backs a claim-failure screen. LoadClaimSummary takes the service title from a
 * ServiceResponseError and builds analytics context data marked with the fail dimension. One
 * command sends the user back to the claim page; the other reads the form's file name and URL from
 * configuration, passes them to the PDF viewer, and then logs an analytics event with the stored
 * service title. That title is set only by LoadClaimSummary, so it must run before the download
 * for the event to carry a title.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Analytics.ClaimsTracking;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class ClaimFormDownloadViewModel : MessengerViewModelBase
    {
        public const string ErrorLogEventName = "oshc.claim.error";

        /// <summary>
        /// Each dependency is wrapped in Lazy, so a service is resolved only when its Value is
        /// first read; for example, the configuration service is untouched until a download starts.
        /// </summary>
        private readonly Lazy<IPdfViewer> documentManager;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IConfigurationService> configurationManager;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private RelayCommand tryAgainCommand;
        private RelayCommand downloadFormCommand;
        /// <summary>
        /// LoadClaimSummary sets this and the download path reads it for its analytics event; it is
        /// null until LoadClaimSummary runs.
        /// </summary>
        private string serviceTitle;

        // Use for attach analytics dimension.
        private List<KeyValuePair<string, string>> analyticsContextData;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimFormDownloadViewModel"/> class.
        /// </summary>
        /// <param name="documentManager">PDF viewer.</param>
        /// <param name="navigationService">Navigation Service.</param>
        /// <param name="configurationManager">Configuration service.</param>
        /// <param name="analyticsService">Analytics service.</param>
        public ClaimFormDownloadViewModel(
            Lazy<IPdfViewer> documentManager,
            Lazy<INavigationService> navigationService,
            Lazy<IConfigurationService> configurationManager,
            Lazy<IAnalyticsService> analyticsService)
        {
            this.documentManager = documentManager;
            this.configurationManager = configurationManager;
            this.analyticsService = analyticsService;
            this.navigationService = navigationService;
        }

        /// <summary>
        /// Gets the TryAgain command.
        /// </summary>
        public RelayCommand TryAgainCommand
        {
            get
            {
                // The command is created on the first read and the same instance is returned after
                // that, so bindings always see one object.
                return this.tryAgainCommand ??= new RelayCommand(this.TryAgainCommandExecute);
            }
        }

        /// <summary>
        /// Gets the DownloadForm command.
        /// </summary>
        public RelayCommand DownloadFormCommand
        {
            get
            {
                return this.downloadFormCommand ??= new RelayCommand(this.DonwloadFormCommandExecute);
            }
        }

        /// <summary>
        /// Gets Analytics Context Data.
        /// </summary>
        public List<KeyValuePair<string, string>> AnalyticsContextData
        {
            get { return this.analyticsContextData; }
            private set { this.analyticsContextData = value; }
        }

        /// <summary>
        /// Loads the claim summary.
        /// </summary>
        /// <param name="parameter"> ServiceResponseError. </param>
        public void LoadClaimSummary(ServiceResponseError parameter)
        {
            this.serviceTitle = parameter.ServiceTitle;

            // Instance for attach analytics dimension.
            List<KeyValuePair<string, string>> tempContextData = default;
            // The membership category entries come first, and the service title and fail status
            // are appended after them, so the list holds the category entries plus two.
            tempContextData = this.analyticsService.Value.MembershipCategoryData();
            tempContextData.Add(new KeyValuePair<string, string>(StringTable.Text021, this.serviceTitle));
            tempContextData.Add(new KeyValuePair<string, string>(StringTable.Text085, AnalyticsDimensions.Fail));
            this.AnalyticsContextData = tempContextData;
        }

        private void TryAgainCommandExecute()
        {
            this.navigationService.Value.NavigateTo(NavigationConstants.OshcClaimPage);
        }

        private async Task DownloadFormExecuteAsync()
        {
            // Both configuration values are awaited in sequence before the null check, so the file
            // name is fetched even when no URL is configured.
            var fileName = await this.configurationManager.Value.GetStringAsync(ConfigurationKeys.OshcClaimFormFileName);
            var url = await this.configurationManager.Value.GetUriAsync(ConfigurationKeys.OshcClaimFormUrl);

            // When no URL is configured the command does nothing: nothing is downloaded or viewed,
            // and no analytics event is logged.
            if (url != null)
            {
                await this.documentManager.Value.DownloadAndViewPdfAsync(url, AppResources.ClaimFormDownloadFail, fileName);

                // The event is logged only after the download-and-view call completes. Unlike
                // AnalyticsContextData, it carries the service title but not the fail dimension.
                var tempContextData = this.analyticsService.Value.MembershipCategoryData();
                tempContextData.Add(new KeyValuePair<string, string>(StringTable.Text021, this.serviceTitle));

                this.analyticsService.Value.LogEvent(StringTable.Text087, tempContextData);
            }
        }

        /// <summary>
        /// RelayCommand takes a synchronous action, so this async void method links it to the
        /// awaitable download path.
        /// </summary>
        private async void DonwloadFormCommandExecute()
        {
            await this.DownloadFormExecuteAsync();
        }
    }
}
