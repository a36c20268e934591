/*
 * Backs the screen that shows one selected provider's details. Assigning ProviderParameter is the
 * entry point: it saves the provider name and the serialized arguments to the secure key store,
 * broadcasts a ProviderSelectedMessage, and starts a background travel-time lookup whose result is
 * written to Duration through the main-thread dispatcher. The lazily created relay commands then
 * act on that same parameter to dial, launch map navigation, open web pages or download a PDF.
 * URIs read from remote configuration for the partnership pages are kept in fields after the first
 * non-null fetch and reused on later taps.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using ConfigurationKeys = Bravavel.Mobile.MyBravavel.Core.Services.Configuration.ConfigurationKeys;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// Provider details view model
    /// </summary>
    public sealed class ProviderDetailsViewModel : MessengerViewModel
    {
        /// <summary>
        /// The key to send message to previous screen while navigating back
        /// </summary>
        public const string ProviderDetailsKey = "provider.details";

        /// <summary>
        /// Each dependency is held as a Lazy and forced through Value only inside the member that
        /// needs it, so the constructor, which only stores them, resolves none of them.
        /// </summary>
        private readonly Lazy<MembershipService> _userSessionService;
        private readonly Lazy<IDeviceCapabilities> _deviceService;
        private readonly Lazy<IExtendedDialogService> _alertService;
        private readonly Lazy<IGoogleDirectionsApi> _googleDirectionApi;
        private readonly Lazy<IMapLauncher> _mapNavigationService;
        private readonly Lazy<CoverDetailsService> _downloadAndViewPdfService;
        private readonly Lazy<ISecureKeyStore> _secureKeyStore;
        private readonly Lazy<IRemoteConfiguration> _configurationService;
        private readonly Lazy<NavigationService> _previousPageNavigationService;
        private readonly Lazy<ILoggingService> _loggingService;
        private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;

        private readonly Lazy<ISharedMessenger> _sharedMessageBus;

        /// <summary>
        /// Current navigation arguments. The commands and the duration lookup all read them back
        /// through ProviderParameter rather than this field.
        /// </summary>
        private NavigationArguments _providerListItemModel;
        private RelayCommand _backCommand;
        private RelayCommand _callProviderCommand;
        private RelayCommand _navigateCommand;
        private RelayCommand _downloadMedicalCertificatePdfCommand;
        private RelayCommand _showWebPageCommand;
        private RelayCommand _showPartnershipInfoCommand;

        private string _duration;
        /// <summary>
        /// These cached URIs start null and are filled from remote configuration on first use. A
        /// null fetch result leaves the field null, so the next tap asks configuration again.
        /// </summary>
        private Uri _providerWebUri;
        private Uri _opticalPartnershipUrl;
        private Uri _bravaVelMFPUri;
        private Uri _bravaVelMFULocationUrl;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderDetailsViewModel"/> class.
        /// </summary>
        /// <param name="userSessionService">Membership service</param>
        /// <param name="deviceService">Device capabilities</param>
        /// <param name="alertService">alert service</param>
        /// <param name="googleDirectionsApi">Google Directions Api</param>
        /// <param name="mapNavigationService">Map launcher</param>
        /// <param name="downloadAndViewPdfService">Service to download and open the PDF</param>
        /// <param name="secureKeyStore">Secure key store</param>
        /// <param name="configurationService">Remote configuration</param>
        /// <param name="previousPageNavigationService">Previous Page Navigation service</param>
        /// <param name="loggingService">Logging service</param>
        /// <param name="analyticsTracker">Analytics tracker</param>
        /// <param name="mainThreadDispatcher">Main thread dispatcher</param>
        /// <param name="sharedMessageBus">Shared message bus</param>
        public ProviderDetailsViewModel(
            Lazy<MembershipService> userSessionService,
            Lazy<IDeviceCapabilities> deviceService,
            Lazy<IExtendedDialogService> alertService,
            Lazy<IGoogleDirectionsApi> googleDirectionsApi,
            Lazy<IMapLauncher> mapNavigationService,
            Lazy<CoverDetailsService> downloadAndViewPdfService,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IRemoteConfiguration> configurationService,
            Lazy<NavigationService> previousPageNavigationService,
            Lazy<ILoggingService> loggingService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<ISharedMessenger> sharedMessageBus)
        {
            _userSessionService = userSessionService;
            _sharedMessageBus = sharedMessageBus;
            _deviceService = deviceService;
            _alertService = alertService;
            _googleDirectionApi = googleDirectionsApi;
            _mapNavigationService = mapNavigationService;
            _downloadAndViewPdfService = downloadAndViewPdfService;
            _secureKeyStore = secureKeyStore;
            _configurationService = configurationService;
            _previousPageNavigationService = previousPageNavigationService;
            _loggingService = loggingService;
            _analyticsTracker = analyticsTracker;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Gets a value indicating whether OSHC member
        /// </summary>
        public bool IsOshcMember => _userSessionService.Value.IsOshcMember;

        /// <summary>
        /// Gets or sets duration
        /// </summary>
        public string Duration
        {
            get => _duration;
            set => SetProperty(ref _duration, value);
        }

        /// <summary>
        /// Gets the title of right hand menu Find a provider
        /// </summary>
        public string FindAProviderTitle => AppResources.MainMenuProviderTitle;

        /// <summary>
        /// Gets or sets Provider Parameter item
        /// </summary>
        public NavigationArguments ProviderParameter
        {
            get => _providerListItemModel;
            set
            {
                // The side effects below run only when SetProperty reports a change, so assigning
                // the same arguments again does not save, broadcast or look up anything.
                if (SetProperty(ref _providerListItemModel, value))
                {
                    // Both saves are started without being awaited, so the setter returns before
                    // the key store writes finish.
                    _secureKeyStore.Value.SaveStringAsync(CacheKeysRepository.AnalyticsProviderNameKey, ProviderParameter.Practice.Name);
                    // The whole arguments object is stored as JSON, next to the provider name
                    // saved above for analytics.
                    _secureKeyStore.Value.SaveStringAsync(App.ProviderNavigationDataKey, JsonConvert.SerializeObject(value));
                    _sharedMessageBus.Value.Send(new ProviderSelectedMessage(this, ProviderParameter.Practice.Name));
                    // The lookup runs on the thread pool and is not awaited, so the setter never
                    // waits on the network. getDurationInfo marshals its Duration writes back to
                    // the main thread.
                    Task.Run(getDurationInfo);
                }
            }
        }

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public RelayCommand BackCommand => _backCommand ??= new RelayCommand(back);

        /// <summary>
        /// Gets the call provider command.
        /// </summary>
        public RelayCommand CallProviderCommand => _callProviderCommand ??= new RelayCommand(call);

        /// <summary>
        /// Gets the navigate command.
        /// </summary>
        public RelayCommand NavigateCommand => _navigateCommand ??= new RelayCommand(navigate);

        /// <summary>
        /// Gets the download medical certificate command.
        /// </summary>
        public RelayCommand DownloadMedicalCertificatePdfCommand => _downloadMedicalCertificatePdfCommand ??= new RelayCommand(downloadMedicalCertificatePdf);

        /// <summary>
        /// Gets the show webpage command.
        /// </summary>
        public RelayCommand ShowWebPageCommand => _showWebPageCommand ??= new RelayCommand(showWebPage);

        /// <summary>
        /// Gets the show partnership info command.
        /// </summary>
        public RelayCommand ShowPartnershipInfoCommand => _showPartnershipInfoCommand ??= new RelayCommand(showPartnershipInfo);

        /// <summary>
        /// UriBuilder lets the practice's web address be a bare host without a scheme. It supplies
        /// the http scheme, where constructing a Uri from the same string would treat it as
        /// relative.
        /// </summary>
        private void showWebPage()
        {
            _analyticsTracker.Value.LogEvent(AnalyticsEvents.ProviderDetailsScreenOpenWeblinkEventStarted);
            _deviceService.Value.ShowWebPage(new UriBuilder(ProviderParameter.Practice.Web).Uri, false);
        }

        /// <summary>
        /// Opens the member-first info page. The configuration key depends on the provider type:
        /// Optical uses MemberFirstInfoUrl, and every other type uses MemberFirstNonOpticalInfoUrl.
        /// </summary>
        private async Task showProviderWebPage()
        {
            if (_providerWebUri == null)
            {
                ConfigurationKeys keyToGet =
                    ProviderParameter.Type == ProviderType.Optical ? ConfigurationKeys.MemberFirstInfoUrl : ConfigurationKeys.MemberFirstNonOpticalInfoUrl;
                // Once this field is set, the key is not chosen again. The provider type at the
                // first call decides the page for the rest of this instance's life, even if
                // ProviderParameter later changes.
                _providerWebUri = await _configurationService.Value.GetUriAsync(keyToGet);
            }

            _deviceService.Value.ShowWebPage(_providerWebUri, false);
        }

        /// <summary>
        /// RelayCommand takes a synchronous Action, so this async void wrapper is what lets the
        /// command start the awaited download.
        /// </summary>
        private async void downloadMedicalCertificatePdf()
        {
            await downloadMedicalCertificate();
        }

        /// <summary>
        /// Reads two values from remote configuration: the value under OshcMedicalCertificateName,
        /// held in the local named url, and the certificate URI. Nothing is downloaded unless the
        /// URI resolves to non-null.
        /// </summary>
        private async Task downloadMedicalCertificate()
        {
            string url = await _configurationService.Value.GetStringAsync(ConfigurationKeys.OshcMedicalCertificateName);
            Uri medicalCertificateUri = await _configurationService.Value.GetUriAsync(ConfigurationKeys.OshcMedicalCertificateUrl);

            if (medicalCertificateUri is not null)
            {
                // The error text resource and the certificate name value are handed to the service
                // together with the URI.
                await _downloadAndViewPdfService.Value.DownloadAndViewPdfAsync(
                        medicalCertificateUri,
                        AppResources.FindAProviderDownloadMedicalCertificateError,
                        url);
            }
        }

        private void call()
        {
            // The analytics event is logged before dialling, so it is recorded even if the call
            // cannot be placed.
            _analyticsTracker.Value.LogEvent(AnalyticsEvents.ProviderDetailsScreenCallTheProviderEventStarted);
            _deviceService.Value.MakeACall(ProviderParameter.Practice.PhoneNumber);
        }

        private void navigate()
        {
            _analyticsTracker.Value.LogEvent(AnalyticsEvents.ProviderDetailsScreenOpenNavigationAppEventStarted);
            // If the device cannot launch map navigation, an error dialog is shown instead of
            // handing over the practice address.
            if (_mapNavigationService.Value.CheckMapNavigationCapability())
            {
                _mapNavigationService.Value.NavigateTo(ProviderParameter.Practice.Address);
            }
            else
            {
                _alertService.Value
                             .ShowError(
                                 AppResources.NoNavigationCapabilityError,
                                 AppResources.ErrorDialogTitle,
                                 AppResources.OkButton);
            }
        }

        private void back()
        {
            _previousPageNavigationService.Value.GoBack();
        }

        /// <summary>
        /// Computes the travel time from the user's current location to the practice and shows it
        /// in Duration.
        /// </summary>
        private async Task getDurationInfo()
        {
            // Clears any travel time left from a previous provider before the new lookup, so a
            // failed or skipped lookup shows nothing rather than a stale value. This assignment
            // is made through the main-thread dispatcher because Duration is bound to the view.
            await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => Duration = string.Empty);
            // This check comes after Duration is cleared, so a missing provider still leaves an
            // empty duration on screen.
            if (ProviderParameter == null)
            {
                return;
            }

            // All four conditions must hold: the practice, its location, the user's current
            // location, and IsLocatedInAustralia. Otherwise no directions request is made and
            // Duration stays empty.
            if (ProviderParameter.Practice != null
                && ProviderParameter.Practice.Location != null
                && ProviderParameter.CurrentLocation != null
                && ProviderParameter.IsLocatedInAustralia)
            {
                try
                {
                    // The Maps API key is read from remote configuration on every lookup and
                    // passed to the directions call with both coordinate pairs.
                    var apiKey = await _configurationService.Value.GetStringAsync(ConfigurationKeys.GoogleMapsAPIKey);
                    var directionsInfo = await _googleDirectionApi.Value.GetDistanceInfoAsync(
                                                 ProviderParameter.CurrentLocation.Latitude,
                                                 ProviderParameter.CurrentLocation.Longitude,
                                                 ProviderParameter.Practice.Location.Latitude,
                                                 ProviderParameter.Practice.Location.Longitude,
                                                 apiKey);

                    // The property patterns also reject a null Routes array, a null first route,
                    // or null Legs. Only the first leg of the first route is used; with three
                    // routes, only Routes[0].Legs[0] supplies DurationText. A response without
                    // routes or legs leaves Duration empty.
                    if (directionsInfo.Routes is { Length: > 0 }
                        && directionsInfo.Routes[0] is { Legs.Length: > 0 })
                    {
                        // The format resource wraps DurationText, and the assignment is dispatched
                        // to the main thread because this method runs on the thread pool.
                        await _mainThreadDispatcher.Value
                                             .InvokeOnMainThreadAsync(() => Duration = string.Format(AppResources.ProviderDetailsDuration, directionsInfo.Routes[0].Legs[0].Duration.DurationText));
                    }
                }
#pragma warning disable CA1031 // We want to catch all so we can log and action on it
                catch (Exception ex)
#pragma warning restore CA1031
                {
                    // A failure in the configuration read or the directions call is logged rather
                    // than rethrown, and Duration keeps the empty value set at the start. The
                    // logging task is passed to ObserveFaultsWithLogging instead of being awaited,
                    // so the catch block does not wait for the write.
                    TaskExtensions.ObserveFaultsWithLogging(_loggingService.Value.LogHandledExceptionAsync(ex), null);
                }
            }
        }

        /// <summary>
        /// This is an async void bridge like downloadMedicalCertificatePdf, letting the synchronous
        /// RelayCommand run the awaited lookup.
        /// </summary>
        private async void showPartnershipInfo()
        {
            await showPartnershipInfoAsync();
        }

        private async Task showPartnershipInfoAsync()
        {
            if (ProviderParameter == null)
            {
                return;
            }

            // This is the same web-link event that showWebPage logs. It is recorded for every
            // partnership type, including types the switch below ignores.
            _analyticsTracker.Value.LogEvent(AnalyticsEvents.ProviderDetailsScreenOpenWeblinkEventStarted);

            // The practice's partnership type selects one of four pages. Any other value logs the
            // event but opens nothing.
            switch (ProviderParameter.Practice.Type)
            {
                case PartnershipType.MembersFirstPlatinum:
                    await getBravavelMfpLocationUrl();
                    break;
                case PartnershipType.MembersFirst:
                    // MembersFirst practices get the page chosen by provider type in
                    // showProviderWebPage, instead of a partnership-specific URL.
                    await showProviderWebPage();
                    break;
                case PartnershipType.MembersFirstUltimate:
                    await getBravavelMuuLocationUrl();
                    break;
                case PartnershipType.Partner:
                    await openOpticalPartnershipInformationInBrowser();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the optical partnership information page, read from configuration under
        /// OpticalPartnershipUrl and cached after the first non-null result.
        /// </summary>
        private async Task openOpticalPartnershipInformationInBrowser()
        {
            if (_opticalPartnershipUrl == null)
            {
                _opticalPartnershipUrl = await _configurationService.Value.GetUriAsync(ConfigurationKeys.OpticalPartnershipUrl);
            }

            _deviceService.Value.ShowWebPage(_opticalPartnershipUrl, false);
        }

        /// <summary>
        /// Opens the MembersFirstPlatinum page. The page is opened only when configuration yields a
        /// URI, so a missing value makes the tap do nothing apart from the analytics event.
        /// </summary>
        private async Task getBravavelMfpLocationUrl()
        {
            if (_bravaVelMFPUri == null)
            {
                _bravaVelMFPUri = await _configurationService.Value.GetUriAsync(ConfigurationKeys.BravavelMFPWebPageUrl);
            }

            if (_bravaVelMFPUri != null)
            {
                _deviceService.Value.ShowWebPage(_bravaVelMFPUri, false);
            }
        }

        /// <summary>
        /// Opens the MembersFirstUltimate page and follows the same caching and null handling as
        /// getBravavelMfpLocationUrl, using BravavelMFUWebPageUrl.
        /// </summary>
        private async Task getBravavelMuuLocationUrl()
        {
            if (_bravaVelMFULocationUrl == null)
            {
                _bravaVelMFULocationUrl = await _configurationService.Value.GetUriAsync(ConfigurationKeys.BravavelMFUWebPageUrl);
            }

            if (_bravaVelMFULocationUrl != null)
            {
                _deviceService.Value.ShowWebPage(_bravaVelMFULocationUrl, false);
            }
        }
    }
}
