/*
 * Drives the claim start screen: it loads the claimable services, filters them by typed text,
 * renders the chosen service's description and starts the matching claim flow. Construction starts
 * loading in the background. Each change of the selected service re-renders its description HTML
 * and next-button text. The filter and description work share one semaphore, so they run one at a
 * time, and their UI-bound results are applied on the main thread. Starting a claim first
 * validates, then logs analytics, then either redirects web services through a one-time
 * leaving-app prompt or hands off to the claim flow service.
 */
namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using DialogService = Bravavel.Mobile.MyBravavel.Core.Services.DialogService;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using Bravavel.Mobile.MyBravavel.Core.UI.Navigation;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Start;
using CommunityToolkit.Mvvm.Input;
using DotLiquid;
using DotLiquid.NamingConventions;

/// <summary>
/// Base implementation for a Claim start screen.
/// </summary>
public sealed class StartClaimViewModel : WizardStepBase<StartClaimViewModel>, IUrlHandler, IAccountActions
{
    /// <summary>
    /// The key of the claim start step.
    /// </summary>
    public const string ClaimStartKey = "claim.start";

    /// <summary>
    /// The type of the exclusions.
    /// </summary>
    private const string TypeExclusions = "exclusions";

    /// <summary>
    /// The type of the copayment.
    /// </summary>
    private const string TypeCopayment = "copayment";

    /// <summary>
    /// The tel scheme.
    /// </summary>
    private const string TelScheme = "tel://";

    /// <summary>
    /// The mailto scheme.
    /// </summary>
    private const string MailtoScheme = "mailto:";

    /// <summary>
    /// The popup scheme.
    /// </summary>
    private const string PopupScheme = "popup:";

    /// <summary>
    /// The claim services path format.
    /// </summary>
    private const string ClaimServicesPathFormat = "claims/claim-services?modality={0}";

    /// <summary>
    /// The dependencies are wrapped in Lazy, so each service is resolved only when its Value is
    /// first read.
    /// </summary>
    private readonly Lazy<IModalityService> modalityService;
    private readonly Lazy<IConfigurationService> configurationService;
    private readonly Lazy<INearestBranchService> nearestBravavelCentreService;
    private readonly Lazy<IDeviceService> deviceService;
    private readonly Lazy<IPdfViewer> fileViewingService;
    private readonly Lazy<INavigationService> navigationService;
    private readonly Lazy<IStorageService> preferencesService;
    private readonly Lazy<IUserFeedbackService> dialogService;
    private readonly Lazy<IRedirectService> myBravavelUrlHandlerService;
    private readonly Lazy<IAnalyticsService> analyticsService;
    private readonly Lazy<IClaimFlowService> ssoService;
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
    private readonly Lazy<ISavedClaimStore> localDataService;
    /// <summary>
    /// This semaphore has a count of one and is shared by FilterServicesAsync and LoadServiceData,
    /// so list rebuilds and description renders never overlap.
    /// </summary>
    private readonly SemaphoreSlim saveSemaphoreSlim;

    /// <summary>
    /// A null value means the criteria question is unanswered; validation treats null the same as
    /// false.
    /// </summary>
    private bool? isClaimingCriteriaMet;
    private string serviceFilterText;
    private string serviceDescriptionHtml;
    private string nextButtonText;
    private ClaimForm currentService;
    /// <summary>
    /// Holds the full unfiltered list from the modality service; it stays null until the background
    /// load finishes.
    /// </summary>
    private IList<ClaimForm> allServices;
    private RelayCommand clearFilterTextCommand;
    private RelayCommand<string> descriptionUrlOpenedCommand;
    private RelayCommand startClaimCommand;
    /// <summary>
    /// Holds the filtered, DisplayOrder-sorted view that the UI binds to; it is rebuilt in place
    /// rather than replaced.
    /// </summary>
    private ObservableCollection<ClaimForm> services;
    /// <summary>
    /// Stored without change notification and passed to the claim flow service when a non-web claim
    /// starts.
    /// </summary>
    private long? selectedMemberId;

