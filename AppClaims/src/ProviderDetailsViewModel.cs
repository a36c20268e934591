/*
 * View model for one provider's details screen. Assigning ProviderParameter stores the practice
 * name and the serialized search criteria, broadcasts the name through the messenger, and starts a
 * background lookup of travel time that fills Duration. Commands send user actions to the device,
 * map, PDF, navigation and browser services, most of them logging an analytics event first. The
 * medical certificate and partnership page addresses come from the configuration service, and
 * partnership URIs are kept in fields once fetched. Every dependency is wrapped in Lazy, so no
 * service is resolved until its Value is first read.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    /// <summary>
    /// Sealed view model whose state is driven entirely by ProviderParameter; nothing else in the
    /// class sets the provider.
    /// </summary>
    public sealed class ProviderDetailsViewModel : MessengerViewModelBase
    {
        /// <summary>
        /// Storage key holding the practice name of the provider most recently assigned.
        /// </summary>
        public const string ProviderDetailsKey = "provider.details";

        /// <summary>
        /// Storage key holding the JSON form of the full ProviderSearchCriteria, written with
        /// Newtonsoft.Json.
        /// </summary>
        public const string ProviderNavigationDataKey = "provider.navigation.data";

        private readonly System.Lazy<IMembershipSession> _membershipSession;

        private readonly System.Lazy<IDeviceService> _deviceService;

        private readonly System.Lazy<IUserFeedbackService> _userFeedbackService;

        private readonly System.Lazy<IGoogleDirectionsApi> _directionsApi;

        private readonly System.Lazy<IMapNavigator> _mapNavigator;

        private readonly System.Lazy<IPdfViewer> _pdfViewer;

        private readonly System.Lazy<IStorageService> _storageService;

        private readonly System.Lazy<IConfigurationService> _configurationService;

        private readonly System.Lazy<INavigationService> _navigationService;

        private readonly System.Lazy<IExceptionLogger> _exceptionLogger;

        private readonly System.Lazy<IAnalyticsService> _analyticsService;

        private readonly System.Lazy<IMainThreadDispatcher> _mainThreadDispatcher;

        private readonly System.Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> _messenger;

        /// <summary>
        /// Backing field for ProviderParameter; the commands read the practice from it at execution
        /// time, not at binding time.
        /// </summary>
        private ProviderSearchCriteria _providerParameter;

        private RelayCommand _backCommand;

        private RelayCommand _callProviderCommand;

        private RelayCommand _navigateCommand;

        private RelayCommand _downloadMedicalCertificatePdfCommand;

        private RelayCommand _showWebPageCommand;

        private RelayCommand _showPartnershipInfoCommand;

        /// <summary>
        /// Formatted travel time shown on screen; stays empty when no route can be computed.
        /// </summary>
        private string _duration;

        /// <summary>
        /// Caches whichever Members First page was fetched first for this instance, because the
        /// configuration key chosen depends on the provider type at that moment.
        /// </summary>
        private Uri _oshcWebsiteUri;

        /// <summary>
        /// Cached partnership page URIs; a null result from configuration is not cached, so the
        /// next request fetches again.
        /// </summary>
        private Uri _platinumPartnershipUri;

        private Uri _opticalPartnershipUri;

        private Uri _ultimatePartnershipUri;

        public ProviderDetailsViewModel(
                System.Lazy<IMembershipSession> membershipSession,
                System.Lazy<IDeviceService> deviceService,
                System.Lazy<IUserFeedbackService> userFeedbackService,
                System.Lazy<IGoogleDirectionsApi> directionsApi,
                System.Lazy<IMapNavigator> mapNavigator,
                System.Lazy<IPdfViewer> pdfViewer,
                System.Lazy<IStorageService> storageService,
                System.Lazy<IConfigurationService> configurationService,
                System.Lazy<INavigationService> navigationService,
                System.Lazy<IExceptionLogger> exceptionLogger,
                System.Lazy<IAnalyticsService> analyticsService,
                System.Lazy<IMainThreadDispatcher> mainThreadDispatcher,
                System.Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> messenger)
        {
            _membershipSession = membershipSession;

            _deviceService = deviceService;

            _userFeedbackService = userFeedbackService;

            _directionsApi = directionsApi;

            _mapNavigator = mapNavigator;

            _pdfViewer = pdfViewer;

            _storageService = storageService;

            _configurationService = configurationService;

            _navigationService = navigationService;

            _exceptionLogger = exceptionLogger;

            _analyticsService = analyticsService;

            _mainThreadDispatcher = mainThreadDispatcher;

            _messenger = messenger;
        }

        /// <summary>
        /// Read from the session on every access rather than copied at construction.
        /// </summary>
        public bool IsOshcMember => _membershipSession.Value.IsOshcMember;

        public string Duration
        {
            get => _duration;

            set => SetProperty(ref _duration, value);
        }

        public string FindAProviderTitle => AppResources.MainMenuProviderTitle;

        public ProviderSearchCriteria ProviderParameter
        {
            get => _providerParameter;

            set
            {
                // SetProperty returns true only when the value actually changes, so assigning the
                // same criteria again skips the storage writes, the message and the duration
                // reload.
                if (SetProperty(ref _providerParameter, value))
                {
                    _storageService.Value.SaveStringAsync(ProviderDetailsKey, ProviderParameter.Practice.Name);
                    // Stores the serialized criteria alongside the name so the full provider
                    // selection is kept under its own key.
                    _storageService.Value.SaveStringAsync(ProviderNavigationDataKey, JsonConvert.SerializeObject(value));
                    // Other recipients get the practice name wrapped in a TextWrapper whose sender
                    // is this view model.
                    CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Send(_messenger.Value, new TextWrapper(this, ProviderParameter.Practice.Name));
                    // The duration lookup runs on the thread pool and is not awaited, so the
                    // setter returns immediately; LoadDurationAsync marshals its own UI updates
                    // back to the main thread.
                    _ = Task.Run(LoadDurationAsync);
                }
            }
        }

        /// <summary>
        /// Each command is created on first access and reused afterwards through the
        /// null-coalescing assignment.
        /// </summary>
        public RelayCommand BackCommand => _backCommand ??= new RelayCommand(GoBack);

        public RelayCommand CallProviderCommand => _callProviderCommand ??= new RelayCommand(CallProvider);

        public RelayCommand NavigateCommand => _navigateCommand ??= new RelayCommand(NavigateToProvider);

        public RelayCommand DownloadMedicalCertificatePdfCommand => _downloadMedicalCertificatePdfCommand ??= new RelayCommand(DownloadMedicalCertificatePdf);

        public RelayCommand ShowWebPageCommand => _showWebPageCommand ??= new RelayCommand(OpenProviderWebsite);

        public RelayCommand ShowPartnershipInfoCommand => _showPartnershipInfoCommand ??= new RelayCommand(ShowPartnershipInfo);

        private void OpenProviderWebsite()
        {
            _analyticsService.Value.LogEvent(StringTable.Text167);
            // UriBuilder tolerates a web address stored without a scheme by defaulting to http, so
            // bare host names still open.
            _deviceService.Value.ShowWebPage(new UriBuilder(ProviderParameter.Practice.Web).Uri);
        }

        private async Task DownloadMedicalCertificateAsync()
        {
            // Both the display name and the address are read from configuration; the name is
            // passed to the viewer with the localized error text used when the download fails.
            var certificateName = await _configurationService.Value.GetStringAsync(ConfigurationKeys.OshcMedicalCertificateName);
            var certificateUri = await _configurationService.Value.GetUriAsync(ConfigurationKeys.OshcMedicalCertificateUrl);

            // With no configured address the command silently does nothing.
            if (certificateUri != null)
            {
                await _pdfViewer.Value.DownloadAndViewPdfAsync(certificateUri, AppResources.FindAProviderDownloadMedicalCertificateError, certificateName);
            }
        }

        private void CallProvider()
        {
            _analyticsService.Value.LogEvent(StringTable.Text166);
            _deviceService.Value.MakeACall(ProviderParameter.Practice.PhoneNumber);
        }

        private void NavigateToProvider()
        {
            _analyticsService.Value.LogEvent(StringTable.Text168);

            // Navigation is attempted only when the device reports a usable map capability;
            // otherwise a localized error dialog is shown instead.
            if (_mapNavigator.Value.CheckMapNavigationCapability())
            {
                _mapNavigator.Value.NavigateTo(ProviderParameter.Practice.Address);
            }
            else
            {
                _userFeedbackService.Value.ShowError(AppResources.NoNavigationCapabilityError, AppResources.ErrorDialogTitle, AppResources.OkButton, null);
            }
        }

        /// <summary>
        /// Returns to the previous page through the navigation service.
        /// </summary>
        private void GoBack() => _navigationService.Value.GoBack();

        private async Task LoadDurationAsync()
        {
            // Duration is cleared first so a travel time computed for a previously assigned
            // provider is not left on screen while the new one loads; the update goes through the
            // dispatcher because this method runs on a background thread.
            await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => Duration = string.Empty);
            // The lookup needs both the user's current location and the practice location, and
            // runs only when the criteria mark the search as located in Australia; in every other
            // case Duration remains empty.
            if (ProviderParameter != null && ProviderParameter.Practice != null && ProviderParameter.Practice.Location != null && ProviderParameter.CurrentLocation != null && ProviderParameter.IsLocatedInAustralia)
            {
                try
                {
                    // The maps API key is read from configuration on each lookup and passed
                    // straight to the directions request.
                    var googleMapConfigKey = await _configurationService.Value.GetStringAsync(ConfigurationKeys.GoogleMapsAPIKey);
                    var directions = await _directionsApi.Value.GetDistanceInfoAsync(ProviderParameter.CurrentLocation.Latitude, ProviderParameter.CurrentLocation.Longitude, ProviderParameter.Practice.Location.Latitude, ProviderParameter.Practice.Location.Longitude, googleMapConfigKey);

                    // Only the first leg of the first route is used; a response with no routes or
                    // no legs leaves Duration empty.
                    if (directions.Routes != null && directions.Routes.Length > 0 && directions.Routes[0] is Route firstRoute && firstRoute.Legs is not null && firstRoute.Legs.Length > 0)
                    {
                        // The leg's duration text is inserted into the localized
                        // ProviderDetailsDuration format string.
                        await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => Duration = string.Format(AppResources.ProviderDetailsDuration, directions.Routes[0].Legs[0].Duration.DurationText));
                    }
                }
                catch (Exception ex)
                {
                    // Failures from configuration or the directions call are logged as handled,
                    // with the logging task's own exceptions observed, and the screen keeps the
                    // empty duration.
                    TaskExtensions.ObserveExceptions(_exceptionLogger.Value.LogHandledExceptionAsync(ex), null);
                }
            }
        }

        private async Task LoadPartnershipInfoAsync()
        {
            // The analytics event is the same one logged when opening the provider's website, and
            // it is logged even when the partnership type below has no matching page.
            if (ProviderParameter != null)
            {
                _analyticsService.Value.LogEvent(StringTable.Text167);

                // Each partnership type maps to its own page; practice types not listed in the
                // switch open nothing.
                switch (ProviderParameter.Practice.Type)
                {
                    case PartnershipType.MembersFirstPlatinum:
                        await ShowPlatinumPartnershipPageAsync();
                        break;
                    case PartnershipType.Partner:
                        await ShowOpticalPartnershipPageAsync();
                        break;
                    case PartnershipType.MembersFirst:
                        await ShowMembersFirstPageAsync();
                        break;
                    case PartnershipType.MembersFirstUltimate:
                        await ShowUltimatePartnershipPageAsync();
                        break;
                }
            }
        }

        private async Task ShowPlatinumPartnershipPageAsync()
        {
            if (_platinumPartnershipUri == null)
            {
                // Fetched only while the cached value is null, so a successful lookup is reused
                // for the rest of this view model's lifetime.
                _platinumPartnershipUri = await _configurationService.Value.GetUriAsync(ConfigurationKeys.BravavelMFPWebPageUrl);
            }

            if (_platinumPartnershipUri != null)
            {
                _deviceService.Value.ShowWebPage(_platinumPartnershipUri);
            }
        }

        private async Task ShowUltimatePartnershipPageAsync()
        {
            if (_ultimatePartnershipUri == null)
            {
                // Same caching rule as the platinum page, using the ultimate partnership
                // configuration key.
                _ultimatePartnershipUri = await _configurationService.Value.GetUriAsync(ConfigurationKeys.BravavelMFUWebPageUrl);
            }

            if (_ultimatePartnershipUri != null)
            {
                _deviceService.Value.ShowWebPage(_ultimatePartnershipUri);
            }
        }

        private async Task ShowMembersFirstPageAsync()
        {
            if (_oshcWebsiteUri == null)
            {
                // Optical providers get the Members First optical page; every other provider type
                // gets the non-optical one.
                ConfigurationKeys configKey = ProviderParameter.Type == ProviderType.Optical ? ConfigurationKeys.MemberFirstInfoUrl : ConfigurationKeys.MemberFirstNonOpticalInfoUrl;
                _oshcWebsiteUri = await _configurationService.Value.GetUriAsync(configKey);
            }

            // Opens the cached Members First page chosen by provider type when it was first
            // fetched.
            _deviceService.Value.ShowWebPage(_oshcWebsiteUri);
        }

        private async Task ShowOpticalPartnershipPageAsync()
        {
            if (_opticalPartnershipUri == null)
            {
                // Fetched once per instance and reused on later taps.
                _opticalPartnershipUri = await _configurationService.Value.GetUriAsync(ConfigurationKeys.OpticalPartnershipUrl);
            }

            _deviceService.Value.ShowWebPage(_opticalPartnershipUri);
        }

        /// <summary>
        /// async void adapts the Task-returning download method to RelayCommand's parameterless
        /// action.
        /// </summary>
        private async void DownloadMedicalCertificatePdf()
        {
            await DownloadMedicalCertificateAsync();
        }

        /// <summary>
        /// async void wrapper so the partnership lookup can be bound to a synchronous RelayCommand.
        /// </summary>
        private async void ShowPartnershipInfo()
        {
            await LoadPartnershipInfoAsync();
        }
    }
}
