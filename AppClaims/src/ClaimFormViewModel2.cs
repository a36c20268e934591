/*
 * Backs a claim form screen: Initialize stores the service title and builds analytics context
 * data, TryAgain navigates to a route read from resources, and DownloadForm reads a form file name
 * and URI from remote configuration and opens the PDF. The four services arrive as Lazy wrappers,
 * so each is built only when first reached through Value. Initialize should run before
 * DownloadForm, because the download event reuses the stored service title, which is otherwise
 * null. Each command is built on first access of its property and reused afterwards.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    public sealed class ClaimFormViewModel2 : MessengerViewModel
    {
        public const string ErrorEventName = "oshc.claim.error";
        private readonly System.Lazy<CoverDetailsService> _coverDetailsService;
        private readonly System.Lazy<NavigationService> _navigationService;
        private readonly System.Lazy<IRemoteConfiguration> _remoteConfiguration;
        private readonly System.Lazy<IAnalyticsTracker> _analyticsTracker;
        private RelayCommand _tryAgainCommand;
        private RelayCommand _downloadFormCommand;
        private string _serviceTitle;
        private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> _analyticsContextData;

        public ClaimFormViewModel2(System.Lazy<CoverDetailsService> coverDetailsService,
            System.Lazy<NavigationService> navigationService,
            System.Lazy<IRemoteConfiguration> remoteConfiguration,
            System.Lazy<IAnalyticsTracker> analyticsTracker)
        {
            _coverDetailsService = coverDetailsService;
            _navigationService = navigationService;
            _analyticsTracker = analyticsTracker;
            _remoteConfiguration = remoteConfiguration;
        }

        public RelayCommand TryAgainCommand
        {
            get
            {
                // The command is built on first read, and later reads return the same instance, so
                // every binding shares one command.
                if ((_tryAgainCommand == null ? 0 : 1) == 0)
                {
                    _tryAgainCommand = new RelayCommand(TryAgain);
                }
                return _tryAgainCommand;
            }
        }

        public RelayCommand DownloadFormCommand
        {
            get
            {
                if ((_downloadFormCommand == null ? 0 : 1) == 0)
                {
                    _downloadFormCommand = new RelayCommand(DownloadForm);
                }
                return _downloadFormCommand;
            }
        }
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> AnalyticsContextData
        {
            get => _analyticsContextData;
            private set => _analyticsContextData = value;
        }

        /// <summary>
        /// Starts from the tracker's membership category list, adds a claim status and the service
        /// title, and exposes the result through AnalyticsContextData.
        /// </summary>
        public void Initialize(ClaimFormInput input)
        {
            // Kept because DownloadFormAsync adds this same title to its download event.
            _serviceTitle = input.ServiceTitle;
            var contextData = _analyticsTracker.Value.MembershipCategoryData();
            contextData.Add(new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.ClaimStatusKey,
                ResourceStrings.GetString(51480)));
            contextData.Add(new System.Collections.Generic.KeyValuePair<string, string>(AnalyticsEvents.ServiceTitleKey,
                _serviceTitle));
            AnalyticsContextData = contextData;
        }

        private void TryAgain()
        {
            _navigationService.Value.NavigateTo(ResourceStrings.GetString(51538));
        }

        private async System.Threading.Tasks.Task DownloadFormAsync()
        {
            // Both values come from remote configuration. The file name is passed on as read, and
            // only the URI decides whether anything happens.
            var fileName = await _remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.OshcClaimFormFileName);
            var formUri = await _remoteConfiguration.Value.GetUriAsync(ConfigurationKeys.OshcClaimFormUrl);

            // With no configured URI the method returns without downloading or logging anything.
            if ((formUri == null ? 0 : 1) != 0)
            {
                // The event below is logged only after this await completes. If the call throws,
                // no event is logged.
                await _coverDetailsService.Value.DownloadAndViewPdfAsync(formUri,
                    AppResources.ClaimFormDownloadFail, fileName);
                // A fresh category list is used here, so the event carries the service title but
                // not the claim status added in Initialize.
                var eventData = _analyticsTracker.Value.MembershipCategoryData();
                eventData.Add(new System.Collections.Generic.KeyValuePair<string, string>(
                    AnalyticsEvents.ServiceTitleKey, _serviceTitle));
                _analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimFormDownloadedEvent, eventData, false, false);
            }
        }

        /// <summary>
        /// RelayCommand takes a synchronous action, so this method is the command's entry point and
        /// runs the awaitable download work.
        /// </summary>
        private async void DownloadForm()
        {
            await DownloadFormAsync();
        }
    }
}