    /// <summary>
    /// Initializes a new instance of the <see cref="StartClaimViewModel"/> class.
    /// </summary>
    /// <param name="modalityService">The Injected Modality Service.</param>
    /// <param name="configurationService">The injected configuration service.</param>
    /// <param name="nearestBravavelCentreService">The Injected Nearest Branch Service.</param>
    /// <param name="deviceService">The Injected Device Service.</param>
    /// <param name="fileViewingService">The Injected Pdf Viewer.</param>
    /// <param name="navigationService">The Injected Navigation Service.</param>
    /// <param name="preferencesService">The Injected Storage Service.</param>
    /// <param name="dialogService">The Injected User Feedback Service.</param>
    /// <param name="myBravavelUrlHandlerService">The Injected Redirect Service.</param>
    /// <param name="localDataService">The Injected Saved Claim Store.</param>
    /// <param name="analyticsService">The Injected Analytics Service.</param>
    /// <param name="ssoService">The Injected Claim Flow Service.</param>
    /// <param name="mainThreadDispatcher">The Injected Main Thread Dispatcher.</param>
    public StartClaimViewModel(
        Lazy<IModalityService> modalityService,
        Lazy<IConfigurationService> configurationService,
        Lazy<INearestBranchService> nearestBravavelCentreService,
        Lazy<IDeviceService> deviceService,
        Lazy<IPdfViewer> fileViewingService,
        Lazy<INavigationService> navigationService,
        Lazy<IStorageService> preferencesService,
        Lazy<IUserFeedbackService> dialogService,
        Lazy<IRedirectService> myBravavelUrlHandlerService,
        Lazy<ISavedClaimStore> localDataService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IClaimFlowService> ssoService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        : base(analyticsService, ssoService)
    {
        this.saveSemaphoreSlim = new SemaphoreSlim(1);
        this.services = new ObservableCollection<ClaimForm>();
        this.modalityService = modalityService;
        this.configurationService = configurationService;
        this.nearestBravavelCentreService = nearestBravavelCentreService;
        this.deviceService = deviceService;
        this.fileViewingService = fileViewingService;
        this.navigationService = navigationService;
        this.preferencesService = preferencesService;
        this.dialogService = dialogService;
        this.myBravavelUrlHandlerService = myBravavelUrlHandlerService;
        this.analyticsService = analyticsService;
        this.ssoService = ssoService;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.localDataService = localDataService;

        // Checks
        this.AddValidationRule(vm => vm.CurrentService, vm => vm.CurrentService != null, AppResources.ClaimScreenEnsureServiceSelected);
        // This rule passes when no service is selected, when the service has no criteria, or when
        // the criteria were confirmed. Its empty message means the rule blocks the claim without
        // showing any text.
        this.AddValidationRule(vm => vm.IsClaimingCriteriaMet, vm => vm.CurrentService == null || !vm.CurrentService.HasCriteria || vm.IsClaimingCriteriaMet.GetValueOrDefault(false), string.Empty);

        // Loading runs fire-and-forget on the thread pool, so Services stays empty until the
        // modality fetch completes.
        _ = Task.Run(this.InitialiseAsync);
    }

    /// <summary>
    /// Gets the services.
    /// </summary>
    public ObservableCollection<ClaimForm> Services
    {
        get
        {
            return this.services;
        }
    }

    /// <summary>
    /// Gets the service filter text.
    /// </summary>
    public string ServiceFilterText
    {
        get
        {
            return this.serviceFilterText;
        }

        private set
        {
            // The list is re-filtered only when the text actually changes; the work runs off the
            // calling thread.
            if (this.SetProperty(ref this.serviceFilterText, value))
            {
                _ = Task.Run(this.FilterServicesAsync);
            }
        }
    }

    /// <summary>
    /// Gets or sets the current service.
    /// </summary>
    public ClaimForm CurrentService
    {
        get
        {
            return this.currentService;
        }

        set
        {
            if (!this.SetProperty(ref this.currentService, value))
            {
                return;
            }

            // A newly chosen service must have its criteria confirmed again, so the answer is
            // cleared back to null here.
            this.IsClaimingCriteriaMet = default;
            // Runs only after a real change, so selecting the same service again does not
            // re-render the description.
            _ = Task.Run(this.OnCurrentServiceChangedAsync);
        }
    }

    /// <summary>
    /// Gets a value indicating whether the claiming criteria is met.
    /// </summary>
    public bool? IsClaimingCriteriaMet
    {
        get
        {
            return this.isClaimingCriteriaMet;
        }

        private set
        {
            _ = this.SetProperty(ref this.isClaimingCriteriaMet, value);
        }
    }

    /// <summary>
    /// Gets the current service description.
    /// </summary>
    public string CurrentServiceDescriptionHtml
    {
        get
        {
            return this.serviceDescriptionHtml;
        }

        private set
        {
            _ = this.SetProperty(ref this.serviceDescriptionHtml, value);
        }
    }

    /// <summary>
    /// Gets the next text.
    /// </summary>
    public string NextText
    {
        get
        {
            return this.nextButtonText;
        }

        private set
        {
            _ = this.SetProperty(ref this.nextButtonText, value);
        }
    }

    /// <summary>
    /// Gets or sets the selected member id.
    /// </summary>
    public long? SelectedMemberId
    {
        get
        {
            return this.selectedMemberId;
        }

        set
        {
            // Unlike the other properties, this setter raises no property-changed notification.
            this.selectedMemberId = value;
        }
    }

    /// <summary>
    /// Gets the start claim command.
    /// </summary>
    public RelayCommand StartClaimCommand
    {
        get
        {
            // The command is created on first access and reused; it awaits the whole start
            // sequence inside the async lambda.
            return this.startClaimCommand ??= new RelayCommand(async () => await this.StartClaimAsync());
        }
    }

    /// <summary>
    /// Gets the clear filter text command.
    /// </summary>
    public RelayCommand ClearFilterTextCommand
    {
        get
        {
            return this.clearFilterTextCommand ??= new RelayCommand(this.ClearFilter);
        }
    }

    /// <summary>
    /// Gets the open description url command.
    /// </summary>
    public RelayCommand<string> DescriptionUrlOpenedCommand
    {
        get
        {
            return this.descriptionUrlOpenedCommand ??= new RelayCommand<string>(this.DescriptionUrlOpened);
        }
    }

    /// <summary>
    /// Gets the claim flow type.
    /// </summary>
    private ClaimFlowType ClaimFlowType
    {
        get
        {
            // A null CurrentService and a null FormType both give Offline. For Basic forms the
            // flow depends on ModalityId: a ModalityId of 1 gives RetailDental, and any other
            // value gives RetailStandard.
            return this.CurrentService?.FormType switch
            {
                null => ClaimFlowType.Offline,
                ClaimFormType.Basic => this.CurrentService.ModalityId == 1 ? ClaimFlowType.RetailDental : ClaimFlowType.RetailStandard,
                ClaimFormType.BasicNoReceipt => ClaimFlowType.RetailNoReceipts,
                ClaimFormType.Web => ClaimFlowType.WebSso,
                ClaimFormType.OshcMedical => ClaimFlowType.OshcMedicalProvider,
                ClaimFormType.DomesticMedical => ClaimFlowType.DomesticMedical,
                ClaimFormType.Pharmacy => ClaimFlowType.Pharmacy,
                ClaimFormType.Other => ClaimFlowType.OshcOther,
                ClaimFormType.Generic => ClaimFlowType.Generic,
                _ => ClaimFlowType.Offline,
            };
        }
    }

    /// <inheritdoc/>
    /// <returns>A <see cref="Task{TResult}"/> representing the asynchronous operation.</returns>
    public Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> parameters, bool isFromSearch)
    {
        // Only the exact key "claim.start" is handled; any other url returns false to report that
        // nothing was done.
        if (url != ClaimStartKey)
        {
            return Task.FromResult(false);
        }

        this.navigationService.Value.NavigateTo(TabNavigationService.ClaimTabId);
        return Task.FromResult(true);
    }

