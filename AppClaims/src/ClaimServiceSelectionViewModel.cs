/*
 * Drives a claim-service picker. It loads claim modalities in the background, filters and orders
 * them for display, renders the chosen one's description through a DotLiquid template, and starts
 * the matching claim flow or a web claim once validation passes. The constructor starts
 * InitializeDotLiquid, which sets the template naming convention and then has LoadModalities fill
 * allServices and call FilterModalities. Filtering and description rendering both hold
 * filterSemaphore, so only one of them runs at a time, and each writes bound properties through
 * the main-thread dispatcher. StartClaimCommand and RestoreSavedClaimAsync both end in
 * ValidatedAction, and links tapped in the description reach ProcessUrl through
 * DescriptionUrlOpenedCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Start;
using DotLiquid;
using DotLiquid.NamingConventions;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using Bravavel.Mobile.MyBravavel.Core.Services;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using DialogService = Bravavel.Mobile.MyBravavel.Core.Services.DialogService;

namespace App.Claims
{
    public sealed class ClaimServiceSelectionViewModel : ViewModelBase2<ClaimServiceSelectionViewModel>, IClaimServiceSelectionView, IAccountSessionService
    {
        /// <summary>
        /// ProcessUrlAsync accepts only this exact string and returns false for every other url.
        /// </summary>
        public const string ClaimStartKey = "claim.start";
        const string Exclusions = "exclusions";
        const string CoPayment = "copayment";
        const string TelScheme = "tel://";
        const string MailScheme = "mailto:";
        const string PopupScheme = "popup:";
        /// <summary>
        /// StartWebClaim fills {0} with CurrentService.ModalityId, so modality 7 gives
        /// "claims/claim-services?modality=7".
        /// </summary>
        const string ModalityUrl = "claims/claim-services?modality={0}";
        readonly Lazy<IClaimsLookupService> claimService;
        readonly Lazy<IRemoteConfiguration> configurationService;
        readonly Lazy<INearestCentreService> nearestBravavelCentreService;
        readonly Lazy<IDeviceCapabilities> deviceCapabilities;
        readonly Lazy<CoverDetailsService> coverDetailsService;
        readonly Lazy<NavigationService> navigationService;
        readonly Lazy<ISecureKeyStore> secureKeyStore;
        readonly Lazy<IExtendedDialogService> userDialogService;
        readonly Lazy<IMyBravavelRedirector> myBravavelUrlLauncher;
        readonly Lazy<IAnalyticsTracker> analyticsService;
        readonly Lazy<ClaimFlowContext> claimFlowService;
        readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        readonly Lazy<ISavedClaimStore> claimLocalStoreService;
        /// <summary>
        /// With an initial count of 1 this acts as a lock held by both FilterModalities and
        /// GetAndShowModalityDescription.
        /// </summary>
        readonly SemaphoreSlim filterSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Null means the criteria question has not been answered; it is reset to null whenever
        /// CurrentService changes.
        /// </summary>
        bool? isClaimingCriteriaMet;
        string serviceFilterText;
        string currentServiceDescriptionHtml;
        string nextText;
        ClaimModality currentService;
        /// <summary>
        /// Stays null until LoadModalities has finished; FilterModalities reads it on every pass.
        /// </summary>
        IList<ClaimModality> allServices;
        RelayCommand startClaimCommand;
        RelayCommand<string> serviceFilterCommand;
        RelayCommand filterTextClearCommand;
        /// <summary>
        /// This is the bound list; it is cleared and refilled only inside main-thread callbacks.
        /// </summary>
        readonly ObservableCollection<ClaimModality> services = new ObservableCollection<ClaimModality>();
        long? selectedMemberId;

        public ClaimServiceSelectionViewModel(
            Lazy<IClaimsLookupService> claimService,
            Lazy<IRemoteConfiguration> configurationService,
            Lazy<INearestCentreService> nearestBravavelCentreService,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<CoverDetailsService> coverDetailsService,
            Lazy<NavigationService> navigationService,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IExtendedDialogService> userDialogService,
            Lazy<IMyBravavelRedirector> myBravavelUrlLauncher,
            Lazy<ISavedClaimStore> claimLocalStoreService,
            Lazy<IAnalyticsTracker> analyticsService,
            Lazy<ClaimFlowContext> claimFlowService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(analyticsService, claimFlowService)
        {
            this.claimService = claimService;
            this.configurationService = configurationService;
            this.nearestBravavelCentreService = nearestBravavelCentreService;
            this.deviceCapabilities = deviceCapabilities;
            this.coverDetailsService = coverDetailsService;
            this.navigationService = navigationService;
            this.secureKeyStore = secureKeyStore;
            this.userDialogService = userDialogService;
            this.myBravavelUrlLauncher = myBravavelUrlLauncher;
            this.analyticsService = analyticsService;
            this.claimFlowService = claimFlowService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.claimLocalStoreService = claimLocalStoreService;
            // The first rule fails while no service is selected.
            this.AddValidationRule(vm => vm.CurrentService, vm => vm.CurrentService != null, AppResources.ClaimScreenEnsureServiceSelected);
            // The second rule passes when no service is selected or the service has no criteria;
            // otherwise it needs IsClaimingCriteriaMet to be true, and null counts as false.
            this.AddValidationRule(vm => vm.IsClaimingCriteriaMet, vm => vm.CurrentService != null && vm.CurrentService.HasCriteria ? vm.IsClaimingCriteriaMet ?? false : true, string.Empty);
            // The modality list is started here without awaiting, so it fills in after the
            // constructor returns.
            Task.Run(this.InitializeDotLiquid);
        }

        public ObservableCollection<ClaimModality> Services { get => this.services; }

        public string ServiceFilterText
        {
            get { return this.serviceFilterText; }
            private set
            {
                // SetProperty returns true only on a real change, so setting the same text again
                // does not refilter.
                if (SetProperty(ref this.serviceFilterText, value))
                {
                    Task.Run(this.FilterModalities);
                }
            }
        }

        public ClaimModality CurrentService
        {
            get
            {
                return this.currentService;
            }

            set
            {
                if (SetProperty(ref this.currentService, value))
                {
                    // Cleared before the description refresh so that a criteria answer given for
                    // the previous service does not satisfy validation for the new one.
                    this.IsClaimingCriteriaMet = null;
                    Task.Run(this.OnCurrentServiceChanged);
                    return;
                }
            }
        }

        public bool? IsClaimingCriteriaMet { get => this.isClaimingCriteriaMet; private set => SetProperty(ref this.isClaimingCriteriaMet, value); }

        public string CurrentServiceDescriptionHtml { get => this.currentServiceDescriptionHtml; private set => SetProperty(ref this.currentServiceDescriptionHtml, value); }

        public string NextText { get => this.nextText; private set => SetProperty(ref this.nextText, value); }

        public long? SelectedMemberId { get => this.selectedMemberId; set => this.selectedMemberId = value; }

        /// <summary>
        /// Each command is created on first access and cached in its field.
        /// </summary>
        public RelayCommand StartClaimCommand => this.startClaimCommand ?? (this.startClaimCommand = new RelayCommand(this.StartClaim));
        public RelayCommand ClearFilterTextCommand => this.filterTextClearCommand ?? (this.filterTextClearCommand = new RelayCommand(ClearFilterText));
        public RelayCommand<string> DescriptionUrlOpenedCommand => this.serviceFilterCommand ?? (this.serviceFilterCommand = new RelayCommand<string>(ProcessUrl));

        ClaimFlowType CurrentServiceType
        {
            get
            {
                // A null CurrentService gives a null FormType and falls through to Offline.
                switch (this.CurrentService?.FormType)
                {
                    case ClaimFormType.Basic:
                        // Basic services with ModalityId 1 go to RetailDental, and every other
                        // Basic service goes to RetailStandard.
                        return this.CurrentService.ModalityId != 1 ? ClaimFlowType.RetailStandard : ClaimFlowType.RetailDental;
                    case ClaimFormType.BasicNoReceipt:
                        return ClaimFlowType.RetailNoReceipts;
                    case ClaimFormType.Web:
                        return ClaimFlowType.WebSso;
                    case ClaimFormType.OshcMedical:
                        return ClaimFlowType.OshcMedicalProvider;
                    case ClaimFormType.DomesticMedical:
                        return ClaimFlowType.DomesticMedical;
                    case ClaimFormType.Pharmacy:
                        return ClaimFlowType.Pharmacy;
                    case ClaimFormType.Other:
                        return ClaimFlowType.OshcOther;
                    case ClaimFormType.Generic:
                        return ClaimFlowType.Generic;
                    default:
                        return ClaimFlowType.Offline;
                }
            }
        }

        public Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> data, bool userPerformed)
        {
            if (url != ClaimStartKey)
            {
                return Task.FromResult(false);
            }

            this.navigationService.Value.NavigateTo(TabNavigationService.ClaimTabId);
            return Task.FromResult(true);
        }

        public async Task RestoreSavedClaimAsync()
        {
            await userDialogService.Value.ShowWaitAsync();
            try
            {
                var currentClaim = await this.claimLocalStoreService.Value.GetSavedClaimDataAsync();

                // Nothing is restored when there is no saved claim, when its ClaimData is null or
                // empty, or when it has no started modality; the finally block still dismisses the
                // wait indicator.
                if (currentClaim == null ||
                   !(currentClaim.ClaimData?.Count > 0) ||
                   currentClaim.ClaimStartedModality == null)
                {
                    return;
                }

                // Setting CurrentService resets IsClaimingCriteriaMet to null, so the next line
                // must come after it to pass the criteria rule.
                this.CurrentService = currentClaim.ClaimStartedModality;
                this.IsClaimingCriteriaMet = true;
                await this.ValidatedAction();
            }
            finally
            {
                // Runs after an early return or an exception as well, so the wait indicator is
                // always closed.
                await userDialogService.Value.DismissWaitAsync();
            }
        }

        async Task InitializeDotLiquid()
        {
            // Set first, before the modality list loads.
            Template.NamingConvention = new CSharpNamingConvention();
            await this.LoadModalities();
        }

        async Task LoadModalities()
        {
            IEnumerable<ClaimModality> modalites = await this.claimService.Value.GetModalitiesAsync();

            this.allServices = modalites.ToList();

            await this.FilterModalities();
        }

        async Task FilterModalities()
        {
            await this.filterSemaphore.WaitAsync();
            try
            {
                // Both sides are lower-cased, so the match ignores case: "DEN" matches "Dental". A
                // null or empty filter keeps the full list.
                var filterText = this.ServiceFilterText?.ToLower();
                var filteredServices = !string.IsNullOrEmpty(filterText) ? this.allServices.Where(item => item.Name.ToLower().Contains(filterText)) : this.allServices;
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    this.Services.Clear();

                    // With no filter text and no modalities loaded yet, filteredServices is null
                    // and the list is left empty.
                    if (filteredServices == null)
                        return;

                    // The shown order is ascending DisplayOrder, whatever the filter is.
                    foreach (var service in filteredServices.OrderBy(e => e.DisplayOrder))
                    {
                        this.Services.Add(service);
                    }
                });
            }
            finally
            {
                this.filterSemaphore.Release();
            }
        }

        void UpdateNextText()
        {
            if (this.CurrentService == null)
            {
                this.NextText = null;
                return;
            }

            switch (this.CurrentService.FormType)
            {
                // The enum's zero value gets no button text, and ValidatedAction also does nothing
                // for it.
                case default(ClaimFormType):
                    this.NextText = null;
                    break;
                case ClaimFormType.Web:
                    this.NextText = AppResources.NextButton;
                    break;
                default:
                    this.NextText = AppResources.ClaimScreenSelectServiceStartButton;
                    break;
            }
        }

        Template DescriptionContent(ClaimModality service)
        {
            // A null service parses an empty template, which renders empty text.
            var serviceDescriptionText = service != null ? service.DescriptionHtml : string.Empty;
            var serviceDescriptionContent = Template.Parse(serviceDescriptionText);

            return serviceDescriptionContent;
        }

        async Task ValidatedAction()
        {
            // ValidateAsync checks the two rules added in the constructor; if either fails,
            // nothing is logged or started.
            if (!await this.ValidateAsync())
            {
                return;
            }

            if (this.CurrentService != null)
            {
                this.LogSelectedService();

                // Web services open an external page, the zero form type does nothing, and every
                // other type starts an in-app flow.
                switch (this.CurrentService.FormType)
                {
                    case default(ClaimFormType):
                        break;
                    case ClaimFormType.Web:
                        await this.StartWebClaim();
                        break;
                    default:
                        // CurrentServiceType turns FormType into the flow type; SelectedMemberId
                        // may be null.
                        await this.claimFlowService.Value.StartClaimAsync(this.CurrentServiceType, this.CurrentService, this.SelectedMemberId);
                        break;
                }
            }
        }

        void LogSelectedService()
        {
            var serviceParam = this.analyticsService.Value.MembershipCategoryData();
            // Adds the service name to the membership category data before logging the category
            // event.
            serviceParam.Add(new KeyValuePair<string, string>(AnalyticsEvents.Service, this.currentService.Name));
            this.analyticsService.Value.LogEvent(AnalyticsEvents.ClaimCategory, serviceParam, false, false);
        }

        async Task StartWebClaim()
        {
            // Once this flag has been stored as true, the leaving-app confirmation is skipped.
            bool? isClosingSafeWebView = await this.secureKeyStore.Value.GetBoolAsync(AppSettingsKeys.ExternalClaimScreenStatus);
            if (isClosingSafeWebView != true)
            {
                bool leavingAppConfirmation = await userDialogService.Value.ShowMessage(AppResources.LeavingAppMessage, AppResources.LeavingAppMessageTitle, AppResources.Yes, AppResources.No, null);
                // The flag is saved whichever answer is given, so the prompt appears only until it
                // is first answered.
                await this.secureKeyStore.Value.SaveBoolAsync(AppSettingsKeys.ExternalClaimScreenStatus, true);
                if (!leavingAppConfirmation)
                {
                    return;
                }
            }

            var didLaunch = false;
            // An exception from the redirect leaves didLaunch false and ends in the connection
            // error message.
            try
            {
                var url = string.Format(ModalityUrl, this.CurrentService.ModalityId);

                didLaunch = await myBravavelUrlLauncher.Value.RedirectToMyBravavelUrlAsync(url, true, true, true);
            }
            catch (Exception)
            {
            }

            if (!didLaunch)
            {
                await userDialogService.Value.ShowMessage(AppResources.ConnectionErrorDescription, AppResources.ConnectionErrorTitle, AppResources.OkButton);
            }
        }

        async Task OnCurrentServiceChanged()
        {
            await this.GetAndShowModalityDescription();
        }

        async Task GetAndShowModalityDescription()
        {
            // Waits for any filter pass in progress, so list refreshes and description rendering
            // do not interleave.
            await this.filterSemaphore.WaitAsync();
            try
            {
                if (this.CurrentService != null)
                {
                    // NextText is a bound property, so it is set on the main thread.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.UpdateNextText());

                    var nearestCentre = this.nearestBravavelCentreService.Value.LastFoundNearestCentre;
                    // Uses the centre disclaimer key when a nearest centre has already been found,
                    // and the general disclaimer otherwise.
                    var type = nearestCentre != null ? ConfigurationKeys.ClaimCentreDisclaimer : ConfigurationKeys.ClaimDisclaimer;
                    var disclaimerText = await this.configurationService.Value.GetStringAsync(type);
                    var serviceDescription = this.DescriptionContent(this.CurrentService);

                    // The disclaimer text reaches the template under the PhoneNumber name, and
                    // NearestBravavelCentre is null when no centre was found.
                    var viewData = new ServiceDescriptionData
                    {
                        Title = this.CurrentService?.Name,
                        Email = AppResources.ClaimServiceSelectionEmailAddress,
                        PhoneNumber = disclaimerText,
                        NearestBravavelCentre = nearestCentre
                    };

                    // The template sees the C# property names (Title, Email, PhoneNumber,
                    // NearestBravavelCentre) because of the naming convention set in
                    // InitializeDotLiquid.
                    var descriptionHtml = serviceDescription.Render(Hash.FromAnonymousObject(viewData));
                    // Only the finished HTML is marshalled to the main thread; parsing and
                    // rendering stay on the background task.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.CurrentServiceDescriptionHtml = descriptionHtml);
                }
            }
            finally
            {
                this.filterSemaphore.Release();
            }
        }

        /// <summary>
        /// This is async void so it fits the RelayCommand action signature; the command returns
        /// before the claim flow starts.
        /// </summary>
        async void StartClaim()
        {
            await this.ValidatedAction();
        }

        void ClearFilterText()
        {
            // Setting the filter to null goes through the setter, which refilters and shows every
            // service. The dispatcher call is not awaited.
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                this.ServiceFilterText = null;
            });
        }

        void ProcessUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            if (url.StartsWith(TelScheme, StringComparison.InvariantCultureIgnoreCase))
            {
                string phoneNumber = System.Web.HttpUtility.UrlDecode(url.Remove(0, TelScheme.Length).Replace("+", " "));
                this.deviceCapabilities.Value.MakeACall(phoneNumber);
            }
            else if (url.StartsWith(MailScheme, StringComparison.InvariantCultureIgnoreCase))
            {
                string mailAddress = System.Web.HttpUtility.UrlDecode(url.Remove(0, MailScheme.Length));
                this.deviceCapabilities.Value.StartEmail(mailAddress, null, null);
            }
            else if (url.StartsWith(PopupScheme, StringComparison.InvariantCultureIgnoreCase))
            {
                string popupName = System.Web.HttpUtility.UrlDecode(url.Remove(0, PopupScheme.Length));

                // Only the exclusions and copayment popup names open a screen; any other name does
                // nothing here but is still logged.
                if (popupName == Exclusions)
                {
                    this.navigationService.Value.NavigateTo(TabNavigationService.GenericTabId, DialogService.PopupScreenType.Exclusions);
                }
                else if (popupName == CoPayment)
                {
                    this.navigationService.Value.NavigateTo(TabNavigationService.GenericTabId, DialogService.PopupScreenType.CoPayment);
                }

            }
            else
            {
                // Any other absolute URI is opened as a PDF download, while relative or malformed
                // text is ignored.
                if (Uri.TryCreate(url, UriKind.Absolute, out Uri requestUri))
                {
                    this.coverDetailsService.Value.DownloadAndViewPdfAsync(requestUri, AppResources.ClaimFormDownloadFail, AppResources.GenericFormName);
                }
            }

            // Every non-empty url is logged, whichever branch handled it.
            this.analyticsService.Value.LogEvent(AnalyticsEvents.ModalClick, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.Url, url) }, false, false);
        }
    }
}
