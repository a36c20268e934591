/*
 * Drives the pharmacy provider step of a claim flow. It runs either a criteria search (pharmacy
 * name or number and post code) or a load of previously used providers, shows the outcome in
 * SearchResults, and lets the user pick an entry by index. Searches and loads share searchLock, so
 * only one applies results at a time, and each new one cancels the previous through the shared
 * cancellationToken field. Picks go through selectionLock, and for criteria results the provider's
 * suspension history is reloaded before the pick is accepted. Mode, criteria, placeholder-free
 * results and the selection are mirrored into the claim flow when it is a SearchCriteria.
 * RefreshFromClaimFlow restores them from there, and ValidateSearchModeAsync settles them before
 * any navigation.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using CommunityToolkit.Mvvm.Input;
    using WeakEvent;

    /// <summary>
    /// The Pharmacy Provider Search Flow Page View Model.
    /// </summary>
    internal sealed class ProviderViewModel : ViewModelBase2<ProviderViewModel>, SearchCriteria, IClaimFlowHost, ISearchStateHost
    {
        /// <summary>
        /// Identifier of the provider selection step.
        /// </summary>
        public const string SelectProviderFlowId = "claim.provider.select";
        /// <summary>
        /// Services are held as Lazy, so each is resolved only on first use of Value; several are
        /// passed on unresolved to the loaders created below.
        /// </summary>
        private readonly Lazy<IProviderApi> providerApi;
        private readonly Lazy<IExtendedDialogService> loaderService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<ClaimFlowContext> claimFlowContext;
        /// <summary>
        /// Backing source for ProviderHistoryChanged; the WeakEvent library holds subscribers
        /// weakly, so subscribing does not keep a handler's target alive.
        /// </summary>
        private readonly WeakEventSource<ProviderDetails> providerHistoryChanged = new WeakEventSource<ProviderDetails>();
        /// <summary>
        /// Serialises SelectProviderAtIndexAsync, so overlapping taps are handled one after another
        /// rather than interleaving history reloads.
        /// </summary>
        private readonly AsyncLockProvider selectionLock = new AsyncLockProvider();
        /// <summary>
        /// Initial count of one makes this a mutex shared by SearchForModeCore and
        /// LoadPreviousProvidersAsync.
        /// </summary>
        private readonly SemaphoreSlim searchLock = new SemaphoreSlim(1);

        private bool isBusy;
        /// <summary>
        /// Index of the last handled pick. A repeat tap on the same index is skipped while a
        /// provider is selected, and each criteria or mode search resets it to null.
        /// </summary>
        private int? lastSelectedProviderIndex;
        private bool showClearButton;
        /// <summary>
        /// Null means no match state applies (previously used providers or confirm exit); true or
        /// false reports whether a criteria search returned entries.
        /// </summary>
        private bool? foundProvidersMatchingCriteria;
        private bool hasPreviousResults;

        private string searchResultStateLabel;

        private ProviderDetails selectedProvider;
        private SearchKind searchMode = SearchKind.RecentlyUsedProviders;
        /// <summary>
        /// Mode written back to the claim flow by ValidateSearchModeAsync; it can differ from
        /// searchMode, for example becoming RecentlyUsedProviders when criteria fail validation but
        /// a provider is still selected.
        /// </summary>
        private SearchKind lastIndexedSearchMode = SearchKind.RecentlyUsedProviders;
        private ObservableCollection<ProviderDetails> searchResults;
        /// <summary>
        /// Source for the running search or load; each new one cancels and replaces it, and
        /// OnDeactivated cancels it.
        /// </summary>
        private CancellationTokenSource cancellationToken;
        private RelayCommand loadPreviousProviders;
        private RelayCommand<int> setSelectedProvider;
        private RelayCommand<SearchKind> searchCommand;
        /// <summary>
        /// Created on first use and set back to null on deactivation, so the next activation builds
        /// a fresh loader.
        /// </summary>
        private ResultsLoader previousProvidersLoader;
        /// <summary>
        /// Created on first use through PharmacyProviderSearchMethod and dropped on deactivation
        /// like the loader above.
        /// </summary>
        private PharmacySearchField pharmacyClaimProviderSearchMethod;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderViewModel" /> class.
        /// </summary>
        /// <param name="providerApi">The provider api.</param>
        /// <param name="loaderService">The dialog and wait indicator service.</param>
        /// <param name="claimApi">The claim api.</param>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="loggingService">The logging service.</param>
        /// <param name="analyticsTracker">The analytics tracker.</param>
        /// <param name="claimFlowContext">The claim flow context.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        public ProviderViewModel(
            Lazy<IProviderApi> providerApi,
            Lazy<IExtendedDialogService> loaderService,
            Lazy<IClaimApi> claimApi,
            Lazy<MembershipService> membershipService,
            Lazy<ILoggingService> loggingService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ClaimFlowContext> claimFlowContext,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(analyticsTracker, claimFlowContext)
        {
            this.providerApi = providerApi;
            this.loaderService = loaderService;
            this.loggingService = loggingService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.claimApi = claimApi;
            this.membershipService = membershipService;
            // The base class also receives analyticsTracker and claimFlowContext; they are kept
            // here as well to hand to the search field built later.
            this.analyticsTracker = analyticsTracker;
            this.claimFlowContext = claimFlowContext;
            // Assigned through the property so the list starts empty; later code calls Clear, Add
            // and Count on it directly.
            this.SearchResults = new ObservableCollection<ProviderDetails>();
        }

        /// <summary>
        /// Occurs when the suspension state of a selected provider changed after reloading its history.
        /// </summary>
        public event EventHandler<ProviderDetails> ProviderHistoryChanged
        {
            // Handlers are stored in the weak event source rather than in a delegate field.
            add => this.providerHistoryChanged.Subscribe(value);
            remove => this.providerHistoryChanged.Unsubscribe(value);
        }

        /// <summary>
        /// Gets the search command.
        /// </summary>
        /// <value>The search command.</value>
        public RelayCommand<SearchKind> SearchCommand
            => this.searchCommand ??= new RelayCommand<SearchKind>(this.SearchForMode);

        /// <summary>
        /// Gets the load previous providers command.
        /// </summary>
        /// <value>The load previous providers command.</value>
        public RelayCommand DoLoadPreviousProvidersCommand => this.loadPreviousProviders ??= new RelayCommand(
                         this.DoLoadPreviousProviders, this.CanExecutePreviousProviders);

        /// <summary>
        /// Gets the select provider command.
        /// </summary>
        /// <value>
        /// The select provider command.
        /// </value>
        public RelayCommand<int> SetSelectedProviderCommand
            => this.setSelectedProvider ??= new RelayCommand<int>(this.DoSetSelctedProvider);

        /// <summary>
        /// Gets or sets a value indicating whether the bottom bar is busy.
        /// </summary>
        public bool IsBusy
        {
            get => this.isBusy;
            // SetProperty stores the value and raises change notification only when it differs
            // from the current one.
            private set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Gets or sets a value indicating search result state message.
        /// </summary>
        public string SearchResultStateLabel
        {
            get => this.searchResultStateLabel;
            private set => this.SetProperty(ref this.searchResultStateLabel, value);
        }

        /// <summary>
        /// Gets or sets a value indicating show clear buttons.
        /// </summary>
        public bool ShowClearButton
        {
            get => this.showClearButton;
            private set => this.SetProperty(ref this.showClearButton, value);
        }

        /// <summary>
        /// Gets or sets whether one or more providers matched the given search criteria.
        /// </summary>
        public bool? FoundProvidersMatchingCriteria
        {
            get => this.foundProvidersMatchingCriteria;
            private set => this.SetProperty(ref this.foundProvidersMatchingCriteria, value);
        }

        /// <summary>
        /// Gets or sets whether the search results contain a previous provider.
        /// </summary>
        public bool HasPreviousResults
        {
            get => this.hasPreviousResults;
            private set => this.SetProperty(ref this.hasPreviousResults, value);
        }

        /// <summary>
        /// Gets or sets the selected provider.
        /// </summary>
        public ProviderDetails SelectedProvider
        {
            get => this.selectedProvider;
            set
            {
                // Captured before assignment because clearing the treatment list below depends on
                // whether a provider was already selected.
                bool previouslyUnselected = this.selectedProvider == null;

                // Assigning the instance already held returns here, so the flow, the treatment
                // list and analytics stay untouched.
                if (!this.SetProperty(ref this.selectedProvider, value))
                {
                    return;
                }

                if (this.ClaimFlow is SearchCriteria step)
                {
                    // Keeps the claim flow's selection in step with this view model.
                    step.SelectedProvider = this.SelectedProvider;
                }

                if (this.ClaimFlow is ITreatmentClaimFlow providerAttendedPage)
                {
                    // Changing from one provider to another, or to null, clears treatments already
                    // entered in a treatment flow; the first selection leaves them.
                    if (!previouslyUnselected)
                    {
                        providerAttendedPage.TreatmentList?.Clear();
                    }
                }

                if (this.SelectedProvider != null)
                {
                    // Clearing the selection is not tracked; every non-null assignment, the
                    // placeholder included, logs a ProviderSelected event.
                    this.SetPharmacySelectedProviderTrackableAction();
                }
            }
        }

        /// <summary>
        /// Gets or sets the provider search mode.
        /// </summary>
        /// <value>
        /// The provider search mode.
        /// </value>
        public SearchKind SearchMode
        {
            get => this.searchMode;

            set
            {
                // Fires only on an actual change into PharmacyNameOrNumber while no results are
                // shown and both criteria fields are empty. Example: switching to name-or-number
                // before typing anything, with an empty list, loads recently used providers
                // instead.
                if (this.SetProperty(ref this.searchMode, value) && this.SearchMode == SearchKind.PharmacyNameOrNumber &&
                    this.SearchResults?.Any() == false && string.IsNullOrEmpty(this.PharmacyProviderSearchMethod.ProviderPharmacy) && string.IsNullOrEmpty(this.PharmacyProviderSearchMethod.PostCode))
                {
                    // That search sets SearchMode back to RecentlyUsedProviders once it succeeds
                    // and clears the criteria fields.
                    this.SearchCommand.Execute(SearchKind.RecentlyUsedProviders);
                }
            }
        }

        /// <summary>
        /// Explicit interface member that converts by underlying numeric value, so SearchKind and
        /// PharmacySearchScope must give each mode the same value; the setter runs the SearchMode
        /// side effect above.
        /// </summary>
        PharmacySearchScope IPharmacySearchStep.SearchMode { get => (PharmacySearchScope)this.SearchMode; set => this.SearchMode = (SearchKind)value; }

        /// <summary>
        /// Gets or sets the pharmacy name and number.
        /// </summary>
        public string ProviderPharmacy
        {
            // Pass-through to the search field; reading either property creates that field on
            // first access.
            get => this.PharmacyProviderSearchMethod.ProviderPharmacy;
            set => this.PharmacyProviderSearchMethod.ProviderPharmacy = value;
        }

        /// <summary>
        /// Gets or sets the post code.
        /// </summary>
        public string PostCode
        {
            get => this.PharmacyProviderSearchMethod.PostCode;
            set => this.PharmacyProviderSearchMethod.PostCode = value;
        }

        /// <summary>
        /// Gets or sets search results.
        /// </summary>
        public ObservableCollection<ProviderDetails> SearchResults
        {
            get => this.searchResults;
            set
            {
                // Reference comparison skips re-syncing when the same collection instance is
                // assigned again.
                if (this.searchResults == value)
                {
                    return;
                }

                if (this.SetProperty(ref this.searchResults, value))
                {
                    // A new collection is copied to the flow at once; in-place edits made later
                    // are synced explicitly by the search and validation methods.
                    this.SyncSearchResultsToClaimFlow(this.searchResults);
                }
            }
        }

        /// <summary>
        /// Gets the pharmacy claim provider search method.
        /// </summary>
        public PharmacySearchField PharmacyProviderSearchMethod =>
            this.pharmacyClaimProviderSearchMethod ??= this.GetPharmacyProviderSearchMethod();

        /// <summary>
        /// Gets the loader of previously used providers.
        /// </summary>
        private ResultsLoader PreviousProvidersLoader
        {
            get
            {
                // After OnDeactivated clears the field, this builds a new loader. SearchEndedAsync
                // compares by reference, so only the current instance is recognised as the
                // previous providers loader.
                return this.previousProvidersLoader ??= this.CreatePreviousProvidersLoader();
            }
        }

        /// <summary>
        /// Restores the search state held by the claim flow.
        /// </summary>
        public void RefreshFromClaimFlow()
        {
            if (this.ClaimFlow is SearchCriteria step)
            {
                // Label and clear button are reset first and recomputed at the end of this method
                // from the restored state.
                this.SearchResultStateLabel = null;
                this.ShowClearButton = false;

                // With neither criteria field stored, the search field is cleared instead of
                // having empty values copied into it.
                if (string.IsNullOrEmpty(step.ProviderPharmacy) && string.IsNullOrEmpty(step.PostCode))
                {
                    this.PharmacyProviderSearchMethod.Clear();
                }
                else
                {
                    this.ProviderPharmacy = step.ProviderPharmacy;
                    this.PostCode = step.PostCode;
                }

                // Set after the criteria, so a name-or-number search with stored criteria does not
                // fall back to the recently used providers.
                this.SearchMode = (SearchKind)step.SearchMode;

                var searchResults = step.SearchResults;

                // Restore previously search results
                if (searchResults != null && searchResults.Count > 0)
                {
                    // Cancel previous search if any
                    this.cancellationToken?.Cancel();

                    // Snapshot of the flow's results taken before SearchResults is cleared, so the
                    // refill loop reads a fixed array.
                    var results = new ProviderDetails[searchResults.Count];
                    searchResults.CopyTo(results, 0);

                    // Items are replaced in place, keeping the bound collection instance, so the
                    // SearchResults setter and its sync do not run.
                    this.SearchResults.Clear();
                    foreach (var result in results)
                    {
                        this.SearchResults.Add(result);
                    }

                    // Stored results never contain the placeholder because syncing strips it, so
                    // criteria modes get it added back here.
                    if (this.SearchMode != SearchKind.RecentlyUsedProviders)
                    {
                        this.AddNoResultsPlaceholder(this.SearchResults);
                    }
                }

                // Restored after the results. The setter writes it back to the flow and, if a
                // different provider was selected before, clears a treatment flow's list.
                this.SelectedProvider = step.SelectedProvider;

                var resultsFound = this.SearchResults.Count;
                var currentMode = this.SearchMode;
                // Previously used and confirm exit have no match state, so the flag is null for
                // them.
                var withoutMatchState = currentMode == SearchKind.RecentlyUsedProviders || currentMode == SearchKind.ConfirmExit;
                this.FoundProvidersMatchingCriteria = withoutMatchState ? null : resultsFound > 0;
                this.ShowClearButton = this.SearchMode != SearchKind.RecentlyUsedProviders;
                // Placeholders are excluded from the shown count; for example, three providers
                // plus the placeholder read as three results.
                var placeholders = this.SearchResults.Count(result => result is UnknownPharmacyProvider);
                // Previously used shows its label only when entries exist, confirm exit shows
                // nothing, and other modes show the formatted count.
                this.SearchResultStateLabel = this.SearchMode == SearchKind.RecentlyUsedProviders ?
                    this.SearchResults.Count > 0 ? AppResources.PreviouslyUsedProvidersLabel : string.Empty :
                    this.SearchMode == SearchKind.ConfirmExit ? string.Empty :
                    string.Format(AppResources.ResultsFoundLabel, this.SearchResults.Count - placeholders);
            }
        }

        /// <inheritdoc />
        public override async Task GoToNextStepAsync()
        {
            // Validation runs first because it can assign the placeholder (confirm exit, or a
            // valid search with no results) or clear the selection before the missing-provider
            // check.
            await this.ValidateSearchModeAsync();

            // Navigation stops here with a dialog; the flow still holds whatever validation
            // stored.
            if (this.SelectedProvider == null)
            {
                await this.loaderService.Value.ShowMessage(AppResources.PharmacyClaimProviderMissingDescription, AppResources.PharmacyClaimProviderMissingTitle, AppResources.OkButton, null);
                return;
            }

            // In confirm exit, validation has just assigned a placeholder provider, so this point
            // is reached and the exit is logged.
            if (this.SearchMode == SearchKind.ConfirmExit)
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ProviderSearchExit, null, false, false, null);
            }

            await base.GoToNextStepAsync();
        }

        /// <inheritdoc />
        public override async Task GoToPreviousStepAsync()
        {
            // Backward navigation also validates, so the flow receives the settled mode and
            // results whichever way the user leaves.
            await this.ValidateSearchModeAsync();
            await base.GoToPreviousStepAsync();
        }

        /// <summary>
        /// Adds the placeholder entry for a provider that is not listed.
        /// </summary>
        /// <param name="results">Results to display.</param>
        public void AddNoResultsPlaceholder(ICollection<ProviderDetails> results)
        {
            // Duplicate calls leave the list unchanged, so at most one placeholder is kept.
            if (results.Any(result => result is UnknownPharmacyProvider))
            {
                return;
            }

            // Appended, so the placeholder appears after the real results.
            results.Add(new UnknownPharmacyProvider());
        }

        /// <summary>
        /// Search started.
        /// </summary>
        /// <returns>The task.</returns>
        public Task SearchStartedAsync() => this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
        {
            // Runs on the main thread because bound properties and SearchResults change. Clearing
            // the selection goes through its setter, so a treatment flow loses its list if a
            // provider was selected.
            this.IsBusy = true;
            this.ShowClearButton = false;
            this.SelectedProvider = null;
            this.FoundProvidersMatchingCriteria = null;
            this.SearchResults.Clear();
            // The wait indicator shown here is dismissed in SearchEndedAsync.
            await this.loaderService.Value.ShowWaitAsync();
        });

        /// <summary>
        /// Search ended.
        /// </summary>
        /// <param name="criteria">The search that ended.</param>
        /// <param name="count">The number of results found.</param>
        /// <returns>Search ended task.</returns>
        public Task SearchEndedAsync(IProviderNumberViewModel criteria, int? count)
        {
            return this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
            {
                this.IsBusy = false;
                // The previous providers loader is recognised by reference, so its results get the
                // previously used label and no clear button; any other criteria count as a
                // criteria search.
                this.UpdateResultState(ReferenceEquals(criteria, this.PreviousProvidersLoader), count);
                await this.loaderService.Value.DismissWaitAsync();
            });
        }

        /// <summary>
        /// Cancel any request when navigating away from page.
        /// </summary>
        protected override void OnDeactivated()
        {
            // Cancels any running search and drops both loaders so they are rebuilt when the page
            // becomes active again.
            this.cancellationToken?.Cancel();
            this.previousProvidersLoader = null;
            this.pharmacyClaimProviderSearchMethod = null;
            base.OnDeactivated();
        }

        /// <summary>
        /// Runs a search for the given mode, one search at a time.
        /// </summary>
        /// <param name="searchMode">Type of search.</param>
        /// <returns>A Task.</returns>
        private async Task SearchForModeCore(SearchKind searchMode)
        {
            try
            {
                // Waits without a token, so a search queued behind another always runs once the
                // lock is free.
                await this.searchLock.WaitAsync();
                // Forgets the last pick, so tapping the same position in the new results is
                // handled rather than skipped.
                this.lastSelectedProviderIndex = null;
                await this.RunProviderSearchAsync(searchMode);
            }
            finally
            {
                // Released in finally so a failing search does not block later searches and loads.
                this.searchLock.Release();
            }
        }

        /// <summary>
        /// Performs the provider search and applies its results.
        /// </summary>
        /// <param name="searchMode">Type of search.</param>
        /// <returns>A Task.</returns>
        private async Task RunProviderSearchAsync(SearchKind searchMode)
        {
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                // A previously used search first wipes typed criteria; this happens on the main
                // thread because the fields are bound.
                if (searchMode == SearchKind.RecentlyUsedProviders)
                {
                    this.PharmacyProviderSearchMethod.Clear();
                }
            });

            // Starts as Success. If a lookup throws, the finally below still sees Success with
            // providers null, so the list is cleared and a zero count is shown before the
            // exception leaves this method.
            var status = ProviderLookupResult.ResultStatus.Success;
            string error = null;
            IEnumerable<ProviderDetails> providers = null;

            // Cancel previous search if any
            this.cancellationToken?.Cancel();
            // The new source's token is handed to whichever lookup runs below.
            this.cancellationToken = new CancellationTokenSource();

            try
            {
                // Only name-or-number uses the criteria fields; every other mode, including
                // confirm exit, goes to the previously used providers loader.
                if (searchMode == SearchKind.PharmacyNameOrNumber)
                {
                    // The current modality's id scopes the criteria lookup.
                    var providersResult = await this.PharmacyProviderSearchMethod.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, this.cancellationToken.Token);
                    status = providersResult.Status;
                    error = providersResult.Error;
                    providers = providersResult.Providers;
                }
                else
                {
                    var providersResult = await this.GetProvidersAsync(this.cancellationToken.Token);
                    status = providersResult.Status;
                    error = providersResult.Error;
                    providers = providersResult.Providers;
                }
            }
            finally
            {
                // A successful lookup replaces the shown results, a non-cancelled failure shows a
                // dialog instead, and a cancelled one leaves the current list untouched.
                if (status == ProviderLookupResult.ResultStatus.Success)
                {
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        this.SearchResults.Clear();

                        if (providers != null)
                        {
                            foreach (var provider in providers)
                            {
                                this.SearchResults.Add(provider);
                            }
                        }

                        // Counted before the placeholder is added, so the label reflects real
                        // providers only.
                        this.UpdateResultState(searchMode == SearchKind.RecentlyUsedProviders, this.SearchResults.Count);

                        // The placeholder is added only when the criteria search returned entries;
                        // an empty search leaves the list empty.
                        if (searchMode == SearchKind.PharmacyNameOrNumber && this.SearchResults != null && this.SearchResults.Any())
                        {
                            this.AddNoResultsPlaceholder(this.SearchResults);
                        }
                    });

                    // Synced after the main-thread update; the flow's copy excludes the
                    // placeholder.
                    this.SyncSearchResultsToClaimFlow(this.SearchResults);
                    this.lastIndexedSearchMode = searchMode;
                    // Goes through the setter: a name-or-number search that returned nothing with
                    // both criteria empty starts a previously used search from there.
                    this.SearchMode = searchMode;

                    // Set pharmacy claim step properties
                    if (this.ClaimFlow is SearchCriteria pharmacyClaimStep)
                    {
                        pharmacyClaimStep.SearchMode = (PharmacySearchScope)searchMode;
                        // Criteria are stored in the flow with trailing whitespace trimmed.
                        pharmacyClaimStep.ProviderPharmacy = StringExtensions2.SafeTrimEnd(this.PharmacyProviderSearchMethod.ProviderPharmacy);
                        pharmacyClaimStep.PostCode = StringExtensions2.SafeTrimEnd(this.PharmacyProviderSearchMethod.PostCode);
                    }
                }
                else if (status != ProviderLookupResult.ResultStatus.Cancelled)
                {
                    // The flag passed here separates network errors from other failures for the
                    // dialog.
                    await MessageDialogExtensions.ShowSomethingWentWrongAsync(this.loaderService, status == ProviderLookupResult.ResultStatus.NetworkError);
                }
            }

            // Every non-cancelled outcome is tracked; the error text decides between the success
            // and failure events.
            if (status != ProviderLookupResult.ResultStatus.Cancelled)
            {
                this.TrackSearchResult(error);
            }
        }

        /// <summary>
        /// Loads the previously used providers.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task LoadPreviousProvidersAsync()
        {
            // Confirm exit keeps the list empty, so nothing is loaded.
            if (this.SearchMode == SearchKind.ConfirmExit)
            {
                return;
            }

            IEnumerable<ProviderDetails> providers = null;

            // Cancel previous search if any
            this.cancellationToken?.Cancel();
            this.cancellationToken = new CancellationTokenSource();
            // Captured locally, so a later search replacing the field does not change which token
            // this load observes.
            var doSearchCancellationToken = this.cancellationToken.Token;
            // Records whether WaitAsync succeeded, so the semaphore is released only if this call
            // acquired it.
            bool lockTaken = false;

            try
            {
                try
                {
                    // Waiting is cancellable; a load superseded before it gets the lock gives up
                    // without running.
                    await this.searchLock.WaitAsync(doSearchCancellationToken);
                    lockTaken = true;
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        this.IsBusy = true;
                    });

                    var providersResult = await this.GetProvidersAsync(doSearchCancellationToken);
                    // Turns a late cancellation into the empty catch below, so results from a
                    // superseded load are not added.
                    doSearchCancellationToken.ThrowIfCancellationRequested();
                    // A failed lookup contributes no providers and shows no error dialog.
                    providers = providersResult.Status == ProviderLookupResult.ResultStatus.Success ? providersResult.Providers : null;
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Other failures are logged, and the load continues to the finally with no
                    // providers.
                    await this.loggingService.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                // Based only on the providers just loaded, not on what SearchResults already held.
                this.HasPreviousResults = providers?.Any() ?? false;

                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    // Loaded providers are appended to the existing results; nothing is cleared
                    // first.
                    if (providers != null)
                    {
                        foreach (var provider in providers)
                        {
                            this.SearchResults.Add(provider);
                        }
                    }
                });

                this.SyncSearchResultsToClaimFlow(this.SearchResults);

                if (this.ClaimFlow is SearchCriteria pharmacyClaimStep)
                {
                    // Writes this fixed scope value to the flow whatever the outcome of the load.
                    pharmacyClaimStep.SearchMode = PharmacySearchScope.Third;
                }

                if (lockTaken)
                {
                    // Released last, after results are applied and synced, so a waiting search
                    // cannot interleave with them.
                    this.searchLock.Release();
                }
            }
        }

        /// <summary>
        /// Get the providers asynchronously.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>Returns get result async.</returns>
        private async Task<ProviderLookupResult> GetProvidersAsync(CancellationToken cancellationToken)
        {
            // Every previously used lookup goes through the lazily created loader, scoped by the
            // current modality's id.
            return await this.PreviousProvidersLoader.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, cancellationToken);
        }

        /// <summary>
        /// Copies the search results without placeholders to the claim flow.
        /// </summary>
        /// <param name="results">The search results.</param>
        private void SyncSearchResultsToClaimFlow(ICollection<ProviderDetails> results)
        {
            if (this.ClaimFlow is SearchCriteria pharmacyClaimStep)
            {
                // Builds a new filtered collection on each call, so the flow never stores the
                // placeholder and never shares the view model's collection.
                pharmacyClaimStep.SearchResults = new ObservableCollection<ProviderDetails>(results.Where(result => result is not UnknownPharmacyProvider));
            }
        }

        /// <summary>
        /// Does the provider selection.
        /// </summary>
        /// <param name="index">The index of the selected search result.</param>
        /// <returns>A Task.</returns>
        private async Task SelectProviderAtIndexAsync(int index)
        {
            // A tap that arrives while a history reload is running waits here until that reload
            // finishes.
            using (await this.selectionLock.LockAsync())
            {
                int? previousIndex = this.lastSelectedProviderIndex;
                // Example: tapping index 2 twice with a provider selected returns on the second
                // tap; if the selection was cleared, the same index is processed again.
                if (previousIndex == index && this.SelectedProvider != null)
                {
                    return;
                }

                this.lastSelectedProviderIndex = index;
                // A negative index is recorded as the last pick but selects nothing.
                if (index < 0)
                {
                    return;
                }

                // An out-of-range index yields null and is ignored.
                var selectedItem = this.SearchResults.ElementAtOrDefault(index);

                if (selectedItem == null)
                {
                    return;
                }

                // The placeholder is selected directly, without any history check.
                if (selectedItem is UnknownPharmacyProvider)
                {
                    this.SelectedProvider = selectedItem;
                    return;
                }

                // Previously used results, and results already carrying history, are judged from
                // local history without an API call; the assignment is posted to the main thread
                // without waiting.
                if (this.SearchMode != SearchKind.PharmacyNameOrNumber || selectedItem.SuspendedCeasedHistory != null)
                {
                    this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
                    {
                        // A provider for which IsSuspensionExpired is false ends with no selection
                        // rather than being selected.
                        this.SelectedProvider = HistoryExtensions.IsSuspensionExpired(selectedItem) ? selectedItem : null;
                    });
                    return;
                }

                bool validationFailed = false;
                try
                {
                    try
                    {
                        // Shows the wait indicator on the main thread before the network call.
                        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () => await this.loaderService.Value.ShowWaitAsync());

                        // Uses CancellationToken.None, so starting a new search does not cancel
                        // this reload.
                        var provider = await this.providerApi.Value.GetProviderByIdAsync(selectedItem.ProviderId, CancellationToken.None);

                        // Compares the check before and after the update; the event fires only
                        // when the result flips, for example when the cached history passed but
                        // the fresh one does not.
                        bool wasSuspensionExpired = HistoryExtensions.IsSuspensionExpired(selectedItem);
                        // Updates the result entry in place, so a later tap on it takes the
                        // local-history path above.
                        selectedItem.SuspendedCeasedHistory = provider.SuspendedCeasedHistory;
                        bool isSuspensionExpired = HistoryExtensions.IsSuspensionExpired(selectedItem);
                        if (wasSuspensionExpired != isSuspensionExpired)
                        {
                            this.providerHistoryChanged.Raise(this, selectedItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Recorded so the finally shows the technical issues dialog instead of
                        // selecting.
                        validationFailed = true;
                        await this.loggingService.Value.LogHandledExceptionAsync(ex);
                    }
                }
                finally
                {
                    // Runs in finally so the indicator is dismissed and the outcome applied
                    // whether the reload succeeded or threw.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
                    {
                        await this.loaderService.Value.DismissWaitAsync();
                        await this.ValidateProviderSelectionAsync(validationFailed, selectedItem);
                    });
                }
            }
        }

        /// <summary>
        /// Selects the provider if its history allows it.
        /// </summary>
        /// <param name="validationFailed">Whether loading the provider history failed.</param>
        /// <param name="provider">The provider to select.</param>
        /// <returns>A Task.</returns>
        private async Task ValidateProviderSelectionAsync(bool validationFailed, ProviderDetails provider)
        {
            if (validationFailed)
            {
                // The dialog is awaited before the selection is cleared.
                await this.loaderService.Value.ShowTechnicalIssuesDialogAsync(null);
                this.SelectedProvider = null;
            }
            else
            {
                this.SelectedProvider = HistoryExtensions.IsSuspensionExpired(provider) ? provider : null;
            }
        }

        /// <summary>
        /// Tracks the outcome of a provider search.
        /// </summary>
        /// <param name="error">The search error, if any.</param>
        private void TrackSearchResult(string error)
        {
            // Null and empty errors both count as success.
            bool noError = string.IsNullOrEmpty(error);
            string eventName = noError ? AnalyticsEvents.ProviderSearchSucceeded : AnalyticsEvents.ProviderSearchFailed;
            var properties = new List<KeyValuePair<string, string>>();
            if (!noError)
            {
                properties.Add(new KeyValuePair<string, string>(AnalyticsEvents.ErrorMessageKey, error));
            }

            // Properties are empty on success; on failure they carry the error message.
            this.LogValidationEvent(eventName, properties);
        }

        /// <summary>
        /// Tracks the selected provider.
        /// </summary>
        private void SetPharmacySelectedProviderTrackableAction()
        {
            // Reached only from the SelectedProvider setter when the value is non-null, so reading
            // ProviderName has an instance; placeholder selections are tracked with their name
            // too.
            this.LogValidationEvent(
                AnalyticsEvents.ProviderSelected,
                new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(AnalyticsEvents.ProviderNameKey, this.SelectedProvider.ProviderName),
                });
        }

        /// <summary>
        /// Creates the loader of previously used providers.
        /// </summary>
        private ResultsLoader CreatePreviousProvidersLoader() => new (this, this.claimApi, this.loggingService, this.membershipService, this.providerApi);

        /// <summary>
        /// Gets the provider pharmacy claim search method instance.
        /// </summary>
        private PharmacySearchField GetPharmacyProviderSearchMethod() => new (this, this.analyticsTracker, this.claimFlowContext, this.providerApi, this.loggingService);

        /// <summary>
        /// Updates the result state shown below the search.
        /// </summary>
        /// <param name="isPreviouslyUsed">Whether the results are previously used providers.</param>
        /// <param name="resultsFound">The number of results found.</param>
        private void UpdateResultState(bool isPreviouslyUsed, int? resultsFound)
        {
            // The clear button is shown for criteria results and hidden for previously used ones.
            this.ShowClearButton = !isPreviouslyUsed;
            var placeholders = this.SearchResults.Count(result => result is UnknownPharmacyProvider);
            // Example: a criteria search with resultsFound null shows 0, and the flag below
            // becomes false because a null compared with 0 yields false; previously used with null
            // shows an empty label.
            this.SearchResultStateLabel = isPreviouslyUsed ?
                resultsFound > 0 ? AppResources.PreviouslyUsedProvidersLabel : string.Empty :
                string.Format(AppResources.ResultsFoundLabel, resultsFound.HasValue ? resultsFound.Value - placeholders : 0);
            // Null for previously used providers, otherwise whether the count is above zero.
            this.FoundProvidersMatchingCriteria = isPreviouslyUsed ? null : resultsFound > 0;
        }

        /// <summary>
        /// Validates the current search mode and selection, and stores the resulting state in the claim flow.
        /// </summary>
        /// <returns>A Task.</returns>
        private async Task ValidateSearchModeAsync()
        {
            switch (this.SearchMode)
            {
                case SearchKind.ConfirmExit:
                    // Confirm exit always proceeds with a fresh placeholder as the selection.
                    this.lastIndexedSearchMode = SearchKind.ConfirmExit;
                    this.SelectedProvider = new UnknownPharmacyProvider();
                    break;

                case SearchKind.RecentlyUsedProviders:
                    // A placeholder left over from another mode is dropped, since previously used
                    // needs a real pick.
                    if (this.SelectedProvider is UnknownPharmacyProvider)
                    {
                        this.SelectedProvider = null;
                    }

                    this.lastIndexedSearchMode = SearchKind.RecentlyUsedProviders;
                    break;

                default:
                    // A selection present in the current results is kept; validating the typed
                    // criteria then only decides which mode the flow records.
                    if (this.SelectedProvider != null && this.SearchResults.Contains(this.SelectedProvider))
                    {
                        bool isValid = await this.PharmacyProviderSearchMethod.ValidateAsync();
                        // Re-checked after the await, since the selection can change while
                        // validation runs.
                        bool hasSelection = this.SelectedProvider != null && this.SearchResults.Contains(this.SelectedProvider);
                        if (isValid)
                        {
                            this.lastIndexedSearchMode = SearchKind.PharmacyNameOrNumber;
                        }
                        else if (hasSelection)
                        {
                            // With invalid criteria but a provider still selected, the flow
                            // records previously used.
                            this.lastIndexedSearchMode = SearchKind.RecentlyUsedProviders;
                        }
                    }
                    else if (!await this.PharmacyProviderSearchMethod.ValidateAsync())
                    {
                        // Reached with no selection, or one not in the results; invalid criteria
                        // leave no selection.
                        this.SelectedProvider = null;
                    }
                    else if (!this.SearchResults.Any())
                    {
                        // Valid criteria with no results means the provider is not listed, so the
                        // placeholder is selected and name-or-number recorded.
                        this.SelectedProvider = new UnknownPharmacyProvider();
                        this.lastIndexedSearchMode = SearchKind.PharmacyNameOrNumber;
                    }

                    break;
            }

            // Reset ClaimFlow state
            if (this.ClaimFlow is SearchCriteria pharmacyClaimStep)
            {
                // Stored by numeric cast, relying on matching enum values as in the explicit
                // SearchMode member.
                pharmacyClaimStep.SearchMode = (PharmacySearchScope)this.lastIndexedSearchMode;
                if (this.lastIndexedSearchMode == SearchKind.ConfirmExit)
                {
                    // Confirm exit stores empty results in the flow and clears the shown list.
                    this.SyncSearchResultsToClaimFlow(new List<ProviderDetails>());
                    this.SearchResults.Clear();
                }
                else
                {
                    this.SyncSearchResultsToClaimFlow(this.SearchResults);
                }

                if (this.lastIndexedSearchMode == SearchKind.ConfirmExit)
                {
                    // Criteria are blanked in the flow and prior validation state reset, so
                    // returning to this step starts empty.
                    pharmacyClaimStep.PostCode = string.Empty;
                    pharmacyClaimStep.ProviderPharmacy = string.Empty;
                    this.ClearValidationPriorState();
                }
            }
        }

        /// <summary>
        /// Performing a search.
        /// </summary>
        /// <param name="searchMode">Type of search.</param>
        private async void SearchForMode(SearchKind searchMode)
        {
            // Bridges the synchronous relay command to the awaited, lock-guarded search.
            await this.SearchForModeCore(searchMode);
        }

        /// <summary>
        /// Do load previous providers.
        /// </summary>
        private async void DoLoadPreviousProviders()
        {
            // Bridges the relay command to the awaited load of previous providers.
            await this.LoadPreviousProvidersAsync();
        }

        /// <summary>
        /// Determines whether this instance can execute previous providers.
        /// Only if there are no results and the user has not typed anything.
        /// </summary>
        /// <returns>A bool.</returns>
        private bool CanExecutePreviousProviders()
        {
            // Reads ProviderPharmacy and PostCode, which creates the search field on the first
            // call.
            return (this.SearchResults == null || !this.SearchResults.Any())
                && this.SearchMode != SearchKind.ConfirmExit
                &&
                string.IsNullOrEmpty(this.ProviderPharmacy) &&
                string.IsNullOrEmpty(this.PostCode);
        }

        /// <summary>
        /// Does the provider selection.
        /// </summary>
        /// <param name="index">The index of the selected search result.</param>
        private async void DoSetSelctedProvider(int index)
        {
            // Bridges the relay command to the awaited, lock-guarded selection.
            await this.SelectProviderAtIndexAsync(index);
        }
    }
}