    /// <summary>
    /// Tries to load the saved claim for any service and continues it.
    /// </summary>
    /// <returns>A task representing the operation.</returns>
    public async Task RestoreSavedClaimAsync()
    {
        // The wait indicator is shown before the lookup and dismissed in the finally block, so it
        // closes even if loading or starting throws.
        await this.dialogService.Value.ShowWaitAsync();

        try
        {
            var data = await this.localDataService.Value.GetSavedClaimDataAsync();

            // A restore needs a saved record with at least one ClaimData entry and a recorded
            // modality; otherwise nothing happens.
            if (data != null && data.ClaimData?.Count > 0 && data.ClaimStartedModality != null)
            {
                // Setting CurrentService resets IsClaimingCriteriaMet to null, so the true value
                // must be assigned after it to pass validation.
                this.CurrentService = data.ClaimStartedModality;
                this.IsClaimingCriteriaMet = true;
                await this.StartClaimAsync();
            }
        }
        finally
        {
            await this.dialogService.Value.DismissWaitAsync();
        }
    }

    private async Task InitialiseAsync()
    {
        // This assignment sets DotLiquid's static naming convention so template variables match
        // the C# property names as declared, such as Title or PhoneNumber. It must run before any
        // description template is parsed.
        Template.NamingConvention = new CSharpNamingConvention();
        await this.LoadServicesAsync();
    }

