/*
 * Drives the extras (benefits) screen for one membership. It loads the covered people into
 * Members, picks a starting person, and loads that person's extras usage into a tree of Items,
 * along with a header banner, a footer message and a service-selection message type. Loading runs
 * in background tasks, each tied to its own CancellationTokenSource: one for the member list and
 * one for extras. UI-bound state changes go through the main-thread dispatcher. A one-slot
 * semaphore keeps the phases of an extras load apart from the product-sheet and selection-seen
 * commands. Messenger messages trigger a member reload or a reset, and deactivation unregisters
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Input;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Constants;

namespace App.Claims;

/// <summary>
/// Defines the <see cref="ICancellable" />.
/// </summary>
internal sealed class ICancellable : MessengerViewModel, IActivatable, INotifyPropertyChanged, IBenefitsViewModel
{
    /// <summary>
    /// Defines the <see cref="ExtrasRootNavStackParameter" />.
    /// </summary>
    public const string ExtrasRootNavStackParameter = "extrasroot";

    /// <summary>
    /// Fixed absolute address that ShowContactUs passes to the device capabilities service.
    /// </summary>
    private static readonly Uri GooglePlayStoreUrl = new("https://play.google.com/store/apps/details?id=com.example.app", UriKind.Absolute);
    private readonly Lazy<MembershipService> productsHelper;
    private readonly Lazy<IExtrasUsageService> serviceUseCase;
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly Lazy<CoverDetailsService> mediaService;
    private readonly Lazy<IDeviceCapabilities> webBrowserService;
    private readonly Lazy<ISecureKeyStore> secureKeyStore;
    private readonly Lazy<ILoggingService> loggingService;
    private readonly Lazy<IRemoteConfiguration> configurationService;
    private readonly Lazy<IExtendedDialogService> dialogService;
    private readonly Lazy<ISavedClaimStore> existingClaimChecker;
    private readonly Lazy<NavigationService> navigationService;
    private readonly Lazy<IDateFormatter> formatterService;
    private readonly Lazy<IMainThreadDispatcher> invokeMainThread;
    private readonly Lazy<ISharedMessenger> sharedMessenger;
    /// <summary>
    /// Turns usage records into the nodes held in Items: a bonus node via CreateNode and service
    /// trees via BuildBenefitTree.
    /// </summary>
    private readonly BenefitTreeBuilder extrasItemStructureManager;
    /// <summary>
    /// Initial count 1 makes this a mutual-exclusion lock shared by LoadExtrasAsync,
    /// ServiceSelectionSeenAsync and ShowProductSheetAsync.
    /// </summary>
    private readonly SemaphoreSlim refreshDataSemaphore = new(1);
    private CoveredPerson? loggedInPerson;
    private PersonDetails? selectedPerson;
    /// <summary>
    /// Cached by the SelectedPerson setter for navigation and claim checks; it keeps the last
    /// selected id because the setter returns before assigning when the new value is null.
    /// </summary>
    private long? selectedPersonId;
    /// <summary>
    /// Cancelled and replaced by every LoadExtras call, so only the newest extras load publishes
    /// results.
    /// </summary>
    private CancellationTokenSource? extrasDataToken;
    /// <summary>
    /// Cancelled and replaced by every ReloadMembers call, and cancelled by ResetViewModelData.
    /// </summary>
    private CancellationTokenSource? reloadToken;
    /// <summary>
    /// Starts true so the screen shows as busy until the first extras load or reset finishes.
    /// </summary>
    private bool isBusy = true;
    private bool? hasClaimsAuthority;
    private bool showCoverHasNotStartedYet;
    private string? footerMessage;
    private ServiceBannerModel? headerMessage;
    private ServiceSelectionMessageType serviceSelectionMessageType;
    private bool isEmpty = true;
    /// <summary>
    /// Gates ServiceSelectionMessageSeenCommand; set true only after the service-selection message
    /// has been shown.
    /// </summary>
    private bool serviceSelectionSeenComplete;
    private ServiceSelection? serviceSelectionModel;
    private readonly CommunityToolkit.Mvvm.Input.RelayCommand refreshDataCommand;
    private readonly CommunityToolkit.Mvvm.Input.RelayCommand showProductSheetCommand;
    private readonly CommunityToolkit.Mvvm.Input.RelayCommand showContactUsCommand;
    private readonly CommunityToolkit.Mvvm.Input.RelayCommand serviceSelectionMessageSeenCommand;
    private readonly CommunityToolkit.Mvvm.Input.RelayCommand<string> makeClaimCommand;
    private readonly CommunityToolkit.Mvvm.Input.RelayCommand<int> navigateToChildCommand;
    private readonly ObservableCollection<PersonDetails> members = new();
    private readonly ObservableCollection<ServiceBenefit> itemsInternal = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="ICancellable"/> class.
    /// </summary>
    /// <param name="dialogService">the dialog service.</param>
    /// <param name="productsHelper">the membership service.</param>
    /// <param name="serviceUseCase">the extras usage service.</param>
    /// <param name="analyticsTracker">the analytics tracker.</param>
    /// <param name="mediaService">the cover details service.</param>
    /// <param name="webBrowserService">the device capabilities.</param>
    /// <param name="secureKeyStore">the secure key store.</param>
    /// <param name="loggingService">the logging service.</param>
    /// <param name="configurationService">the remote configuration.</param>
    /// <param name="existingClaimChecker">the saved claim store.</param>
    /// <param name="navigationService">the navigation service.</param>
    /// <param name="formatterService">the date formatter.</param>
    /// <param name="invokeMainThread">the main thread dispatcher.</param>
    /// <param name="sharedMessenger">the shared messenger.</param>
    public ICancellable(
        Lazy<IExtendedDialogService> dialogService,
        Lazy<MembershipService> productsHelper,
        Lazy<IExtrasUsageService> serviceUseCase,
        Lazy<IAnalyticsTracker> analyticsTracker,
        Lazy<CoverDetailsService> mediaService,
        Lazy<IDeviceCapabilities> webBrowserService,
        Lazy<ISecureKeyStore> secureKeyStore,
        Lazy<ILoggingService> loggingService,
        Lazy<IRemoteConfiguration> configurationService,
        Lazy<ISavedClaimStore> existingClaimChecker,
        Lazy<NavigationService> navigationService,
        Lazy<IDateFormatter> formatterService,
        Lazy<IMainThreadDispatcher> invokeMainThread,
        Lazy<ISharedMessenger> sharedMessenger)
    {
        this.dialogService = dialogService;
        this.productsHelper = productsHelper;
        this.serviceUseCase = serviceUseCase;
        this.analyticsTracker = analyticsTracker;
        this.mediaService = mediaService;
        this.existingClaimChecker = existingClaimChecker;
        this.webBrowserService = webBrowserService;
        this.secureKeyStore = secureKeyStore;
        this.loggingService = loggingService;
        this.configurationService = configurationService;
        this.formatterService = formatterService;
        this.navigationService = navigationService;
        this.invokeMainThread = invokeMainThread;
        this.sharedMessenger = sharedMessenger;
        // Built here rather than injected, so each view model owns its own builder.
        extrasItemStructureManager = new BenefitTreeBuilder();
        refreshDataCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(RefreshData);
        showProductSheetCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ShowProductSheet);
        showContactUsCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ShowContactUs);
        // The predicate reads the flag each time CanExecute is queried, so
        // DetermineServiceSelectionIsOnAsync must call NotifyCanExecuteChanged after setting it.
        serviceSelectionMessageSeenCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ServiceSelectionSeenCommand, () => serviceSelectionSeenComplete);
        makeClaimCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<string>(MakeClaim);
        navigateToChildCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<int>(NavigateToChild);
        // Registers for messages and starts the first member load at construction, so data begins
        // loading before any activation.
        RegisterMessagesToShareMessenger();
    }

    /// <summary>
    /// Gets the command to refresh data.
    /// </summary>
    public CommunityToolkit.Mvvm.Input.RelayCommand RefreshDataCommand => refreshDataCommand;

    /// <summary>
    /// Gets the command to show the product sheet.
    /// </summary>
    public CommunityToolkit.Mvvm.Input.RelayCommand ShowProductSheetCommand => showProductSheetCommand;

    /// <summary>
    /// Gets the command to show the contact us page.
    /// </summary>
    public CommunityToolkit.Mvvm.Input.RelayCommand ShowContactUsCommand => showContactUsCommand;

    /// <summary>
    /// Gets the command to mark the service selection message as seen.
    /// </summary>
    public CommunityToolkit.Mvvm.Input.RelayCommand ServiceSelectionMessageSeenCommand => serviceSelectionMessageSeenCommand;

    /// <summary>
    /// Gets the command to make a claim.
    /// </summary>
    public CommunityToolkit.Mvvm.Input.RelayCommand<string> MakeClaimCommand => makeClaimCommand;

    /// <summary>
    /// Gets the command to navigate to child.
    /// </summary>
    public CommunityToolkit.Mvvm.Input.RelayCommand<int> NavigateToChildCommand => navigateToChildCommand;

    /// <summary>
    /// Gets the individuals covered by the policy for the dropdown.
    /// </summary>
    public ObservableCollection<PersonDetails> Members => members;

    /// <summary>
    /// Gets the collection of Extras Service Categories and their items.
    /// </summary>
    public ObservableCollection<ServiceBenefit> Items => itemsInternal;

    /// <summary>
    /// Gets the header message to display.
    /// </summary>
    public ServiceBannerModel? HeaderMessage
    {
        get => headerMessage;
        private set => SetProperty(ref headerMessage, value);
    }

    /// <summary>
    /// Gets or sets the person currently selected.
    /// </summary>
    public PersonDetails? SelectedPerson
    {
        get => selectedPerson;
        set
        {
            // Captured before SetProperty so the code below can tell a first selection (old is
            // null) from a switch between people.
            var old = SelectedPerson;

            // SetProperty returns false when the value is unchanged, so selecting the same person
            // again triggers no reload.
            if (!SetProperty(ref selectedPerson, value))
            {
                return;
            }

            if (value is null)
            {
                // Clearing the selection, as ResetViewModelData does, starts no extras load.
                return;
            }

            // PersonId is still allowed to be null here, in which case 0 is cached; LoadExtras
            // then declines to load.
            selectedPersonId = SelectedPerson!.PersonId.GetValueOrDefault();

            if (old is not null)
            {
                // Only on a switch between people. This writes the isEmpty field directly, so no
                // change notification fires for it here; LoadExtrasAsync later publishes IsEmpty
                // through the property.
                isEmpty = false;
                IsBusy = false;
                Items.Clear();

                // Logs only when either side has a suffix above zero: old suffix 0 and new suffix
                // 1 logs, but both 0 does not.
                if (old.PersonSuffix > 0 || SelectedPerson?.PersonSuffix > 0)
                {
                    analyticsTracker.Value.LogEvent(AnalyticsEvents.ExtrasPersonButtonSelected);
                }
            }

            // Passes false, so the usage service is not asked for reloaded data; RefreshData is
            // the path that passes true.
            LoadExtras(false);
        }
    }

    /// <summary>
    /// Gets a value indicating whether the person selected has extras authority.
    /// </summary>
    public bool? HasClaimsAuthority
    {
        get => hasClaimsAuthority;
        private set => SetProperty(ref hasClaimsAuthority, value);
    }

    /// <summary>
    /// Gets a value indicating whether the viewmodel is busy performing work.
    /// </summary>
    public bool IsBusy
    {
        get => isBusy;
        private set => SetProperty(ref isBusy, value);
    }

    /// <summary>
    /// Gets a value indicating whether there are no Extras Services for the member.
    /// </summary>
    public bool IsEmpty
    {
        get => isEmpty;
        private set => SetProperty(ref isEmpty, value);
    }

    /// <summary>
    /// Gets a value indicating whether the selected person's cover has not started yet.
    /// </summary>
    public bool ShowCoverHasNotStartedYet
    {
        get => showCoverHasNotStartedYet;
        private set => SetProperty(ref showCoverHasNotStartedYet, value);
    }

    /// <summary>
    /// Gets the services selection feature.
    /// </summary>
    public ServiceSelection? ServiceSelectionFeature => serviceSelectionModel;

    /// <summary>
    /// Gets the service selection message type.
    /// </summary>
    public ServiceSelectionMessageType ServiceSelectionMessageType
    {
        get => serviceSelectionMessageType;
        private set => SetProperty(ref serviceSelectionMessageType, value);
    }

    /// <summary>
    /// Gets the footer message to display.
    /// </summary>
    public string? FooterMessage
    {
        get => footerMessage;
        private set => SetProperty(ref footerMessage, value);
    }

    /// <summary>
    /// Shows the top up bonus learn more dialog.
    /// </summary>
    public void ShowTopUpBonusLearnMore() => _ = Task.Run(ShowTopUpBonusLearnMoreAsync);

    /// <inheritdoc />
    protected override void OnDeactivated()
    {
        // Unregisters the two message types that RegisterMessagesToShareMessenger registers in the
        // constructor.
        sharedMessenger.Value.Unregister<RefreshRequestedMessage>(this);
        sharedMessenger.Value.Unregister<AuthorityChangedMessage>(this);

        // Cancels pending loads and clears the lists before the base deactivation runs.
        ResetViewModelData();

        base.OnDeactivated();
    }

    private void RegisterMessagesToShareMessenger()
    {
        sharedMessenger.Value.Register<RefreshRequestedMessage>(this, OnRefreshRequested);
        sharedMessenger.Value.Register<AuthorityChangedMessage>(this, OnAuthorityChanged);
        // Member loading starts right after registration, so a refresh message can arrive while
        // this first load is still running.
        ReloadMembers();
    }

    private void OnAuthorityChanged(object recipient, AuthorityChangedMessage message)
    {
        // An authority change clears everything but starts no reload; data returns on the next
        // successful refresh message.
        ResetViewModelData();
    }

    private void OnRefreshRequested(object recipient, RefreshRequestedMessage message)
    {
        // A failed refresh leaves the current data in place.
        if (!message.Success)
        {
            return;
        }

        ReloadMembers();
    }

    private void ResetViewModelData()
    {
        // Cancels both kinds of load first so neither one publishes into the state being cleared.
        extrasDataToken?.Cancel();
        reloadToken?.Cancel();
        // Not awaited; the clearing runs later on the main thread. Setting SelectedPerson to null
        // hits the setter's null return, so no load starts.
        _ = invokeMainThread.Value.InvokeOnMainThreadAsync(() =>
        {
            Members.Clear();
            Items.Clear();
            HasClaimsAuthority = null;
            IsBusy = false;
            SelectedPerson = null;
        });
    }

    private void ReloadMembers()
    {
        // Cancels any member load still running before starting a new one.
        reloadToken?.Cancel();
        reloadToken = new CancellationTokenSource();
        // Passing the token to Task.Run skips the work if it is cancelled before it starts.
        _ = Task.Run(ReloadMembersSafelyAsync, reloadToken.Token);
    }

    private async Task ReloadMembersSafelyAsync()
    {
        try
        {
            // Reads the reloadToken field when the task runs, not the source created alongside it.
            await LoadMembersAsync(reloadToken!.Token);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception exception)
        {
            // Any other failure is logged and swallowed, leaving Members as it was.
            await loggingService.Value.LogHandledExceptionAsync(exception);
        }
    }

    private async Task LoadMembersAsync(CancellationToken cancellationToken)
    {
        // If membership data is not ready, returns without touching Members or the selection.
        if (!await productsHelper.Value.IsReadyAsync())
        {
            return;
        }

        // Checked after the readiness wait, which takes no token.
        cancellationToken.ThrowIfCancellationRequested();
        // Kept for SelectInitialPerson, which prefers this person.
        loggedInPerson = productsHelper.Value.Membership?.LoggedInPerson;
        // The covered persons are read off the main thread; only the collection updates below run
        // on it.
        var personsCovered = productsHelper.Value.GetPersonsCovered();

        await invokeMainThread.Value.InvokeOnMainThreadAsync(() =>
        {
            Members.Clear();

            foreach (var person in personsCovered)
            {
                Members.Add(person);
            }

            // Keeps the current selection if it is still in the new list, judged by PersonDetails
            // equality. Otherwise a new person is chosen, and the setter then starts an extras
            // load.
            if (SelectedPerson is null || !Members.Contains(SelectedPerson))
            {
                SelectInitialPerson();
            }
        });
    }

    private void SelectInitialPerson()
    {
        // Matches by PersonId; if the logged-in person is not in the list, the result is null and
        // the fallback below applies.
        if (loggedInPerson is not null)
        {
            SelectedPerson = Members.FirstOrDefault(member => member.PersonId == loggedInPerson.PersonId);
        }

        // Falls back to the first member; an empty list leaves the selection null, so nothing
        // loads.
        if (SelectedPerson is null)
        {
            SelectedPerson = Members.FirstOrDefault();
        }
    }

    private void LoadExtras(bool isReloadedData = false)
    {
        // Cancels before the null checks, so even a selection that cannot load stops the previous
        // load.
        extrasDataToken?.Cancel();
        var person = SelectedPerson;

        // A person without a PersonId cannot be queried, so no new token is created.
        if (person is null || person.PersonId is null)
        {
            return;
        }

        extrasDataToken = new CancellationTokenSource();
        var cancellationToken = extrasDataToken.Token;

        try
        {
            // Not awaited; LoadExtrasAsync catches its own errors and uses the same token to give
            // up early.
            _ = Task.Run(() => LoadExtrasAsync(isReloadedData, cancellationToken), cancellationToken);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Load extras task.
    /// </summary>
    /// <returns>A <see cref="Task"/> to load the extras of the selected person.</returns>
    private async Task LoadExtrasAsync(bool isReloadedData, CancellationToken cancellationToken)
    {
        // Rechecked on the background thread because the selection may have changed since
        // LoadExtras ran.
        if (SelectedPerson?.PersonId is null)
        {
            return;
        }

        // Defaults to false, and the finally block publishes it as HasClaimsAuthority, so any
        // failure before the authority check shows no authority.
        var isHasClaimAuthority = false;

        try
        {
            try
            {
                // The lock is released inside the main-thread callback below, not on this thread.
                // This keeps it held until the UI reset has actually run.
                await refreshDataSemaphore.WaitAsync(cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                await invokeMainThread.Value.InvokeOnMainThreadAsync(() =>
                {
                    try
                    {
                        IsBusy = true;
                        Items.Clear();
                        IsEmpty = true;
                        HeaderMessage = null;
                        ShowCoverHasNotStartedYet = false;
                        HasClaimsAuthority = null;
                        // The footer starts with the plain renewal message;
                        // UpdateFooterMessageWithRenewalDate may add a cache timestamp later.
                        FooterMessage = AppResources.ExtrasRenewalDateMessage;
                    }
                    finally
                    {
                        refreshDataSemaphore.Release();
                    }
                });

                // PersonId ?? 0 only guards the type; the check at the top already required a
                // PersonId.
                isHasClaimAuthority = await productsHelper.Value.IsInClaimsAuthorityAsync(SelectedPerson?.PersonId ?? 0);

                // Without claims authority no usage is fetched. The UI is shown as not empty with
                // no items, and the finally block still publishes HasClaimsAuthority as false.
                if (!isHasClaimAuthority)
                {
                    // Disables the selection-seen command's predicate, though no change
                    // notification is raised here.
                    serviceSelectionSeenComplete = false;
                    await refreshDataSemaphore.WaitAsync(cancellationToken);
                    await invokeMainThread.Value.InvokeOnMainThreadAsync(() =>
                    {
                        try
                        {
                            IsBusy = false;
                            Items.Clear();
                            IsEmpty = false;
                            ShowCoverHasNotStartedYet = false;
                        }
                        finally
                        {
                            refreshDataSemaphore.Release();
                        }
                    });

                    return;
                }

                // Reset before fetching so a previous person's selection state does not carry
                // over.
                ServiceSelectionMessageType = ServiceSelectionMessageType.NoServicesToSelect;
                serviceSelectionModel = null;

                // Keyed by the person's suffix, not the PersonId; isReloadedData is passed through
                // from RefreshData or the setter.
                ServiceSummary? extrasUsage = await serviceUseCase.Value.GetExtrasUsageAsync(SelectedPerson?.PersonSuffix ?? 0, isReloadedData, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                // Returning here still runs the finally block. Items was cleared at the start, so
                // IsEmpty becomes true and no banner is loaded.
                if (extrasUsage is null || !extrasUsage.Services.Any())
                {
                    return;
                }

                UpdateFooterMessageWithRenewalDate(extrasUsage.LastUpdatedOn);
                ClaimDetails? first = extrasUsage.Services.FirstOrDefault();

                // Only the first service's first period decides. If its level of cover is
                // NotCoveredYet, no items are built at all.
                bool shouldShowCoverHasNotStartedYet = first?.Periods?.FirstOrDefault()?.LevelOfCover == LevelOfCoverType.NotCoveredYet;

                if (shouldShowCoverHasNotStartedYet)
                {
                    // Items stays empty, so the finally block sets IsEmpty to true and
                    // LoadBannerDataAsync returns null.
                    await invokeMainThread.Value.InvokeOnMainThreadAsync(() => ShowCoverHasNotStartedYet = true);

                    return;
                }

                // Items is an observable collection bound to the UI, so it is filled on the main
                // thread.
                await invokeMainThread.Value.InvokeOnMainThreadAsync(() =>
                {
                    CreateViewStructure(extrasUsage.Services.ToList(), extrasUsage.Bonus);
                });

                // Complex products never get service-selection handling.
                if (productsHelper.Value.IsComplexProduct == true)
                {
                    return;
                }

                ServiceSelection? extrasServiceSelection = extrasUsage.ServiceSelectionFeature;

                if (extrasServiceSelection is null)
                {
                    return;
                }

                // Runs outside the lock; it may set ServiceSelectionMessageType and read or
                // persist the shown flag.
                await DetermineServiceSelectionIsOnAsync(extrasServiceSelection, extrasUsage.Services);

                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (OperationCanceledException)
            {
                //// User moved on to another page, prevent exception screen from being shown
            }
            catch (Exception exception)
            {
                await loggingService.Value.LogHandledExceptionAsync(exception);
            }
        }
        finally
        {
            // Reacquires the lock for the final phase whatever happened above; the cancelled
            // branch below releases it directly.
            await refreshDataSemaphore.WaitAsync(cancellationToken);

            // The banner is chosen from whatever Items holds now, which is empty after the early
            // returns.
            ServiceBannerModel? bannerMessage = await LoadBannerDataAsync(Items);

            // A cancelled load leaves the UI state to whichever load replaced it.
            if (!cancellationToken.IsCancellationRequested)
            {
                await invokeMainThread.Value.InvokeOnMainThreadAsync(() =>
                {
                    try
                    {
                        // Derived from Items rather than tracked, so all the early returns end
                        // with a consistent IsEmpty.
                        IsEmpty = !Items.Any();
                        IsBusy = false;
                        HeaderMessage = bannerMessage;
                        HasClaimsAuthority = isHasClaimAuthority;
                    }
                    finally
                    {
                        refreshDataSemaphore.Release();
                    }
                });
            }
            else
            {
                // Releases directly because no main-thread callback will run to release it.
                refreshDataSemaphore.Release();
            }
        }
    }

    /// <summary>
    /// Determine whether service selection is on task.
    /// </summary>
    /// <returns>A <see cref="Task"/> to determine whether service selection is on.</returns>
    private async Task DetermineServiceSelectionIsOnAsync(ServiceSelection extrasServiceSelection, IEnumerable<ClaimDetails> extrasServices)
    {
        // Stored first, so ServiceSelectionFeature exposes the selection even when the method
        // returns early.
        this.serviceSelectionModel = extrasServiceSelection;
        // Reuses the sequence if it is already an array; otherwise it materializes it once for the
        // repeated Any and Count calls.
        ClaimDetails[] extrasServicesCollection = extrasServices as ClaimDetails[] ?? extrasServices.ToArray();

        if (!extrasServicesCollection.Any() || extrasServiceSelection == null)
        {
            ServiceSelectionMessageType = ServiceSelectionMessageType.NoServicesToSelect;
            return;
        }

        // Applies only when at least one service carries the natural-therapies-removed message and
        // there are exactly four services.
        if (extrasServicesCollection.Any(HasNaturalTherapiesRemovedMessage) && extrasServicesCollection.Count() == 4)
        {
            // The flag is persisted by ServiceSelectionSeenAsync, so once saved the selection
            // message is not shown again.
            bool? hasServiceSelectionBeenDisplayed = await secureKeyStore.Value.GetBoolAsync(StorageKeys.ExtrasServiceSelectionHasDisplayed);

            // A missing flag reads as false, so the message is shown.
            if (hasServiceSelectionBeenDisplayed.GetValueOrDefault())
            {
                return;
            }

            // Sets ServiceSelectionMessageType to ShowServiceSelection; ServiceSelectionSeenAsync
            // persists the flag only in that state.
            await invokeMainThread.Value.InvokeOnMainThreadAsync(ShowServiceSelectionMessage);
            // Enables the seen command, and the next line raises CanExecuteChanged on the main
            // thread so bound controls update.
            serviceSelectionSeenComplete = true;
            await invokeMainThread.Value.InvokeOnMainThreadAsync(() => serviceSelectionMessageSeenCommand.NotifyCanExecuteChanged());

            return;
        }

        // Chosen by count: 3 services gives NoFlagNluOrCustom, 5 gives NoFlagFluOrCustom, and
        // exactly 4 falls through to the date check.
        if (extrasServicesCollection.Count() < 4)
        {
            ServiceSelectionMessageType = ServiceSelectionMessageType.NoFlagNluOrCustom;
        }
        else if (extrasServicesCollection.Count() > 4)
        {
            ServiceSelectionMessageType = ServiceSelectionMessageType.NoFlagFluOrCustom;
        }
        else
        {
            var date = serviceSelectionModel.NextSelectionDate;
            // With four services, a NextSelectionDate later than the local now gives
            // PendingNextSelection; a null or past date gives RemovedNaturalTherapies.
            ServiceSelectionMessageType = date is not null && date > DateTime.Now ? ServiceSelectionMessageType.PendingNextSelection : ServiceSelectionMessageType.RemovedNaturalTherapies;
        }
    }

    /// <summary>
    /// Used as the Any predicate in DetermineServiceSelectionIsOnAsync.
    /// </summary>
    internal static bool HasNaturalTherapiesRemovedMessage(ClaimDetails service)
    {
        // A service whose GetMessages returns null counts as having no such message.
        List<ClaimMessage>? messages = service.GetMessages();

        if (messages is not null)
        {
            return messages.Any(message => message.MessageType == ServiceMessageType.NaturalTherapiesRemovedGroup);
        }

        return false;
    }

    /// <summary>
    /// Returns the value it assigns so it can be passed to InvokeOnMainThreadAsync as a function.
    /// </summary>
    private ServiceSelectionMessageType ShowServiceSelectionMessage()
    {
        return ServiceSelectionMessageType = ServiceSelectionMessageType.ShowServiceSelection;
    }

    /// <summary>
    /// A null date gives the plain renewal message. Otherwise that message is followed by a space
    /// and the cache-updated text built from the formatted date and 24-hour time.
    /// </summary>
    private void UpdateFooterMessageWithRenewalDate(DateTime? lastUpdatedOn)
    {
        if (lastUpdatedOn is not null)
        {
            var formattedDate = formatterService.Value.FormatDate(lastUpdatedOn.Value, DateFormat2.Default);
            var formattedTime = formatterService.Value.FormatTime(lastUpdatedOn.Value, TimeFormat.TwentyFourHour);
            var extrasCacheUpdateMessage = string.Format(AppResources.ExtrasCacheUpdatedOn, formattedDate, formattedTime);

            FooterMessage = AppResources.ExtrasRenewalDateMessage + " " + extrasCacheUpdateMessage;
        }
        else
        {
            FooterMessage = AppResources.ExtrasRenewalDateMessage;
        }
    }

    private void AddServiceCategories(List<ClaimDetails> extrasServices)
    {
        foreach (ClaimDetails extrasService in extrasServices)
        {
            // Each service becomes a tree appended to Items in the order the services arrive.
            extrasItemStructureManager.BuildBenefitTree(extrasService, Items, null, true);
        }
    }

    /// <summary>
    /// The bonus node, when CreateNode produces one, is added before all service trees, so it is
    /// always first in Items.
    /// </summary>
    private void CreateViewStructure(List<ClaimDetails> extrasServices, ClaimRecord? bonusService)
    {
        if (bonusService is not null)
        {
            BenefitSummaryItem? provideBonusCategory = extrasItemStructureManager.CreateNode(bonusService);

            if (provideBonusCategory is not null)
            {
                Items.Add(provideBonusCategory);
            }
        }

        AddServiceCategories(extrasServices);
    }

    private async Task<ServiceBannerModel?> LoadBannerDataAsync(IReadOnlyCollection<ServiceBenefit> items)
    {
        // Only an empty collection stops here; a null collection passes this check.
        if (items is not null && !items.Any())
        {
            return null;
        }

        string bannerConfig;

        // Complex products read a different remote configuration key for their banner list.
        if (productsHelper.Value.IsComplexProduct == true)
        {
            bannerConfig = await configurationService.Value.GetStringAsync(ConfigurationKeys.FlextrasBannerMessages);
        }
        else
        {
            bannerConfig = await configurationService.Value.GetStringAsync(ConfigurationKeys.ExtrasBannerMessages);
        }

        // An empty or missing configuration value means no banner.
        if (string.IsNullOrEmpty(bannerConfig))
        {
            return null;
        }

        try
        {
            // Only JsonException is caught below; other failures propagate to LoadExtrasAsync's
            // finally block.
            var serde = JsonConvert.DeserializeObject<List<NoticeContent>>(bannerConfig);
            if (serde is null)
            {
                return null;
            }

            var currentDate = DateTime.UtcNow.Date;

            // Compares EndDate with today's UTC date, so a message ending today (EndDate equal to
            // currentDate) is already excluded.
            var activeMessages = serde.Where(msg => msg.EndDate > currentDate).ToArray();

            if (activeMessages.Any())
            {
                NoticeContent? messageToShow = GetMessageToDisplay(activeMessages, items!);

                if (messageToShow is not null)
                {
                    // The banner's action opens the product sheet through
                    // ShowProductSheetFromBanner.
                    return new ServiceBannerModel(messageToShow.Title, messageToShow.Message, messageToShow.LinkText, ShowProductSheetFromBanner, messageToShow.AccessibilityHint);
                }
            }
        }
        catch (JsonException)
        {
            // Input JSON is malformed, no messages can be read because of that, returning null to avoid showing incorrect information
        }

        return null;
    }

    /// <summary>
    /// Depth-first search in Items order: the first benefit, or descendant, whose Data.Code appears
    /// in a message's EntitlementIds decides. For that benefit, the first matching message in list
    /// order is returned.
    /// </summary>
    private NoticeContent? GetMessageToDisplay(IList<NoticeContent> messages, IEnumerable<ServiceBenefit> benefits)
    {
        // Materializes the sequence once so the Any check and the loop do not enumerate it twice.
        ServiceBenefit[] benefitsCollection = benefits as ServiceBenefit[] ?? benefits.ToArray();

        if (messages is null || !benefitsCollection.Any())
        {
            return null;
        }

        foreach (ServiceBenefit benefit in benefitsCollection)
        {
            // Messages with no EntitlementIds never match.
            NoticeContent? message = messages.FirstOrDefault(msg => msg.EntitlementIds != null && msg.EntitlementIds.Contains(benefit.Data.Code));

            if (message is not null)
            {
                return message;
            }

            // Children are searched before moving on to the next sibling.
            if (benefit.HasChildren)
            {
                message = GetMessageToDisplay(messages, benefit.Items);
            }

            if (message is not null)
            {
                return message;
            }
        }

        return null;
    }

    private async Task ServiceSelectionSeenAsync()
    {
        try
        {
            // Waits without a token, so it blocks until any extras-load phase that holds the lock
            // has finished.
            await refreshDataSemaphore.WaitAsync();

            // Persists the shown flag only while the selection message is actually being
            // displayed.
            if (ServiceSelectionMessageType != ServiceSelectionMessageType.ShowServiceSelection)
            {
                return;
            }

            await secureKeyStore.Value.SaveBoolAsync(StorageKeys.ExtrasServiceSelectionHasDisplayed, true);
        }
        finally
        {
            refreshDataSemaphore.Release();
        }
    }

    private async Task ShowProductSheetAsync()
    {
        try
        {
            await refreshDataSemaphore.WaitAsync();

            var url = productsHelper.Value.Membership?.Cover?.ProductDetailsForCover?.AncillaryProduct?.UrlToPdf;
            // A missing or relative URL fails TryCreate and nothing happens.
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                await mediaService.Value.DownloadAndViewPdfAsync(uri, AppResources.GenericDownloadFailMessage);
            }
        }
        finally
        {
            refreshDataSemaphore.Release();
        }
    }

    private void ShowContactUs()
    {
        webBrowserService.Value.ShowWebPage(GooglePlayStoreUrl, false);
    }

    /// <summary>
    /// Logs the analytics event before the existing-claim check starts.
    /// </summary>
    private void MakeClaim(string? serviceName)
    {
        analyticsTracker.Value.LogEvent(AnalyticsEvents.ExtrasMakeClaimsButtonSelected, new List<KeyValuePair<string, string>>
        {
            new(AnalyticsEvents.ExtrasMakeClaimsButtonServiceNameKey, serviceName!),
        });
        // Not awaited; the check runs on the main thread with the cached selectedPersonId.
        _ = invokeMainThread.Value.InvokeOnMainThreadAsync(CheckExistingClaimAsync);
    }

    private void NavigateToChild(int childPosition)
    {
        // Rejects positions past the end: with 3 items, position 3 returns. A negative position
        // would pass this check.
        if (Items.Count <= childPosition)
        {
            return;
        }

        ServiceBenefit? selectedItem = Items[childPosition];

        // Items whose ServiceLimitType is its default value are not navigable.
        if (selectedItem is null || selectedItem.ServiceLimitType == default)
        {
            return;
        }

        NavigateTo(selectedItem);
    }

    private void NavigateTo(ServiceBenefit selectedItem)
    {
        // Bonus summary nodes and items without data never navigate.
        if (selectedItem.Data is null || selectedItem is BenefitSummaryItem)
        {
            return;
        }

        // Prefers the id cached by the SelectedPerson setter and falls back to the current
        // selection.
        long personId = selectedPersonId ?? SelectedPerson!.PersonId.GetValueOrDefault();

        NavigationArguments2 navigationArguments = new()
        {
            Service = selectedItem,
            ServiceName = selectedItem.ExtrasTitle,
            SelectedPersonId = personId,
        };

        // Items with children get one resource route, and leaf items get the other.
        string route = selectedItem.HasChildren ? ResourceStrings.GetString(52778) : ResourceStrings.GetString(52745);

        navigationService.Value.NavigateTo(route, navigationArguments);
    }

    /// <summary>
    /// Passes true so the usage service is asked for reloaded data.
    /// </summary>
    private void RefreshData()
    {
        LoadExtras(true);
    }

    /// <summary>
    /// Command handler that starts ShowProductSheetAsync, which waits for the shared lock.
    /// </summary>
    private async void ShowProductSheet()
    {
        await ShowProductSheetAsync();
    }

    /// <summary>
    /// Command handler for the seen command; it runs only after the selection message has enabled
    /// it.
    /// </summary>
    private async void ServiceSelectionSeenCommand()
    {
        await ServiceSelectionSeenAsync();
    }

    private async Task ShowTopUpBonusLearnMoreAsync()
    {
        await dialogService.Value.ShowMessageBox(AppResources.TopUpBonusLearnMoreDialogMessage, AppResources.TopUpBonusLearnMoreDialogTitle);
    }

    /// <summary>
    /// Runs the same command as the product-sheet button, so it shares its lock handling.
    /// </summary>
    private void ShowProductSheetFromBanner()
    {
        ShowProductSheetCommand.Execute(null);
    }

    private async Task CheckExistingClaimAsync()
    {
        // selectedPersonId stays null until a person has been selected.
        await existingClaimChecker.Value.CheckExistingClaimAsync(selectedPersonId);
    }
}
