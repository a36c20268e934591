/*
 * Runs a claim wizard step in which the member picks a referring provider from a name search, a
 * number lookup or a list of previously used providers, and copies the choice back into the claim
 * flow. Searches start from SearchCommand and are serialized by a one-slot semaphore. Each search
 * fetches from one of three sources, drops providers lacking the configured specialty code, then
 * updates the result list, labels and clear-button state on the main thread. A selection passes an
 * async lock, a repeat-tap check, a suspension-period check against treatment dates and, for
 * name-search results, a details refresh before it is applied. Results, mode and selection are
 * copied into the claim flow, so RefreshSearchResults can restore them when the step is shown
 * again.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using CommunityToolkit.Mvvm.Input;
    using WeakEvent;

    /// <summary>
    /// Capture referring provider screen model.
    /// </summary>
    public sealed class ReferringProviderViewModel : WizardStepBase<ReferringProviderViewModel>, IReferringProviderStep, IClaimFlowStep, ISearchModeHost, ISearchLifecycle
    {
        #region Constants

        public const string SelectProviderKey = "claim.referring.provider.select";

        #endregion

        #region Fields

        /// <summary>
        /// Services are held as Lazy, so each is resolved only on first .Value access; several are
        /// also handed on to the child search models built further down.
        /// </summary>
        private readonly Lazy<IProviderApi> providerApi;
        private readonly Lazy<IUserFeedbackService> popupDisplayService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<IMainThreadDispatcher> uiDispatcher;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IClaimFlowService> claimFlowService;
        private readonly Lazy<IHtmlProvider> htmlProvider;
        /// <summary>
        /// Backs the ProviderSelected event; it is raised only from EligibilityHandler, when a
        /// refreshed history changes the suspension-lapsed outcome for a provider.
        /// </summary>
        private readonly WeakEventSource<HealthProvider> selectedReferringProviderChanged = new();
        private readonly Lazy<IConfigurationService> configurationReader;
        /// <summary>
        /// Serializes SelectProviderAsync so overlapping taps run one after another; it is separate
        /// from guard, which serializes searches and history loads.
        /// </summary>
        private readonly AsyncLock selectionLock = new();
        /// <summary>
        /// One-slot gate shared by SearchWithGuardAsync and LoadPreviousProviders, so a search and
        /// a history load never fetch at the same time.
        /// </summary>
        private readonly SemaphoreSlim guard = new(1);

        private bool isBusy;
        /// <summary>
        /// Last list position seen by ShouldSelectPosition; it is reset to null before each guarded
        /// search so the first tap on new results is never taken for a repeat.
        /// </summary>
        private int? searchReferringProviderDebouncer;
        private bool showClearButton;
        /// <summary>
        /// Tri-state: null while searching or when showing history results, true or false after a
        /// name or number search depending on whether anything came back.
        /// </summary>
        private bool? foundProvidersMatchingCriteria;
        private string searchResultStateLabel;
        private HealthProvider selectedReferringProvider;
        /// <summary>
        /// Provider chosen in the earlier search step, read from the flow in RefreshSearchResults;
        /// ApplySelectedReferringProvider rejects a referring provider with the same ProviderId.
        /// </summary>
        private HealthProvider selectedProvider;
        /// <summary>
        /// Starts at Third, the mode that GetResultsAsync routes to the history search.
        /// </summary>
        private ProviderSearchKind searchReferringMode = ProviderSearchKind.Third;
        private ObservableCollection<HealthProvider> searchReferringResults;
        /// <summary>
        /// Supplies the token for the running fetch; each new search or history load cancels the
        /// previous source before replacing it, and OnDeactivated cancels it as well.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private ObservableCollection<HelpQuestion> questionsAndAnswers;
        private RelayCommand captureHintTappedCommand;
        private RelayCommand doLoadPreviousProvidersCommand;
        private RelayCommand<int> setSelectedProviderCommand;
        private RelayCommand<ProviderSearchKind> searchCommand;
        private ProviderSearchViewModel providerName;
        private ProviderLookupViewModel providerNumber;
        private ProviderHistorySearch providerHistorySearch;
        private ProviderSearchKind searchMode;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferringProviderViewModel"/> class.
        /// </summary>
        /// <param name="providerApi">the provider api.</param>
        /// <param name="popupDisplayService">the user feedback service.</param>
        /// <param name="claimApi">the claim api.</param>
        /// <param name="membershipSession">the membership session.</param>
        /// <param name="exceptionLogger">the exception logger.</param>
        /// <param name="analyticsService">the analytics service.</param>
        /// <param name="claimFlowService">the claim flow service.</param>
        /// <param name="uiDispatcher">The UI Dispatcher.</param>
        /// <param name="htmlProvider">the html provider.</param>
        /// <param name="configurationReader">the configuration reader.</param>
        public ReferringProviderViewModel(
            Lazy<IProviderApi> providerApi,
            Lazy<IUserFeedbackService> popupDisplayService,
            Lazy<IClaimApi> claimApi,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IMainThreadDispatcher> uiDispatcher,
            Lazy<IHtmlProvider> htmlProvider,
            Lazy<IConfigurationService> configurationReader)
            : base(analyticsService, claimFlowService)
        {
            this.providerApi = providerApi;
            this.popupDisplayService = popupDisplayService;
            this.exceptionLogger = exceptionLogger;
            this.uiDispatcher = uiDispatcher;
            this.claimApi = claimApi;
            this.membershipSession = membershipSession;
            this.analyticsService = analyticsService;
            this.claimFlowService = claimFlowService;
            this.htmlProvider = htmlProvider;
            this.configurationReader = configurationReader;
            this.SearchReferringResults = new ObservableCollection<HealthProvider>();

            // The step stays invalid until a referring provider is set; ValidateAsync evaluates
            // this rule by property before its own suspension check.
            this.AddValidationRule(
                viewModel => viewModel.SelectedReferringProvider,
                viewModel => viewModel.SelectedReferringProvider is not null,
                AppResources.ClaimScreenProviderNotSelected);
        }

        #endregion

        #region Events

        /// <summary>
        /// Weak event.
        /// </summary>
        public event EventHandler<HealthProvider> ProviderSelected
        {
            // WeakEventSource holds subscribers weakly, so a handler does not by itself keep its
            // subscriber alive.
            add { this.selectedReferringProviderChanged.Subscribe(value); }
            remove { this.selectedReferringProviderChanged.Unsubscribe(value); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the command to search.
        /// </summary>
        public RelayCommand<ProviderSearchKind> SearchCommand => this.searchCommand ??= new RelayCommand<ProviderSearchKind>(this.DoSearch);

        /// <summary>
        /// Gets or Sets the search mode.
        /// </summary>
        public ProviderSearchKind SearchMode
        {
            get { return this.searchMode; }
            set { this.searchMode = value; }
        }

        /// <summary>
        /// Gets the given command to load previous providers.
        /// </summary>
        public RelayCommand DoLoadPreviousProvidersCommand => this.doLoadPreviousProvidersCommand ??= new RelayCommand(
        this.DoStartLoadPreviousProvidersCommand,
        this.CanLoadPreviousProviders);

        /// <summary>
        /// Gets the given command to set the selected referring provider.
        /// </summary>
        public RelayCommand<int> SetSelectedProviderCommand => this.setSelectedProviderCommand ??= new RelayCommand<int>(this.DoStartSelectedProviderCommand);

        /// <summary>
        /// Gets the capture hint command tapped.
        /// </summary>
        public RelayCommand CaptureHintTappedCommand => this.captureHintTappedCommand ??= new RelayCommand(this.DoCaptureHintTapped);

        /// <summary>
        /// Gets a value indicating whether we are busy or not.
        /// </summary>
        public bool IsBusy
        {
            get { return this.isBusy; }

            private set { this.SetProperty(ref this.isBusy, value); }
        }

        /// <summary>
        /// Gets the search result label text.
        /// </summary>
        public string SearchResultStateLabel
        {
            get { return this.searchResultStateLabel; }
            private set { this.SetProperty(ref this.searchResultStateLabel, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the clear button is visible.
        /// </summary>
        public bool ShowClearButton
        {
            get => this.showClearButton;
            private set => this.SetProperty(ref this.showClearButton, value);
        }

        /// <summary>
        /// Gets a value indicating whether any providers are found or not.
        /// </summary>
        public bool? FoundProvidersMatchingCriteria
        {
            get => this.foundProvidersMatchingCriteria;
            private set => this.SetProperty(ref this.foundProvidersMatchingCriteria, value);
        }

        /// <summary>
        /// Gets or sets the selected referring provider.
        /// </summary>
        public HealthProvider SelectedReferringProvider
        {
            get
            {
                return this.selectedReferringProvider;
            }

            set
            {
                // SetProperty returns false for an unchanged value, so setting the same provider
                // again neither writes it to the flow nor logs a second select event.
                if (!this.SetProperty(ref this.selectedReferringProvider, value))
                {
                    return;
                }

                // Mirror the choice into the shared claim flow when it has a referring-provider
                // slot, so the flow keeps it after this model is left.
                if (this.ClaimFlow is IReferringProviderStep captureReferringProviderFlow)
                {
                    captureReferringProviderFlow.SelectedReferringProvider = this.SelectedReferringProvider;
                }

                // Clearing the selection is never logged; only a non-null provider raises the
                // select event.
                if (this.SelectedReferringProvider is not null)
                {
                    this.SendSelectProviderEvent();
                }
            }
        }

        /// <summary>
        /// Gets or sets the search mode for search referring result.
        /// </summary>
        public ProviderSearchKind SearchReferringMode
        {
            get => this.searchReferringMode;
            set => this.SetProperty(ref this.searchReferringMode, value);
        }

        /// <summary>
        /// Gets or sets the search referring results.
        /// </summary>
        public ObservableCollection<HealthProvider> SearchReferringResults
        {
            get => this.searchReferringResults;
            set
            {
                // The same instance is ignored; a new instance is stored and a copy of it is
                // pushed into the claim flow.
                if (this.searchReferringResults == value)
                {
                    return;
                }

                if (this.SetProperty(ref this.searchReferringResults, value))
                {
                    this.ShareSearchReferringResults(this.searchReferringResults);
                }
            }
        }

        /// <summary>
        /// Built once on first read; the answer HTML is styled through the html provider at that
        /// moment and not refreshed afterwards.
        /// </summary>
        public ObservableCollection<HelpQuestion> QuestionsAndAnswers =>
            this.questionsAndAnswers ??= new ObservableCollection<HelpQuestion>
            {
                new HelpQuestion
                {
                    MessageType = Priority.Third,
                    Question = AppResources.ReferringProviderHelpTitle,
                    Answer = this.htmlProvider.Value.GetStyledHtml(AppResources.ReferringProviderHelpMessage, null)
                }
            };

        /// <summary>
        /// Gets the provider name.
        /// </summary>
        public ProviderSearchViewModel ProviderName => this.providerName ??= this.CreateSearchProviderCell();

        /// <summary>
        /// Gets the provider number.
        /// </summary>
        public ProviderLookupViewModel ProviderNumber => this.providerNumber ??= this.CreateSearchProviderNumberCell();

        /// <summary>
        /// Restores the search data from the claim flow.
        /// </summary>
        public void RefreshSearchResults()
        {
            // Picks up the provider from the earlier search step so the duplicate-provider check
            // in ApplySelectedReferringProvider has something to compare against.
            if (this.ClaimFlow is IProviderSearchStep providerSearchStep)
            {
                this.selectedProvider = providerSearchStep.SelectedProvider;
            }

            // With no referring-provider slot in the flow there is nothing to restore, so labels
            // and results stay as they are.
            if (this.ClaimFlow is not IReferringProviderStep claimFlowFullDetails)
            {
                return;
            }

            this.SearchResultStateLabel = null;
            this.ShowClearButton = false;
            this.SearchReferringMode = claimFlowFullDetails.SearchReferringMode;

            ObservableCollection<HealthProvider> searchResults = claimFlowFullDetails.SearchReferringResults;

            // An empty or missing saved list leaves the current results untouched.
            if (searchResults is not null && searchResults.Count > 0)
            {
                // Cancel any fetch in flight so its late results cannot overwrite the restored
                // list.
                this.cancellationTokenSource?.Cancel();
                // Snapshot the saved items before clearing, so the loop never reads from the
                // collection being cleared if both names refer to the same instance.
                HealthProvider[] mediaSearchResults = new HealthProvider[searchResults.Count];
                searchResults.CopyTo(mediaSearchResults, 0);
                this.SearchReferringResults?.Clear();
                foreach (HealthProvider item in mediaSearchResults)
                {
                    this.SearchReferringResults?.Add(item);
                }
            }

            // If the restored provider differs from the current one, the setter writes it back to
            // the flow and logs a select event.
            this.SelectedReferringProvider = claimFlowFullDetails.SelectedReferringProvider;

            // Example: saved mode Second with 3 results gives true, shows the clear button and
            // formats the results-found label with 3; mode Third with 3 results gives null, no
            // clear button and the previously-used label, or an empty label with 0 results.
            this.FoundProvidersMatchingCriteria = this.SearchReferringMode is not ProviderSearchKind.Third
                                                   ? this.SearchReferringResults?.Count > 0
                                                   : null;
            this.ShowClearButton = this.SearchReferringMode is not ProviderSearchKind.Third;

            this.SearchResultStateLabel = this.SearchReferringMode is ProviderSearchKind.Third
                           ? this.SearchReferringResults?.Count > 0
                               ? AppResources.PreviouslyUsedProvidersLabel
                               : string.Empty
                           : string.Format(AppResources.ResultsFoundLabel, this.SearchReferringResults?.Count);

            // The labels above are computed before this switch; only the local mode changes here,
            // and the flow's saved mode stays as it was.
            if (this.SearchReferringMode == ProviderSearchKind.Third)
            {
                this.SearchReferringMode = ProviderSearchKind.Second;
            }
        }

        /// <summary>
        /// Search the providers.
        /// </summary>
        /// <returns>The awaitable task.</returns>
        public Task SearchStartedAsync()
        {
            // Runs on the main thread because it clears a bound collection and flips bound flags;
            // the wait popup shown here is dismissed by SearchEndedAsync.
            return this.uiDispatcher.Value.InvokeOnMainThreadAsync(async () =>
            {
                this.IsBusy = true;
                this.ShowClearButton = false;
                // Setting null goes through the property setter, which writes null into the flow
                // and logs nothing.
                this.SelectedReferringProvider = null;
                this.FoundProvidersMatchingCriteria = null;
                this.SearchReferringResults.Clear();
                await this.popupDisplayService.Value.ShowWaitAsync();
            });
        }

        /// <summary>
        /// On search ended.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="searchCount">The search count.</param>
        /// <returns>The awaitable task.</returns>
        public Task SearchEndedAsync(ISearchResultsSource sender, int? searchCount)
        {
            return this.uiDispatcher.Value.InvokeOnMainThreadAsync(async () =>
            {
                this.IsBusy = false;

                // Reading HistorySearch creates the history search if none exists; a sender that
                // is that instance is treated as a local lookup, with no clear button, no found
                // flag and the previously-used label.
                this.SearchResults(ReferenceEquals(sender, this.HistorySearch), searchCount);

                await this.popupDisplayService.Value.DismissWaitAsync();
            });
        }

        /// <summary>
        /// Validates the provider.
        /// </summary>
        /// <returns>Returns true if the validation is a success, else returns false.</returns>
        public override Task<bool> ValidateAsync()
        {
            // Runs the not-null rule from the constructor first; only a set provider goes on to
            // the suspension check, while a missing one gets the not-selected snackbar.
            bool isValid = this.ValidatePropertyWithNotify(viewModel => viewModel.SelectedReferringProvider, false);
            if (isValid)
            {
                // A provider failing the suspension check gets the ceased-provider dialog from
                // CheckProviderValidity, so no snackbar is shown in this branch.
                isValid = this.CheckProviderValidity(this.SelectedReferringProvider);
            }
            else
            {
                this.popupDisplayService.Value.ShowSnackBar(AppResources.ClaimScreenProviderNotSelected, SnackBarStyle.Default, null, null, false);
            }

            // All checks here are synchronous; the result is only wrapped to satisfy the async
            // override.
            return Task.FromResult(isValid);
        }

        /// <summary>
        /// On model screen navigated from.
        /// </summary>
        protected override void OnDeactivated()
        {
            // Stop any fetch in progress and drop the three child search models; their properties
            // build fresh instances on next read, and the number cell gets its handlers attached
            // again at that point.
            this.cancellationTokenSource?.Cancel();
            this.providerHistorySearch = null;
            this.providerName = null;
            this.providerNumber = null;
            base.OnDeactivated();
        }

        /// <summary>
        /// Created on first read and dropped in OnDeactivated, so each visit to the step gets its
        /// own history search.
        /// </summary>
        private ProviderHistorySearch HistorySearch =>
            this.providerHistorySearch ??= this.CreateProviderHistorySearch();

        private async Task SearchWithGuardAsync(ProviderSearchKind searchMode)
        {
            // Waits without a token, so a search queues behind a running history load or search
            // instead of being skipped.
            await this.guard.WaitAsync();
            try
            {
                // Resetting the repeat-tap marker lets the first tap on the new result list count
                // as fresh, even at a previously tapped position.
                this.searchReferringProviderDebouncer = null;
                await this.SearchAsync(searchMode);
            }
            finally
            {
                this.guard.Release();
            }
        }

        /// <summary>
        /// Raised by the number lookup cell when its validation changes; the reset is posted to the
        /// main thread because it touches bound state.
        /// </summary>
        private void OnProviderTextChange(object sender, EventArgs _)
        {
            this.uiDispatcher.Value.BeginInvokeOnMainThread(this.ResetSearch);
        }

        /// <summary>
        /// Raised by the number lookup cell with the count it found; does the same as
        /// SearchEndedAsync but posts the work without awaiting it.
        /// </summary>
        private void OnProviderNumberTextChange(object sender, int? searchCount)
        {
            this.uiDispatcher.Value.BeginInvokeOnMainThread(async () =>
            {
                this.IsBusy = false;
                this.SearchResults(ReferenceEquals(sender, this.HistorySearch), searchCount);
                await this.popupDisplayService.Value.DismissWaitAsync();
            });
        }

        private async Task SearchAsync(ProviderSearchKind searchMode)
        {
            // Only mode Third clears both search inputs before fetching.
            await this.ResetSearchFieldsAsync(searchMode);

            // Status starts as Pending, the value ApplySearchResponseAsync treats as success; if
            // GetResultsAsync throws, status stays Pending with providers null, so the list ends
            // up emptied rather than an error dialog appearing.
            OperationResult.ResultStatus status = OperationResult.ResultStatus.Pending;
            IEnumerable<HealthProvider> providers = null;
            string error = string.Empty;

            // Cancel the previous fetch before creating a new source; GetResultsAsync reads the
            // token from this field.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();

            try
            {
                try
                {
                    OperationResult response = await this.GetResultsAsync(searchMode);
                    status = response.Status;
                    error = response.Error;
                    providers = response.Providers;
                }
                catch (Exception ex)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                // Runs in finally, so the filter and the result update happen whether or not the
                // fetch succeeded. Providers are kept only when ModalityIds contains the
                // configured code, and a null ModalityIds is dropped. Example: code 7 keeps a
                // provider with [3, 7] and drops one with [3].
                var medicalSpecialtyCode = await this.configurationReader.Value.GetIntAsync(ConfigurationKeys.MedicalSpecialtyCode);

                providers = providers?.Where(p => p.ModalityIds is not null && p.ModalityIds.Contains(medicalSpecialtyCode)).ToList();

                await this.ApplySearchResponseAsync(searchMode, status, providers);
            }

            // An Invalid status skips both the UI update and the search-performed log.
            if (status != OperationResult.ResultStatus.Invalid)
            {
                // Only modes First and Second map to event names in LogSearchPerformed; any other
                // mode logs with an empty name.
                this.LogSearchPerformed(this.SearchReferringMode, error);
            }
        }

        private async Task ResetSearchFieldsAsync(ProviderSearchKind searchMode)
        {
            if (searchMode == ProviderSearchKind.Third)
            {
                // ClearSearchFields reads ProviderName and ProviderNumber, which may construct
                // those cells, so it runs on the main thread.
                await this.uiDispatcher.Value.InvokeOnMainThreadAsync(this.ClearSearchFields);
            }
        }

        private async Task<OperationResult> GetResultsAsync(ProviderSearchKind searchMode)
        {
            // First goes to the name search, Second to the number lookup, and anything else to the
            // history search; each gets the current modality id and the shared token.
            switch (searchMode)
            {
                case ProviderSearchKind.First:
                    return await this.ProviderName.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, this.cancellationTokenSource.Token);
                case ProviderSearchKind.Second:
                    return await this.ProviderNumber.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, this.cancellationTokenSource.Token);
                default:
                    // Only the history branch logs an analytics event before fetching.
                    this.LogValidationEvent(StringTable.Text398, null);
                    return await this.GetReferringProviderFullListResultsAsync(this.cancellationTokenSource.Token);
            }
        }

        private async Task ApplySearchResponseAsync(ProviderSearchKind searchMode, OperationResult.ResultStatus status, IEnumerable<HealthProvider> providers)
        {
            // An Invalid status leaves the list and labels untouched and shows no dialog.
            if (status == OperationResult.ResultStatus.Invalid)
            {
                return;
            }

            // Pending is the success path; every other status goes to the error dialog.
            if (status == OperationResult.ResultStatus.Pending)
            {
                await this.ShowSearchResultsAsync(searchMode, providers);
                return;
            }

            await this.ShowSearchErrorAsync(status);
        }

        private async Task ShowSearchResultsAsync(ProviderSearchKind searchMode, IEnumerable<HealthProvider> providers)
        {
            // Replacing the list, updating labels and clearing the selection all change bound
            // state, so they run together on the main thread.
            await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                this.ReplaceSearchResults(providers);
                // The count is taken after specialty filtering, so the label reflects only the
                // providers that were kept.
                this.SearchResults(searchMode == ProviderSearchKind.Third, this.SearchReferringResults?.Count);
                this.SelectedReferringProvider = null;
                this.LogEmptySearchResults(searchMode);
            });

            // The flow's mode is recorded after the UI update, then a copy of the list is shared,
            // so RefreshSearchResults can restore both.
            if (this.ClaimFlow is IReferringProviderStep claimFlow)
            {
                claimFlow.SearchReferringMode = searchMode;
            }

            this.ShareSearchReferringResults(this.SearchReferringResults);
        }

        private void LogEmptySearchResults(ProviderSearchKind searchMode)
        {
            string eventName;
            string searchCriteria;

            // Logs only name and number searches that came back empty, with the entered name or
            // number as the criteria; every other mode returns early.
            if (searchMode == ProviderSearchKind.First)
            {
                eventName = StringTable.Text393;
                searchCriteria = this.ProviderName.ProviderName;
            }
            else if (searchMode == ProviderSearchKind.Second)
            {
                eventName = StringTable.Text396;
                searchCriteria = this.ProviderNumber.ProviderNumber;
            }
            else
            {
                return;
            }

            if (this.SearchReferringResults?.Count == 0)
            {
                this.LogValidationEvent(
                    eventName,
                    new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(StringTable.Text019, searchCriteria),
                    });
            }
        }

        private void ReplaceSearchResults(IEnumerable<HealthProvider> providers)
        {
            // Clears first, so a null providers argument leaves the results empty rather than
            // stale.
            this.SearchReferringResults?.Clear();
            if (providers is null)
            {
                return;
            }

            foreach (HealthProvider provider in providers)
            {
                this.SearchReferringResults?.Add(provider);
            }
        }

        private async Task ShowSearchErrorAsync(OperationResult.ResultStatus status)
        {
            // Incomplete maps to the no-connection texts; any other non-success status gets the
            // generic error texts.
            string title = status == OperationResult.ResultStatus.Incomplete ? AppResources.NoInternetConnection : AppResources.GenericErrorDialogTitle;
            string message = status == OperationResult.ResultStatus.Incomplete ? AppResources.ConnectToNetwork : AppResources.GenericErrorDialogMessage;

            // Dismiss the wait popup before showing the message so the two are not on screen
            // together.
            await this.popupDisplayService.Value.DismissWaitAsync();

            await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() => this.popupDisplayService.Value.ShowMessage(message, title));
        }

        private async Task LoadPreviousProviders()
        {
            IEnumerable<HealthProvider> providers = null;

            // Replacing the source also cancels any fetch a search has running; the token is
            // captured locally so a later replacement cannot swap it mid-call.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = this.cancellationTokenSource.Token;
            bool guardTaken = false;

            try
            {
                try
                {
                    // If another search or load replaces the source while this call waits, the
                    // wait throws OperationCanceledException and guardTaken stays false.
                    await this.guard.WaitAsync(cancellationToken);
                    guardTaken = true;

                    await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        this.IsBusy = true;
                    });

                    OperationResult response = await this.GetReferringProviderFullListResultsAsync(cancellationToken);

                    // A cancellation arriving after the fetch returns still discards its results.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Only a Pending status counts as success; any other status leaves providers
                    // null, so nothing is appended.
                    providers = response.Status == OperationResult.ResultStatus.Pending ? response.Providers : null;
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                // Results are appended without clearing, so the command only runs while the list
                // is empty.
                await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    if (providers is not null)
                    {
                        foreach (HealthProvider item in providers)
                        {
                            this.SearchReferringResults.Add(item);
                        }
                    }
                });

                // The flow gets a copy of the list and mode Third even when the load was cancelled
                // or failed.
                this.ShareSearchReferringResults(this.SearchReferringResults);

                if (this.ClaimFlow is IReferringProviderStep claimFlow)
                {
                    claimFlow.SearchReferringMode = ProviderSearchKind.Third;
                }

                // Released only when the wait took the gate; a wait cancelled before that holds
                // nothing to release.
                if (guardTaken)
                {
                    this.guard.Release();
                }
            }
        }

        private async Task<OperationResult> GetReferringProviderFullListResultsAsync(CancellationToken cancellationToken)
        {
            // Reading HistorySearch creates the history search on first use.
            return await this.HistorySearch.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, cancellationToken);
        }

        private void ShareSearchReferringResults(IEnumerable<HealthProvider> searchResults)
        {
            if (this.ClaimFlow is IReferringProviderStep referringFlow)
            {
                // A new collection is made from the items, so later changes to the view model's
                // list do not reach the flow until it is shared again.
                referringFlow.SearchReferringResults = new ObservableCollection<HealthProvider>(searchResults);
            }
        }

        private async Task SelectProviderAsync(int position)
        {
            // The lock makes rapid taps run in order, each seeing the debouncer and selection left
            // by the previous tap.
            using (await this.selectionLock.LockAsync())
            {
                if (!this.ShouldSelectPosition(position))
                {
                    return;
                }

                // ElementAtOrDefault yields null for a position past the end, which the next check
                // turns into a no-op.
                HealthProvider provider = this.SearchReferringResults.ElementAtOrDefault(position);

                if (provider is null || !this.CheckProviderValidity(provider))
                {
                    return;
                }

                // A failed details refresh makes the provider ineligible and clears any current
                // selection.
                if (!await this.GetProviderEligibility(provider))
                {
                    this.SelectedReferringProvider = null;
                    return;
                }

                this.ApplySelectedReferringProvider(provider);
            }
        }

        private bool ShouldSelectPosition(int position)
        {
            // A repeat tap on the selected row re-runs the suspension check, which can show the
            // ceased dialog again, and selects nothing. Example: tap 2 selects, tap 2 again
            // returns false, tap 3 proceeds. A negative position is recorded but rejected.
            if (this.searchReferringProviderDebouncer == position && this.SelectedReferringProvider is not null)
            {
                this.CheckProviderValidity(this.SelectedReferringProvider);
                return false;
            }

            this.searchReferringProviderDebouncer = position;
            return position >= 0;
        }

        private bool CheckProviderValidity(HealthProvider provider)
        {
            // No suspended/ceased history, or a flow that is not ClaimFlow2, counts as valid.
            if (provider.SuspendedCeasedHistory is null || this.ClaimFlow is not ClaimFlow2 treatmentSource)
            {
                return true;
            }

            // Fails only when one period contains every treatment date, inclusive at both ends.
            // Example: a period from day 1 to day 31 with treatments on days 5 and 20 fails; days
            // 5 and 40 pass. An empty treatment list makes All true, so any period at all fails.
            if (!provider.SuspendedCeasedHistory.Any(period => treatmentSource.TreatmentList.All(
                    item => item.DateOfTreatment >= period.StartDate && item.DateOfTreatment <= period.EndDate)))
            {
                return true;
            }

            // The dialog is posted without waiting: false is returned at once, and the dialog's OK
            // action clears the selection later.
            this.uiDispatcher.Value.BeginInvokeOnMainThread(() =>
                this.popupDisplayService.Value.ShowMessage(
                    AppResources.ReferringProviderCeasedMessage,
                    string.Empty,
                    AppResources.OkButton,
                    () =>
                    {
                        this.SelectedReferringProvider = null;
                    }));

            return false;
        }

        private async Task<bool> GetProviderEligibility(HealthProvider provider)
        {
            // Details are fetched only for results in mode First that have no history loaded yet;
            // all others are eligible without a call.
            bool refreshHistory = this.SearchReferringMode == ProviderSearchKind.First && provider.SuspendedCeasedHistory is null;
            return await this.EligibilityHandler(refreshHistory, provider);
        }

        private async Task<bool> EligibilityHandler(bool refreshHistory, HealthProvider provider)
        {
            bool isEligibleProvider = true;

            if (!refreshHistory)
            {
                return isEligibleProvider;
            }

            try
            {
                try
                {
                    // The wait popup is shown on the main thread; the finally block dismisses it
                    // on every path.
                    await this.uiDispatcher.Value.InvokeOnMainThreadAsync(() => this.popupDisplayService.Value.ShowWaitAsync());

                    // Passes CancellationToken.None, so deactivating the step does not stop this
                    // call.
                    HealthProvider providerDetails = await this.providerApi.Value.GetProviderByIdAsync(provider.ProviderId, CancellationToken.None);

                    // Compares the suspension-lapsed result before and after the history is
                    // replaced; a change raises ProviderSelected with the updated provider. Null
                    // details set the history to null.
                    bool? wasSuspensionLapsed = provider is null ? null : MembershipExtensions3.IsSuspensionLapsed(provider);
                    provider.SuspendedCeasedHistory = providerDetails?.SuspendedCeasedHistory;

                    if (wasSuspensionLapsed != MembershipExtensions3.IsSuspensionLapsed(provider))
                    {
                        this.selectedReferringProviderChanged.Raise(this, provider);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure makes the provider ineligible, and once the wait popup closes
                    // the technical-issues dialog is shown.
                    isEligibleProvider = false;
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                await this.uiDispatcher.Value.InvokeOnMainThreadAsync(async () =>
                {
                    await this.popupDisplayService.Value.DismissWaitAsync();

                    if (!isEligibleProvider)
                    {
                        await this.popupDisplayService.Value.ShowTechnicalIssuesDialogAsync(null);
                    }
                });
            }

            return isEligibleProvider;
        }

        private void ApplySelectedReferringProvider(HealthProvider provider)
        {
            // Posted without awaiting, so SelectProviderAsync releases its lock before the
            // selection is actually applied.
            this.uiDispatcher.Value.BeginInvokeOnMainThread(() =>
            {
                // A provider with the same ProviderId as the earlier step's provider is rejected
                // with a dialog whose OK action clears the selection.
                if (this.selectedProvider is not null && this.selectedProvider.ProviderId == provider.ProviderId)
                {
                    this.popupDisplayService.Value.ShowMessage(
                        AppResources.ReferringAndSelectedProviderMatchMessage,
                        AppResources.ReferringAndSelectedProviderMatchTitle,
                        AppResources.OkButton,
                        () => { this.SelectedReferringProvider = null; });
                    return;
                }

                // The provider is kept only when IsSuspensionLapsed returns true for it; otherwise
                // the selection is cleared.
                this.SelectedReferringProvider = MembershipExtensions3.IsSuspensionLapsed(provider) ? provider : null;
            });
        }

        private void LogSearchPerformed(ProviderSearchKind searchMode, string error)
        {
            // A null or empty error picks the success event name; otherwise the failure name is
            // used and the error is added as a parameter.
            bool noError = string.IsNullOrEmpty(error);

            string eventName = searchMode switch
            {
                ProviderSearchKind.First => noError ? StringTable.Text391 : StringTable.Text392,
                ProviderSearchKind.Second => noError ? StringTable.Text394 : StringTable.Text395,
                _ => string.Empty,
            };

            var parameters = new List<KeyValuePair<string, string>>();
            if (!noError)
            {
                parameters.Add(new KeyValuePair<string, string>(StringTable.Text014, error));
            }

            this.LogValidationEvent(eventName, parameters);
        }

        private void DoCaptureHintTapped()
        {
            // Only logs an analytics event; no state changes.
            this.LogValidationEvent(StringTable.Text397, null);
        }

        private void SendSelectProviderEvent()
        {
            // Reads SearchMode, not SearchReferringMode: First logs the provider name, Second logs
            // the provider id, and any other mode logs nothing.
            if (this.SearchMode == ProviderSearchKind.First)
            {
                this.LogValidationEvent(
                    StringTable.Text390,
                    new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(StringTable.Text023, this.SelectedReferringProvider.ProviderName),
                    });
                return;
            }

            if (this.SearchMode == ProviderSearchKind.Second)
            {
                this.LogValidationEvent(
                    StringTable.Text390,
                    new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(StringTable.Text022, this.SelectedReferringProvider.ProviderId),
                    });
            }
        }

        private void SearchResults(bool isLocalLookup, int? foundSearchesCount)
        {
            // Example: a name search with 4 hits shows the clear button, a results-found label
            // with 4 and a true flag; a local lookup with 0 hits hides the button, shows an empty
            // label and sets the flag to null. A null count counts as 0.
            this.ShowClearButton = !isLocalLookup;

            this.SearchResultStateLabel = isLocalLookup
                   ? foundSearchesCount.GetValueOrDefault() > 0 ? AppResources.PreviouslyUsedProvidersLabel : string.Empty
                   : string.Format(AppResources.ResultsFoundLabel, foundSearchesCount.GetValueOrDefault());

            this.FoundProvidersMatchingCriteria = isLocalLookup
                                         ? null
                                         : foundSearchesCount.GetValueOrDefault() > 0;
        }

        private ProviderHistorySearch CreateProviderHistorySearch()
        {
            return new ProviderHistorySearch(this, this.claimApi, this.exceptionLogger, this.membershipSession, this.providerApi);
        }

        private ProviderSearchViewModel CreateSearchProviderCell()
        {
            return new ProviderSearchViewModel(this, this.analyticsService, this.claimFlowService, this.providerApi, this.exceptionLogger);
        }

        private ProviderLookupViewModel CreateSearchProviderNumberCell()
        {
            ProviderLookupViewModel providerNumberCell = new ProviderLookupViewModel(this, this.analyticsService, this.claimFlowService, this.providerApi, this.exceptionLogger);
            // A validation change resets the results and shows the wait popup; a found result ends
            // the busy state and updates the labels.
            providerNumberCell.ValidationChanged += this.OnProviderTextChange;
            providerNumberCell.ProviderFound += this.OnProviderNumberTextChange;
            return providerNumberCell;
        }

        private async void DoSearch(ProviderSearchKind searchMode)
        {
            // Command entry point; the search waits behind guard before running.
            await this.SearchWithGuardAsync(searchMode);
        }

        private async void DoStartLoadPreviousProvidersCommand()
        {
            // Checked again here because a command's Execute can run without a prior CanExecute
            // check.
            if (this.CanLoadPreviousProviders())
            {
                await this.LoadPreviousProviders();
            }
        }

        private bool CanLoadPreviousProviders()
        {
            // True only for an existing, empty list.
            return this.SearchReferringResults is not null && !this.SearchReferringResults.Any();
        }

        private async void DoStartSelectedProviderCommand(int position)
        {
            await this.SelectProviderAsync(position);
        }

        private async void ResetSearch()
        {
            // Performs the same reset as SearchStartedAsync, run on the main thread when posted
            // from OnProviderTextChange.
            this.IsBusy = true;
            this.ShowClearButton = false;
            this.SelectedReferringProvider = null;
            this.FoundProvidersMatchingCriteria = null;
            this.SearchReferringResults.Clear();
            await this.popupDisplayService.Value.ShowWaitAsync();
        }

        private void ClearSearchFields()
        {
            // Reading these properties creates missing cells, so a new number cell gets its
            // handlers attached before it is reset.
            this.ProviderName.ClearSearch();
            this.ProviderNumber.Reset();
        }

        #endregion
    }
}