    private async Task LoadServicesAsync()
    {
        // The modality list is materialised once into allServices; later filtering only reads this
        // copy.
        var services = await this.modalityService.Value.GetModalitiesAsync();
        this.allServices = services.ToList();
        await this.FilterServicesAsync();
    }

    private async Task FilterServicesAsync()
    {
        // The wait ensures two overlapping filter requests cannot interleave their Clear and Add
        // calls on Services.
        await this.saveSemaphoreSlim.WaitAsync();

        try
        {
            IEnumerable<ClaimForm> filteredServices;
            // The filter is lower-cased but not trimmed, so leading or trailing spaces are part of
            // the match.
            var trimmedFilter = this.ServiceFilterText?.ToLower();

            if (!string.IsNullOrEmpty(trimmedFilter))
            {
                // The match is a case-insensitive substring test; for example, the filter "OPT"
                // lowers to "opt" and matches a service named "Optical". The query is deferred and
                // is only enumerated inside the main-thread callback.
                filteredServices = this.allServices.Where(x => x.Name.ToLower().Contains(trimmedFilter));
            }
            else
            {
                filteredServices = this.allServices;
            }

            // Services is a bound ObservableCollection, so it is changed only on the main thread.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                this.Services.Clear();

                // Before the initial load, allServices is null with an empty filter, so this guard
                // leaves the list cleared and empty.
                if (filteredServices != null)
                {
                    // Services are shown in ascending DisplayOrder regardless of the order in
                    // which the modality service returned them.
                    foreach (var service in filteredServices.OrderBy(service => service.DisplayOrder))
                    {
                        this.Services.Add(service);
                    }
                }
            });
        }
        finally
        {
            this.saveSemaphoreSlim.Release();
        }
    }

    private void ClearFilter()
    {
        // The property is reset on the main thread, and its setter then triggers a fresh,
        // unfiltered rebuild if the text was not already null.
        _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
        {
            this.ServiceFilterText = null;
        });
    }

    private void DescriptionUrlOpened(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        if (url.StartsWith(TelScheme, StringComparison.InvariantCultureIgnoreCase))
        {
            var phoneNumber = HttpUtility.UrlDecode(url.Remove(0, TelScheme.Length).Replace(WebUtility.UrlEncode("."), "."));
            this.deviceService.Value.MakeACall(phoneNumber);
        }
        else if (url.StartsWith(MailtoScheme, StringComparison.InvariantCultureIgnoreCase))
        {
            var email = HttpUtility.UrlDecode(url.Remove(0, MailtoScheme.Length));
            // Only the decoded address is passed; subject and body are left null.
            this.deviceService.Value.StartEmail(email, null, null);
        }
        else if (url.StartsWith(PopupScheme, StringComparison.InvariantCultureIgnoreCase))
        {
            var name = HttpUtility.UrlDecode(url.Remove(0, PopupScheme.Length));

            // Popup names are compared exactly and case-sensitively; any name other than the two
            // known ones opens nothing.
            if (name == TypeExclusions)
            {
                this.navigationService.Value.NavigateTo(TabNavigationService.GenericTabId, DialogService.PopupScreenType.Exclusions);
            }
            else if (name == TypeCopayment)
            {
                this.navigationService.Value.NavigateTo(TabNavigationService.GenericTabId, DialogService.PopupScreenType.CoPayment);
            }
        }
        else if (Uri.TryCreate(url, UriKind.Absolute, out Uri uriResult))
        {
            // Any other absolute URI is treated as a downloadable PDF and viewed fire-and-forget,
            // with failures reported through the given resource message.
            _ = this.fileViewingService.Value.DownloadAndViewPdfAsync(uriResult, AppResources.ClaimFormDownloadFail, AppResources.GenericFormName);
        }

        // The event is logged for every non-empty url, including ones that matched no branch, with
        // the raw url as its value.
        this.analyticsService.Value.LogEvent(StringTable.Text129, new List<KeyValuePair<string, string>>()
        {
            new (StringTable.Text019, url),
        }, false, false, null);
    }

    private async Task StartClaimAsync()
    {
        // Validation runs first so both rules must pass; the null check then guards the calls
        // below, which dereference CurrentService.
        var isValid = await this.ValidateAsync();

        if (this.CurrentService == null || !isValid)
        {
            return;
        }

        // The selection analytics event is logged before the form-type check, so offline services
        // are logged too, even though they start nothing.
        this.Modality_Selected();

        var clientFormType = this.CurrentService.FormType;

        // Offline services have no in-app flow, so starting simply stops here.
        if (clientFormType == ClaimFormType.Offline)
        {
            return;
        }

        if (clientFormType == ClaimFormType.Web)
        {
            await this.ProceedWithSipAuth();
        }
        else
        {
            // Every other form type is mapped through ClaimFlowType, and the selected member id,
            // which may be null, is passed along.
            await this.ssoService.Value.StartClaimAsync(this.ClaimFlowType, this.CurrentService, this.SelectedMemberId);
        }
    }

    private async Task ProceedWithSipAuth()
    {
        var hasShownMessageKey = "MyBravavel_PathwaySipClaimMessage_HasShownMessage";
        // A missing preference counts as not shown, so the prompt appears on first use.
        var isSipMessageShowBefore = await this.preferencesService.Value.GetBoolAsync(hasShownMessageKey);
        if (!isSipMessageShowBefore.GetValueOrDefault(false))
        {
            var needToProceed = await this.dialogService.Value.ShowMessage(AppResources.LeavingAppMessage, AppResources.LeavingAppMessageTitle, AppResources.Yes,    AppResources.No, null);
            // The flag is saved whether the user chose Yes or No, so this prompt appears at most
            // once while the preference is kept.
            await this.preferencesService.Value.SaveBoolAsync(hasShownMessageKey, true);
            if (!needToProceed)
            {
                return;
            }
        }

        var result = false;

        try
        {
            // Get the url string.
            var navigationUrl = string.Format(ClaimServicesPathFormat, this.CurrentService.ModalityId);
            // The modality id is placed in the query; for example, ModalityId 7 gives
            // "claims/claim-services?modality=7".
            result = await this.myBravavelUrlHandlerService.Value.RedirectToMyBravavelUrlAsync(navigationUrl, true, true, true);
        }
        catch (Exception)
        {
        }

        // A thrown exception leaves result false, so both a thrown redirect and a false return
        // show the same generic server error snackbar.
        if (!result)
        {
            this.dialogService.Value.ShowSnackBar(AppResources.GenericServerError, SnackBarStyle.Default, null, null, false);
        }
    }

    private void Modality_Selected()
    {
        // The membership category pairs are extended with the service name before the event is
        // logged.
        var modalityDetails = this.analyticsService.Value.MembershipCategoryData();

        modalityDetails.Add(new KeyValuePair<string, string>(StringTable.Text021, this.currentService.Name));
        this.analyticsService.Value.LogEvent(StringTable.Text090, modalityDetails, false, false, null);
    }

    private void SetNextButtonText_CurrentService()
    {
        if (this.CurrentService == null)
        {
            this.NextText = default;
            return;
        }

        // Offline clears the button text and Web uses the plain next label; every other type,
        // including a null FormType, falls through to the start-claim label.
        if (this.CurrentService.FormType != null)
        {
            switch (this.CurrentService.FormType)
            {
                case ClaimFormType.Offline:
                    this.NextText = default;
                    return;
                case ClaimFormType.Web:
                    this.NextText = AppResources.NextButton;
                    return;
            }
        }

        this.NextText = AppResources.ClaimScreenSelectServiceStartButton;
    }

    private Template GetDescriptionTemplate(ClaimForm service)
    {
        // With no service, an empty template is parsed, so rendering yields empty HTML.
        return Template.Parse(service != null ? service.DescriptionHtml : string.Empty);
    }

    private async Task OnCurrentServiceChangedAsync()
    {
        await this.LoadServiceData();
    }

    private async Task LoadServiceData()
    {
        // The same semaphore used by filtering is taken here, so a description render waits for
        // any list rebuild in progress.
        await this.saveSemaphoreSlim.WaitAsync();

        try
        {
            // If the selection was cleared, the previous description and button text are left as
            // they are.
            if (this.CurrentService == null)
            {
                return;
            }

            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.SetNextButtonText_CurrentService());

            var nearestBravavelCentre = this.nearestBravavelCentreService.Value.LastFoundNearestCentre;
            // The configured phone number depends on whether a nearest centre has already been
            // found; for example, a null centre selects the default claim-services number.
            var phoneNumberConfigurationKey = nearestBravavelCentre == null ? ConfigurationKeys.ClaimServicesDefaultPhoneNumber : ConfigurationKeys.ClaimServicesNearestCentrePhoneNumber;

            var phoneNumber = await this.configurationService.Value.GetStringAsync(phoneNumberConfigurationKey);

            var template = this.GetDescriptionTemplate(this.CurrentService);

            var serviceDescriptionData = new ServiceDescriptionData
            {
                Title = this.CurrentService?.Name,
                Email = AppResources.ClaimServiceSelectionEmailAddress,
                PhoneNumber = phoneNumber,
                NearestBravavelCentre = nearestBravavelCentre,
            };

            // The description HTML is rendered as a DotLiquid template against the title, email,
            // phone number and nearest centre values, which the template reads under their C#
            // names.
            var descriptionHtml = template.Render(Hash.FromAnonymousObject(serviceDescriptionData));

            // The rendered HTML is assigned on the main thread because the view binds to it.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.CurrentServiceDescriptionHtml = descriptionHtml);
        }
        finally
        {
            this.saveSemaphoreSlim.Release();
        }
    }
}
