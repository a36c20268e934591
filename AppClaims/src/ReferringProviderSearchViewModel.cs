/*
 * Drives a screen for choosing a referring provider in a claim flow. It searches by name, by
 * number, or among previously used providers, shows the results and validates the chosen one.
 * Searches arrive through SearchCommand and are serialized by a one-slot semaphore. Each search is
 * fetched through the matching helper, filtered by a modality id read from remote configuration,
 * and written into SearchReferringResults on the main thread. Results, mode and selection are
 * mirrored into the claim flow when it implements IReferringClaimFlow, and UpdateSearchState reads
 * them back each time the page is shown. A selection passes a separate async lock, a
 * suspension-date check, an optional detail refresh and a same-provider check before
 * SelectedReferringProvider is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Input;
using WeakEvent;

namespace App.Claims;

using ResultStatus = App.Claims.ProviderLookupResult.ResultStatus;

/// <summary>
/// Referring Provider Viewmodel.
/// </summary>
public sealed class ReferringProviderSearchViewModel : ViewModelBase2<ReferringProviderSearchViewModel>, IReferringClaimFlow, IClaimFlowHost, ClaimContext, ISearchStateHost
{
    /// <summary>
    /// Analytics name used when a referring provider is selected.
    /// </summary>
    public const string ProviderSelectEventName = "claim.referring.provider.select";

    /// <summary>
    /// Each service is held as a Lazy, so it is resolved only on its first Value access; the three
    /// child helpers are given the same Lazy wrappers.
    /// </summary>
    private readonly Lazy<IProviderApi> providerApi;
    private readonly Lazy<IExtendedDialogService> dialogService;
    private readonly Lazy<ILoggingService> loggingService;
    private readonly Lazy<IClaimApi> claimApi;
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
    private readonly Lazy<MembershipService> membershipService;
    private readonly Lazy<IAnalyticsTracker> analyticsTracker;
    private readonly Lazy<ClaimFlowContext> claimFlowContext;
    private readonly Lazy<IHelpContentRenderer> helpContentRenderer;
    /// <summary>
    /// Backs ProviderChosen. It is raised only from CanSelectAsync, when a refreshed detail lookup
    /// flips the provider's suspension-expired state.
    /// </summary>
    private readonly WeakEventSource<ProviderDetails> providerSelected = new ();
    private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
    /// <summary>
    /// Serializes selection taps so only one SelectIndexAsync runs at a time. It is independent of
    /// searchSemaphore, so a selection can overlap a search.
    /// </summary>
    private readonly AsyncLockProvider selectionLock = new ();
    /// <summary>
    /// An initial count of 1 makes this a mutex for searches: ResetAndSearchAsync and
    /// LoadPreviousProvidersAsync both take it, so a second search waits for the first to release
    /// it.
    /// </summary>
    private readonly SemaphoreSlim searchSemaphore = new (1);

    private bool isBusy;
    /// <summary>
    /// Index of the last tapped row. TrySetPosition compares against it to spot a repeat tap, and
    /// ResetAndSearchAsync clears it so the same index in a new list counts as a new tap.
    /// </summary>
    private int? selectedPosition;
    private bool showClearButton;
    /// <summary>
    /// Null means no search outcome is shown, as for previous providers or while a search runs;
    /// true or false tells whether a name or number search returned rows.
    /// </summary>
    private bool? foundProvidersMatchingCriteria;
    private string? searchResultStateLabel;
    private ProviderDetails? selectedReferringProvider;
    /// <summary>
    /// Provider already chosen elsewhere in the claim flow, copied in UpdateSearchState.
    /// ConfirmProviderSelection uses it to refuse the same provider as referrer.
    /// </summary>
    private ProviderDetails? selectedProvider;
    private SearchMode2 searchReferringMode = SearchMode2.Default2;
    private ObservableCollection<ProviderDetails> searchReferringResults;
    /// <summary>
    /// Token source for the running search. Each new search or load cancels the previous source
    /// before replacing it, so an older lookup sees its token cancelled.
    /// </summary>
    private CancellationTokenSource? searchCancellation;
    private ObservableCollection<HelpQuestion>? questionsAndAnswers;
    private RelayCommand? captureHintTappedCommand;
    private RelayCommand? doLoadPreviousProvidersCommand;
    private RelayCommand<int>? setSelectedProviderCommand;
    private RelayCommand<SearchMode2>? searchCommand;
    private ProviderNameField? providerName;
    private ProviderNumberViewModel? providerNumber;
    /// <summary>
    /// Built lazily through Loader and set back to null in OnDeactivated, like providerName and
    /// providerNumber.
    /// </summary>
    private ResultsLoader? resultsLoader;

    public ReferringProviderSearchViewModel(
        Lazy<IProviderApi> providerApi,
        Lazy<IExtendedDialogService> dialogService,
        Lazy<IClaimApi> claimApi,
        Lazy<MembershipService> membershipService,
        Lazy<ILoggingService> loggingService,
        Lazy<IAnalyticsTracker> analyticsTracker,
        Lazy<ClaimFlowContext> claimFlowContext,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<IHelpContentRenderer> helpContentRenderer,
        Lazy<IRemoteConfiguration> remoteConfiguration)
        : base(analyticsTracker, claimFlowContext)
    {
        this.providerApi = providerApi;
        this.dialogService = dialogService;
        this.loggingService = loggingService;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.claimApi = claimApi;
        this.membershipService = membershipService;
        this.analyticsTracker = analyticsTracker;
        this.claimFlowContext = claimFlowContext;
        this.helpContentRenderer = helpContentRenderer;
        this.remoteConfiguration = remoteConfiguration;
        // Starts with an empty list, so CanSearch is true and the previous-providers load can run
        // on first show.
        this.SearchReferringResults = new ObservableCollection<ProviderDetails>();
        // Fails while no referring provider is selected. ValidateAsync checks this rule before the
        // suspension check.
        this.AddValidationRule(vm => vm.SelectedReferringProvider, vm => vm.SelectedReferringProvider != null, AppResources.ClaimScreenProviderNotSelected);
    }

    /// <summary>
    /// View model selected provider updated event.
    /// </summary>
    public event EventHandler<ProviderDetails> ProviderChosen
    {
        // Handlers are stored in a WeakEventSource, which holds them weakly instead of keeping
        // subscribers alive.
        add => this.providerSelected.Subscribe(value);
        remove => this.providerSelected.Unsubscribe(value);
    }

    /// <summary>
    /// Search command.
    /// </summary>
    public RelayCommand<SearchMode2> SearchCommand => this.searchCommand ??= new RelayCommand<SearchMode2>(this.DoThrottledSearch);

    /// <summary>
    /// Gets or sets the search mode.
    /// </summary>
    public SearchMode2 SearchMode { get; set; }

    /// <summary>
    /// Gets the load previous providers command.
    /// </summary>
    public RelayCommand DoLoadPreviousProvidersCommand => this.doLoadPreviousProvidersCommand ??= new RelayCommand(this.DoLoadPreviousProviders, this.CanSearch);

    /// <summary>
    /// Gets the set selected provider command.
    /// </summary>
    public RelayCommand<int> SetSelectedProviderCommand => this.setSelectedProviderCommand ??= new RelayCommand<int>(this.SetSelectedProvider);

    /// <summary>
    /// Gets capture tapped command.
    /// </summary>
    public RelayCommand CaptureHintTappedCommand => this.captureHintTappedCommand ??= new RelayCommand(this.CaptureHintTapped);

    public bool IsBusy
    {
        get => this.isBusy;
        private set => this.SetProperty(ref this.isBusy, value);
    }

    public string? SearchResultStateLabel
    {
        get => this.searchResultStateLabel;
        private set => this.SetProperty(ref this.searchResultStateLabel, value, nameof(this.SearchResultStateLabel));
    }

    public bool ShowClearButton
    {
        get => this.showClearButton;
        private set => this.SetProperty(ref this.showClearButton, value, nameof(this.ShowClearButton));
    }

    public bool? FoundProvidersMatchingCriteria
    {
        get => this.foundProvidersMatchingCriteria;
        private set => this.SetProperty(ref this.foundProvidersMatchingCriteria, value, nameof(this.FoundProvidersMatchingCriteria));
    }

    /// <summary>
    /// Gets or sets the selected referring provider.
    /// </summary>
    public ProviderDetails? SelectedReferringProvider
    {
        get => this.selectedReferringProvider;
        set
        {
            // SetProperty returns false for an unchanged value, so setting the same provider again
            // neither writes to the claim flow nor logs a selection.
            if (!this.SetProperty(ref this.selectedReferringProvider, value))
            {
                return;
            }

            // Keeps the flow's copy in step, so UpdateSearchState can restore the choice when the
            // page is shown again.
            if (this.ClaimFlow is IReferringClaimFlow referringFlow)
            {
                referringFlow.SelectedReferringProvider = this.SelectedReferringProvider;
            }

            // Clearing the selection is not tracked; only a non-null provider logs the selection
            // event.
            if (this.SelectedReferringProvider != null)
            {
                this.TrackProviderSelected();
            }
        }
    }

    public SearchMode2 SearchReferringMode
    {
        get => this.searchReferringMode;
        set => this.SetProperty(ref this.searchReferringMode, value, nameof(this.SearchReferringMode));
    }

    public ObservableCollection<ProviderDetails> SearchReferringResults
    {
        get => this.searchReferringResults;
        set
        {
            // Assigning the same instance returns early. A real change also copies the new list
            // into the claim flow through OnReferringSearchChanged.
            if (this.searchReferringResults == value)
            {
                return;
            }

            if (this.SetProperty(ref this.searchReferringResults, value, nameof(this.SearchReferringResults)))
            {
                this.OnReferringSearchChanged(this.searchReferringResults);
            }
        }
    }

    /// <summary>
    /// Built once, on first read, with a single help entry whose answer is rendered as styled HTML
    /// from resources.
    /// </summary>
    public ObservableCollection<HelpQuestion> QuestionsAndAnswers =>
        this.questionsAndAnswers ??= new ObservableCollection<HelpQuestion>()
        {
            new HelpQuestion
            {
                MessageType = Priority.Third,
                Question = AppResources.ReferringProviderHelpTitle,
                Answer = this.helpContentRenderer.Value.GetStyledHtml(AppResources.ReferringProviderHelpMessage, null),
            },
        };

    /// <summary>
    /// Gets the Provider Name view model.
    /// </summary>
    public ProviderNameField ProviderName => this.providerName ??= this.CreateProviderNameField();

    /// <summary>
    /// Gets the Provider Number view model.
    /// </summary>
    public ProviderNumberViewModel ProviderNumber => this.providerNumber ??= this.CreateProviderNumberViewModel();

    /// <summary>
    /// Loads previously used providers. SearchEndedAsync and OnProviderNumberCountChanged compare
    /// the event source with it by reference to tell such a load from a typed search.
    /// </summary>
    private ResultsLoader Loader => this.resultsLoader ??= this.CreateResultsLoader();

    /// <summary>
    /// Restores the page state from the claim flow every time the page is shown.
    /// </summary>
    public void UpdateSearchState()
    {
        // The other selected provider is refreshed before the referring-flow check, so it is
        // updated even when the flow is not a referring flow.
        if (this.ClaimFlow is IClaimOperations claimOperations)
        {
            this.selectedProvider = claimOperations.SelectedProvider;
        }

        // Without a referring flow there is no stored state to restore, so labels and results keep
        // their current values.
        if (this.ClaimFlow is not IReferringClaimFlow referringFlow)
        {
            return;
        }

        this.SearchResultStateLabel = null;
        this.ShowClearButton = false;
        this.SearchReferringMode = referringFlow.SearchReferringMode;

        var storedResults = referringFlow.SearchReferringResults;
        if (storedResults != null && storedResults.Count > 0)
        {
            // Cancels any search in flight so it cannot overwrite the restored list.
            this.searchCancellation?.Cancel();

            // The stored results are copied into an array first, so clearing
            // SearchReferringResults cannot change what is added back, even if both refer to the
            // same collection.
            var queriedProviders = new ProviderDetails[storedResults.Count];
            storedResults.CopyTo(queriedProviders, 0);
            this.SearchReferringResults?.Clear();

            foreach (var provider in queriedProviders)
            {
                this.SearchReferringResults?.Add(provider);
            }
        }

        // Goes through the setter, which writes the provider back to the flow and logs a selection
        // when it differs from the current value.
        this.SelectedReferringProvider = referringFlow.SelectedReferringProvider;

        int? foundProvidersMatchingCriteria = this.SearchReferringResults?.Count;

        // For example, Name mode with 3 restored rows gives true and with 0 rows gives false;
        // Default2 gives null, so no match indicator is shown.
        this.FoundProvidersMatchingCriteria = this.SearchReferringMode != SearchMode2.Default2 ? foundProvidersMatchingCriteria > 0 : null;

        this.ShowClearButton = this.SearchReferringMode != SearchMode2.Default2;

        if (this.SearchReferringMode == SearchMode2.Default2)
        {
            // In Default2 the previously-used label appears only when rows exist; in other modes
            // the count is formatted into ResultsFoundLabel, for example 3.
            this.SearchResultStateLabel = this.SearchReferringResults?.Count > 0 ? AppResources.PreviouslyUsedProvidersLabel : string.Empty;
        }
        else
        {
            this.SearchResultStateLabel = string.Format(AppResources.ResultsFoundLabel, this.SearchReferringResults?.Count);
        }

        // Only Default2 falls through. The labels are already computed for the previous-providers
        // view, and then the screen mode switches to Providers; the flow's stored mode stays
        // Default2.
        if (this.SearchReferringMode != SearchMode2.Default2)
        {
            return;
        }

        this.SearchReferringMode = SearchMode2.Providers;
    }

    /// <summary>
    /// Search started.
    /// </summary>
    public Task SearchStartedAsync()
    {
        // On the main thread it clears the previous outcome and selection, then shows the wait
        // dialog. SearchEndedAsync reverses the busy state and dismisses the dialog.
        return this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
        {
            this.IsBusy = true;
            this.ShowClearButton = false;
            this.SelectedReferringProvider = null;
            this.FoundProvidersMatchingCriteria = null;
            this.SearchReferringResults.Clear();
            await this.dialogService.Value.ShowWaitAsync();
        });
    }

    /// <summary>
    /// Search ended.
    /// </summary>
    /// <param name="source">The view model that ran the search.</param>
    /// <param name="resultCount">The number of results.</param>
    public Task SearchEndedAsync(IProviderNumberViewModel source, int? resultCount)
    {
        return this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
        {
            this.IsBusy = false;
            // A source that is the Loader instance counts as a previous-providers load, which
            // hides the clear button and changes the label; see UpdateResultState.
            this.UpdateResultState(ReferenceEquals(source, this.Loader), resultCount);
            await this.dialogService.Value.DismissWaitAsync();
        });
    }

    /// <inheritdoc/>
    public override async Task<bool> ValidateAsync()
    {
        // Checks the rule registered in the constructor and notifies on failure. Only when a
        // provider is set does it go on to the suspension check, which can show its own ceased
        // message.
        var isValid = this.ValidatePropertyWithNotify(vm => vm.SelectedReferringProvider, false);
        if (isValid)
        {
            isValid = this.IsProviderAvailable(this.SelectedReferringProvider);
        }
        else
        {
            // A missing selection shows the missing-details dialog, and the method returns false.
            await this.dialogService.Value.ShowMessage(AppResources.ClaimTreatmentMissingDetailsDescription, AppResources.ClaimTreatmentMissingDetailsTitle, AppResources.OkButton, null);
        }

        return await Task.FromResult(isValid);
    }

    protected override void OnDeactivated()
    {
        // Cancels the running search and drops the three helpers. The next read of ProviderName,
        // ProviderNumber or Loader builds fresh instances, and the number view model's events are
        // subscribed again.
        this.searchCancellation?.Cancel();
        this.resultsLoader = null;
        this.providerName = null;
        this.providerNumber = null;
        base.OnDeactivated();
    }

    private async Task ResetAndSearchAsync(SearchMode2 mode)
    {
        try
        {
            // Waits for any running search or previous-providers load to finish, so searches run
            // one after another.
            await this.searchSemaphore.WaitAsync();
            // Forgets the last tapped row, because the list is about to be replaced.
            this.selectedPosition = null;
            await this.SearchByModeAsync(mode);
        }
        finally
        {
            this.searchSemaphore.Release();
        }
    }

    private void OnProviderNumberChanged(object sender, EventArgs e)
    {
        // Does the same screen reset as SearchStartedAsync, but queues it with BeginInvoke, so the
        // event handler returns without waiting for the wait dialog.
        this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(async () =>
        {
            this.IsBusy = true;
            this.ShowClearButton = false;
            this.SelectedReferringProvider = null;
            this.FoundProvidersMatchingCriteria = null;
            this.SearchReferringResults.Clear();
            await this.dialogService.Value.ShowWaitAsync();
        });
    }

    private void OnProviderNumberCountChanged(object sender, int? resultCount)
    {
        // Mirrors SearchEndedAsync for the number view model's event; the sender decides whether
        // the results count as previous providers.
        this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(async () =>
        {
            this.IsBusy = false;
            this.UpdateResultState(ReferenceEquals(sender, this.Loader), resultCount);
            await this.dialogService.Value.DismissWaitAsync();
        });
    }

    private async Task SearchByModeAsync(SearchMode2 mode)
    {
        // Only Default2 resets the name and number inputs; typed searches keep what the user
        // entered.
        await this.ResetFieldsForModeAsync(mode);

        var status = ResultStatus.Success;
        IEnumerable<ProviderDetails>? providers = null;
        var error = "";

        // The new token source is created before the fetch, so FetchResultsByModeAsync reads the
        // new token.
        this.searchCancellation?.Cancel();
        this.searchCancellation = new CancellationTokenSource();

        try
        {
            try
            {
                var result = await this.FetchResultsByModeAsync(mode);
                // A cancelled lookup is handled as None, so it leaves the screen as it is.
                status = result.Status == ResultStatus.Cancelled ? ResultStatus.None : result.Status;
                error = result.Error;
                providers = result.Providers;
            }
            catch (Exception exception)
            {
                // A thrown lookup is logged while status stays Success and providers stays null,
                // so HandleSearchResultAsync clears the list and shows zero results.
                await this.loggingService.Value.LogHandledExceptionAsync(exception);
            }
        }
        finally
        {
            // Runs in finally, so it applies after a caught failure too. Only providers whose
            // ModalityIds contain the configured id are kept, and null ModalityIds are dropped;
            // for example, ids [2,5] and [3] against a configured 5 keep only the first.
            var modalityId = await this.remoteConfiguration.Value.GetIntAsync(ConfigurationKeys.MedicalSpecialtyCode);
            providers = providers?.Where(provider => provider.ModalityIds != null && provider.ModalityIds.Contains(modalityId)).ToList();
            await this.HandleSearchResultAsync(mode, status, providers);
        }

        // A cancelled lookup, mapped to None, logs no search event.
        if (status != ResultStatus.None)
        {
            this.TrackSearch(this.SearchReferringMode, error);
        }
    }

    private async Task ResetFieldsForModeAsync(SearchMode2 mode)
    {
        if (mode != SearchMode2.Default2)
        {
            return;
        }

        // Both resets run on the main thread and are awaited before the search starts.
        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
        {
            this.ProviderName.Reset();
            this.ProviderNumber.Reset();
        });
    }

    private async Task<ProviderLookupResult> FetchResultsByModeAsync(SearchMode2 mode)
    {
        // Name uses the name field and Providers uses the number field; any other mode, including
        // Default2, logs the viewed event and loads previously used providers.
        if (mode == SearchMode2.Name)
        {
            return await this.ProviderName.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, this.searchCancellation.Token);
        }

        if (mode == SearchMode2.Providers)
        {
            return await this.ProviderNumber.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, this.searchCancellation.Token);
        }

        this.LogValidationEvent(AnalyticsEvents.PreviousProvidersViewed, null);
        return await this.FetchPreviousProvidersAsync(this.searchCancellation.Token);
    }

    private async Task HandleSearchResultAsync(SearchMode2 mode, ResultStatus status, IEnumerable<ProviderDetails>? providers)
    {
        // None means the lookup was cancelled, so the list, labels and selection are left
        // untouched.
        if (status == ResultStatus.None)
        {
            return;
        }

        if (status == ResultStatus.Success)
        {
            await this.SetReferringResultsAsync(mode, providers);
        }
        else
        {
            // Any status other than None and Success is shown as a connection or generic error
            // dialog.
            await this.ShowConnectionErrorAsync(status);
        }
    }

    private async Task SetReferringResultsAsync(SearchMode2 mode, IEnumerable<ProviderDetails>? providers)
    {
        // In one main-thread call it replaces the list, updates the labels, clears the selection
        // and tracks empty results.
        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
        {
            this.ReplaceResults(providers);
            // Default2 counts as previous providers. With 0 rows it gives an empty label and no
            // clear button, while a Name search with 0 rows shows a count of 0 and sets
            // FoundProvidersMatchingCriteria to false.
            this.UpdateResultState(mode == SearchMode2.Default2, this.SearchReferringResults?.Count);
            this.SelectedReferringProvider = null;
            this.TrackEmptyResults(mode);
        });

        // Stores the mode and then a copy of the results in the flow, for UpdateSearchState to
        // read back.
        if (this.ClaimFlow is IReferringClaimFlow referringFlow)
        {
            referringFlow.SearchReferringMode = mode;
        }

        this.OnReferringSearchChanged(this.SearchReferringResults);
    }

    private void TrackEmptyResults(SearchMode2 mode)
    {
        string eventName;
        string searchText;
        // A no-results event with the typed term is logged only for Name and Providers modes and
        // only when the list ended up empty; previous-provider loads log nothing.
        if (mode == SearchMode2.Name)
        {
            eventName = AnalyticsEvents.ProviderNameNoResults;
            searchText = this.ProviderName.ProviderName;
        }
        else if (mode == SearchMode2.Providers)
        {
            eventName = AnalyticsEvents.ProviderNumberNoResults;
            searchText = this.ProviderNumber.ProviderNumber;
        }
        else
        {
            return;
        }

        if (this.SearchReferringResults?.Count == 0)
        {
            this.LogValidationEvent(eventName, new List<KeyValuePair<string, string>> { new (AnalyticsEvents.SearchTermKey, searchText) });
        }
    }

    private void ReplaceResults(IEnumerable<ProviderDetails>? providers)
    {
        // The list is cleared first, so null providers leave it empty rather than keeping the old
        // rows.
        this.SearchReferringResults?.Clear();
        if (providers == null)
        {
            return;
        }

        foreach (var provider in providers)
        {
            this.SearchReferringResults?.Add(provider);
        }
    }

    private async Task ShowConnectionErrorAsync(ResultStatus status)
    {
        // NoConnection selects the no-internet title and message; every other failing status gets
        // the generic pair.
        var title = status == ResultStatus.NoConnection ? AppResources.NoInternetConnection : AppResources.SomethingWentWrongTitle;
        var message = status == ResultStatus.NoConnection ? AppResources.ConnectToNetwork : AppResources.SomethingWentWrongDescription;
        // The wait dialog is dismissed first, and the message is then shown on the main thread.
        await this.dialogService.Value.DismissWaitAsync();
        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () => await this.dialogService.Value.ShowMessage(message, title));
    }

    private async Task LoadPreviousProvidersAsync()
    {
        IEnumerable<ProviderDetails>? providers = null;
        var semaphoreTaken = false;
        // The same token guards both the semaphore wait and the fetch, so cancelling
        // searchCancellation also abandons a load still waiting for the semaphore.
        this.searchCancellation?.Cancel();
        this.searchCancellation = new CancellationTokenSource();
        var cancellationToken = this.searchCancellation.Token;

        try
        {
            try
            {
                await this.searchSemaphore.WaitAsync(cancellationToken);
                semaphoreTaken = true;
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.IsBusy = true);
                var result = await this.FetchPreviousProvidersAsync(cancellationToken);
                // A cancel during the fetch discards its result: the cancellation path leaves
                // providers null, so nothing is appended.
                cancellationToken.ThrowIfCancellationRequested();
                // A non-success status is dropped without a dialog and simply adds no rows.
                providers = result.Status == ResultStatus.Success ? result.Providers : null;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(exception);
            }
        }
        finally
        {
            // Results are appended to the existing list rather than replacing it, which is why
            // CanSearch allows this load only on an empty list.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                if (providers != null)
                {
                    foreach (var provider in providers)
                    {
                        this.SearchReferringResults.Add(provider);
                    }
                }
            });

            // Copies the list into the flow and marks the flow's mode as Default2, even when
            // nothing was loaded.
            this.OnReferringSearchChanged(this.SearchReferringResults);
            if (this.ClaimFlow is IReferringClaimFlow referringFlow)
            {
                referringFlow.SearchReferringMode = SearchMode2.Default2;
            }

            // If the semaphore wait itself was cancelled, the semaphore was never taken, so it is
            // released here only when it was taken.
            if (semaphoreTaken)
            {
                this.searchSemaphore.Release();
            }
        }
    }

    private async Task<ProviderLookupResult> FetchPreviousProvidersAsync(CancellationToken cancellationToken)
    {
        // Uses the claim flow's current modality id; Loader is rebuilt after a deactivation.
        return await this.Loader.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, cancellationToken);
    }

    private void OnReferringSearchChanged(IEnumerable<ProviderDetails> result)
    {
        if (this.ClaimFlow is IReferringClaimFlow referringFlow)
        {
            // Stores a new collection built from the results, so later edits to
            // SearchReferringResults leave the flow's copy unchanged until this runs again.
            referringFlow.SearchReferringResults = new ObservableCollection<ProviderDetails>(result);
        }
    }

    private async Task SelectIndexAsync(int position)
    {
        // A second tap waits here until the first tap's checks and selection dispatch have
        // finished.
        using (await this.selectionLock.LockAsync())
        {
            // The steps run in order: repeat-tap and negative-index check, row lookup,
            // suspension-date check, optional detail refresh, then the same-provider check and the
            // assignment.
            if (!this.TrySetPosition(position))
            {
                return;
            }

            // ElementAtOrDefault returns null for an index past the end, such as 5 in a 3-row
            // list, and the selection then ends quietly.
            var provider = this.SearchReferringResults.ElementAtOrDefault(position);
            if (provider == null)
            {
                return;
            }

            if (!this.IsProviderAvailable(provider))
            {
                return;
            }

            if (!await this.CheckEligibilityAsync(provider))
            {
                // A failed refresh clears the selection; CanSelectAsync has already shown the
                // error dialog.
                this.SelectedReferringProvider = null;
                return;
            }

            this.ConfirmProviderSelection(provider);
        }
    }

    private bool TrySetPosition(int position)
    {
        // Tapping the already selected row does not select it again, but it reruns the suspension
        // check so its message can reappear.
        if (this.selectedPosition == position && this.SelectedReferringProvider != null)
        {
            this.IsProviderAvailable(this.SelectedReferringProvider);
            return false;
        }

        // The position is recorded even when negative, which resets repeat-tap detection; only a
        // position of zero or more goes on.
        this.selectedPosition = position;
        return position >= 0;
    }

    private bool IsProviderAvailable(ProviderDetails provider)
    {
        // A provider without suspension history, or a flow with no treatment list, is treated as
        // available.
        if (provider.SuspendedCeasedHistory == null || this.ClaimFlow is not ISuspendableProvider suspendable)
        {
            return true;
        }

        // A provider is blocked when a single suspension period covers every treatment date,
        // inclusive at both ends. For example, a period from day 10 to day 20 with treatments on
        // days 12 and 15 blocks, while an extra treatment on day 25 lets the provider through.
        if (!provider.SuspendedCeasedHistory.Any(history => suspendable.TreatmentList.All(item =>
            item.DateOfTreatment >= history.StartDate && item.DateOfTreatment <= history.EndDate)))
        {
            return true;
        }

        // The message is queued on the main thread and false is returned at once; dismissing the
        // message clears the selection.
        this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
            this.dialogService.Value.ShowMessage(AppResources.ReferringProviderCeasedMessage, "", AppResources.OkButton, () => this.SelectedReferringProvider = null));
        return false;
    }

    private async Task<bool> CheckEligibilityAsync(ProviderDetails provider)
    {
        // Details are refreshed only for name-search results that arrived without a suspension
        // history; all other providers are checked as they are.
        var refreshDetails = this.SearchReferringMode == SearchMode2.Name && provider.SuspendedCeasedHistory == null;
        return await this.CanSelectAsync(refreshDetails, provider);
    }

    private void ConfirmProviderSelection(ProviderDetails candidate)
    {
        this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
        {
            // Compares ProviderId with the provider chosen elsewhere in the flow. A match shows a
            // message, and pressing OK clears the selection.
            if (this.selectedProvider != null && this.selectedProvider.ProviderId == candidate.ProviderId)
            {
                this.dialogService.Value.ShowMessage(
                    AppResources.ReferringAndSelectedProviderMatchMessage,
                    AppResources.ReferringAndSelectedProviderMatchTitle,
                    AppResources.OkButton,
                    () => this.SelectedReferringProvider = null);
                return;
            }

            // A provider whose suspension has not expired is not selected; the property is set to
            // null instead.
            this.SelectedReferringProvider = candidate.IsSuspensionExpired() ? candidate : null;
        });
    }

    private async Task<bool> CanSelectAsync(bool refreshDetails, ProviderDetails provider)
    {
        var succeeded = true;
        // With no refresh needed, selection is allowed straight away.
        if (!refreshDetails)
        {
            return true;
        }

        try
        {
            try
            {
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () => await this.dialogService.Value.ShowWaitAsync());
                // CancellationToken.None means a new search does not cancel this detail lookup.
                var details = await this.providerApi.Value.GetProviderByIdAsync(provider.ProviderId, CancellationToken.None);
                bool? wasExpired = provider?.IsSuspensionExpired();
                // The history is replaced from the fetched details, or set to null when no details
                // came back, and the expired state is then compared before and after.
                provider.SuspendedCeasedHistory = details != null ? details.SuspendedCeasedHistory : null;
                var isExpired = provider.IsSuspensionExpired();
                if (wasExpired != isExpired)
                {
                    // ProviderChosen subscribers are told only when the expired state flipped, for
                    // example from false before the refresh to true after it.
                    this.providerSelected.Raise(this, provider);
                }
            }
            catch (Exception exception)
            {
                // Any failure is logged and marks the selection as not allowed; the finally block
                // then shows the technical issues dialog.
                succeeded = false;
                await this.loggingService.Value.LogHandledExceptionAsync(exception);
            }
        }
        finally
        {
            // The wait dialog is dismissed whether or not the refresh succeeded.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
            {
                await this.dialogService.Value.DismissWaitAsync();
                if (!succeeded)
                {
                    await this.dialogService.Value.ShowTechnicalIssuesDialogAsync(null);
                }
            });
        }

        return succeeded;
    }

    private void TrackSearch(SearchMode2 mode, string error)
    {
        // A null or empty error counts as success. Modes other than Name and Providers log with an
        // empty event name.
        var hasNoError = string.IsNullOrEmpty(error);
        string eventName;
        if (mode == SearchMode2.Name)
        {
            eventName = hasNoError ? AnalyticsEvents.ProviderNameSearch : AnalyticsEvents.ProviderNameSearchError;
        }
        else if (mode == SearchMode2.Providers)
        {
            eventName = hasNoError ? AnalyticsEvents.ProviderNumberSearch : AnalyticsEvents.ProviderNumberSearchError;
        }
        else
        {
            eventName = string.Empty;
        }

        // The error text is attached under the error key only for failed searches; successful
        // searches log an empty list.
        var additionalInfo = new List<KeyValuePair<string, string>>();
        if (!hasNoError)
        {
            additionalInfo.Add(new KeyValuePair<string, string>(AnalyticsEvents.ErrorMessageKey, error));
        }

        this.LogValidationEvent(eventName, additionalInfo);
    }

    private void CaptureHintTapped()
    {
        this.LogValidationEvent(AnalyticsEvents.ReferringProviderHelpTapped, null);
    }

    private void TrackProviderSelected()
    {
        // The settable SearchMode property chooses what is sent: the provider name for Name, the
        // provider id for Providers. Any other mode logs nothing.
        if (this.SearchMode == SearchMode2.Name)
        {
            this.LogValidationEvent(
                AnalyticsEvents.ReferringProviderSelected,
                new List<KeyValuePair<string, string>> { new (AnalyticsEvents.ProviderNameKey, this.SelectedReferringProvider.ProviderName) });
            return;
        }

        if (this.SearchMode == SearchMode2.Providers)
        {
            this.LogValidationEvent(
                AnalyticsEvents.ReferringProviderSelected,
                new List<KeyValuePair<string, string>> { new (AnalyticsEvents.ProviderIdKey, this.SelectedReferringProvider.ProviderId) });
        }
    }

    private void UpdateResultState(bool isPreviousProviders, int? resultCount)
    {
        // Previous-provider results hide the clear button and show a label only when rows exist.
        // Typed searches show the clear button and the formatted count, with null counted as 0.
        this.ShowClearButton = !isPreviousProviders;
        if (isPreviousProviders)
        {
            this.SearchResultStateLabel = resultCount > 0
                ? AppResources.PreviouslyUsedProvidersLabel
                : string.Empty;
        }
        else
        {
            this.SearchResultStateLabel = string.Format(AppResources.ResultsFoundLabel, resultCount.GetValueOrDefault());
        }

        // For example, a typed search with 2 rows gives true, and with 0 or null rows gives false;
        // previous providers give null.
        this.FoundProvidersMatchingCriteria = !isPreviousProviders ? resultCount > 0 : null;
    }

    private ResultsLoader CreateResultsLoader()
    {
        return new ResultsLoader(
            this,
            this.claimApi,
            this.loggingService,
            this.membershipService,
            this.providerApi);
    }

    private ProviderNameField CreateProviderNameField()
    {
        return new ProviderNameField(
            this,
            this.analyticsTracker,
            this.claimFlowContext,
            this.providerApi,
            this.loggingService);
    }

    private ProviderNumberViewModel CreateProviderNumberViewModel()
    {
        var providerNumberViewModel = new ProviderNumberViewModel(
            this,
            this.analyticsTracker,
            this.claimFlowContext,
            this.providerApi,
            this.loggingService);
        // Only the number view model is wired to these events: Changed resets the screen and
        // CountChanged sets the result state.
        providerNumberViewModel.Changed += this.OnProviderNumberChanged;
        providerNumberViewModel.CountChanged += this.OnProviderNumberCountChanged;

        return providerNumberViewModel;
    }

    private async void DoThrottledSearch(SearchMode2 mode)
    {
        // The command's async void entry point; it awaits the whole semaphore-guarded search.
        await this.ResetAndSearchAsync(mode);
    }

    private async void DoLoadPreviousProviders()
    {
        // If the list already has rows, the call does nothing.
        if (this.CanSearch())
        {
            await this.LoadPreviousProvidersAsync();
        }
    }

    private bool CanSearch()
    {
        // The load command runs only while the list exists and is empty, since its results are
        // appended; callers execute it without asking CanExecute.
        return this.SearchReferringResults is { } && !this.SearchReferringResults.Any();
    }

    private async void SetSelectedProvider(int position)
    {
        await this.SelectIndexAsync(position);
    }
}
