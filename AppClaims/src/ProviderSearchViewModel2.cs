/*
 * Runs a claim wizard step where the member finds a provider by name, by number or from claim
 * history, and picks one from a shared results list. Searches go through ProviderName,
 * ProviderNumber or the history search. A one-slot semaphore lets only one search run at a time,
 * and each new search replaces the cancellation source. Results are moved onto the main thread
 * into SearchResults, then copied into the claim flow so that ApplyClaimFlowState can restore them
 * when the step is shown again. Selecting a row by index may fetch provider details before
 * deciding whether the provider can be chosen, and each selection change is written back to the
 * flow.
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

    using CommunityToolkit.Mvvm.Input;

    using WeakEvent;

    /// <summary>
    /// The claim step in which the member searches for and selects a provider.
    /// </summary>
    public sealed class ProviderSearchViewModel2 : WizardStepBase<ProviderSearchViewModel2>, IProviderSearchStep, IClaimFlowStep, ISearchModeHost, ISearchLifecycle
    {
        public const string ProviderSelectScreenId = "claim.provider.select";

        /// <summary>
        /// Services are wrapped in Lazy and resolved through Value at first use, so a service this
        /// step never touches is never created.
        /// </summary>
        private readonly Lazy<IProviderApi> providerApi;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IHtmlProvider> htmlProvider;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IClaimApi> claimApi;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IClaimFlowService> claimFlowService;
        /// <summary>
        /// Backs ProviderChanged through weak subscriptions, so a subscriber is not kept alive by
        /// this view model; it is raised only when a detail fetch changes a provider's
        /// lapsed-suspension result.
        /// </summary>
        private readonly WeakEventSource<HealthProvider> providerChangedSource = new WeakEventSource<HealthProvider>();
        /// <summary>
        /// Serialises SelectProviderByIndexAsync, so overlapping row taps are handled one after
        /// another instead of racing on lastSelectedIndex and the detail fetch.
        /// </summary>
        private readonly AsyncLock selectLock = new AsyncLock();
        /// <summary>
        /// A single slot shared by RunExclusiveSearchAsync and LoadPreviousProvidersAsync, so a
        /// second search waits until the first has filled or left the list.
        /// </summary>
        private readonly SemaphoreSlim searchSemaphore = new SemaphoreSlim(1);

        private bool isBusy;
        /// <summary>
        /// Holds the row index of the last selection request; it is reset to null before each
        /// search, so tapping the same index in new results is not skipped as a repeat.
        /// </summary>
        private int? lastSelectedIndex;
        private bool showClearButton;
        private bool? foundProvidersMatchingCriteria;
        private string searchResultStateLabel;
        private HealthProvider selectedProvider;
        /// <summary>
        /// Starts in Third, the mode that ReloadResultsAsync sends to the history search.
        /// </summary>
        private ProviderSearchKind searchMode = ProviderSearchKind.Third;
        private ObservableCollection<HealthProvider> searchResults;
        private ObservableCollection<HelpQuestion> questionsAndAnswers;
        /// <summary>
        /// Replaced by each search; cancelling it tells the running search to stop. It is also
        /// cancelled when the step deactivates and when flow state restores rows.
        /// </summary>
        private CancellationTokenSource searchCancellation;
        private RelayCommand captureHintTappedCommand;
        private RelayCommand doLoadPreviousProvidersCommand;
        private RelayCommand<int> setSelectedProviderCommand;
        private RelayCommand<ProviderSearchKind> searchCommand;
        private ProviderHistorySearch historySearch;
        private ProviderSearchViewModel providerName;
        private ProviderLookupViewModel providerNumber;

        public ProviderSearchViewModel2(
            Lazy<IProviderApi> providerApi,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IClaimApi> claimApi,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IClaimFlowService> claimFlowService,
            Lazy<IHtmlProvider> htmlProvider,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
            : base(analyticsService, claimFlowService)
        {
            this.providerApi = providerApi;
            this.userFeedbackService = userFeedbackService;
            this.exceptionLogger = exceptionLogger;
            this.htmlProvider = htmlProvider;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.claimApi = claimApi;
            this.membershipSession = membershipSession;
            this.analyticsService = analyticsService;
            this.claimFlowService = claimFlowService;
            SearchResults = new ObservableCollection<HealthProvider>();

            // The step only validates once a provider is selected; ValidateAsync runs this rule.
            AddValidationRule(x => x.SelectedProvider, vm => vm.SelectedProvider != null, AppResources.ClaimScreenProviderNotSelected);
        }

        public event EventHandler<HealthProvider> ProviderChanged
        {
            add => providerChangedSource.Subscribe(value);
            remove => providerChangedSource.Unsubscribe(value);
        }

        public RelayCommand<ProviderSearchKind> SearchCommand =>
            searchCommand ??= new RelayCommand<ProviderSearchKind>(OnSearch);

        /// <summary>
        /// The command can run only while the results list exists and is empty; see
        /// CanLoadPreviousProviders.
        /// </summary>
        public RelayCommand DoLoadPreviousProvidersCommand =>
            doLoadPreviousProvidersCommand ??= new RelayCommand(OnLoadPreviousProviders, CanLoadPreviousProviders);

        /// <summary>
        /// The parameter is the row index in SearchResults, not a provider.
        /// </summary>
        public RelayCommand<int> SetSelectedProviderCommand =>
            setSelectedProviderCommand ??= new RelayCommand<int>(OnSetSelectedProvider);

        public RelayCommand CaptureHintTappedCommand =>
            captureHintTappedCommand ??= new RelayCommand(OnCaptureHintTapped);

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value);
        }

        public string SearchResultStateLabel
        {
            get => searchResultStateLabel;
            private set => SetProperty(ref searchResultStateLabel, value);
        }

        public bool ShowClearButton
        {
            get => showClearButton;
            private set => SetProperty(ref showClearButton, value);
        }

        public bool? FoundProvidersMatchingCriteria
        {
            get => foundProvidersMatchingCriteria;
            private set => SetProperty(ref foundProvidersMatchingCriteria, value);
        }

        public HealthProvider SelectedProvider
        {
            get => selectedProvider;
            set
            {
                // Captured before SetProperty overwrites the field, because the treatment-clearing
                // rule below depends on the old value.
                var hadNoSelection = selectedProvider == null;
                // SetProperty returns false for an equal value, so reassigning the same provider
                // writes nothing to the flow, clears no treatments and logs nothing.
                if (!SetProperty(ref selectedProvider, value))
                {
                    return;
                }

                if (ClaimFlow is IProviderSearchStep step)
                {
                    // Writing the selection into the flow lets ApplyClaimFlowState bring it back
                    // when the step is shown again.
                    step.SelectedProvider = SelectedProvider;
                }

                // Treatments are cleared only when an existing selection is replaced or removed.
                // For example, going from null to A keeps the list, while A to B or A to null
                // clears it.
                if (ClaimFlow is IMemberSelection selection && !hadNoSelection)
                {
                    selection.TreatmentList?.Clear();
                }

                if (SelectedProvider != null)
                {
                    LogProviderSelected();
                }
            }
        }

        public ProviderSearchKind SearchMode
        {
            get => searchMode;
            set => SetProperty(ref searchMode, value);
        }

        public ObservableCollection<HealthProvider> SearchResults
        {
            get => searchResults;
            set
            {
                // Assigning the same instance is ignored outright, so the flow is not re-synced
                // for no change.
                if (ReferenceEquals(searchResults, value))
                {
                    return;
                }

                // A new collection is copied into the flow only when the instance actually
                // changes.
                if (SetProperty(ref searchResults, value))
                {
                    SyncSearchResultsToFlow(searchResults);
                }
            }
        }

        /// <summary>
        /// Built once on first read with a single hint entry whose answer is styled HTML from the
        /// html provider.
        /// </summary>
        public ObservableCollection<HelpQuestion> QuestionsAndAnswers =>
            questionsAndAnswers ??= new ObservableCollection<HelpQuestion>
            {
                new HelpQuestion
                {
                    MessageType = Priority.Third,
                    Question = AppResources.ProviderNumberHintTitle,
                    Answer = htmlProvider.Value.GetStyledHtml(AppResources.ProviderNumberHintDescription, null),
                },
            };

        /// <summary>
        /// Each child search is created on first read and dropped in OnDeactivated, so the next
        /// read builds a fresh one; creating the number lookup also subscribes to its events.
        /// </summary>
        public ProviderSearchViewModel ProviderName => providerName ??= CreateProviderNameSearch();

        public ProviderLookupViewModel ProviderNumber => providerNumber ??= CreateProviderNumberSearch();

        private ProviderHistorySearch HistorySearch => historySearch ??= CreateHistorySearch();

        /// <summary>
        /// Restores labels, rows, mode and selection from the flow's stored step state; it does
        /// nothing when the flow is not an IProviderSearchStep.
        /// </summary>
        public void ApplyClaimFlowState()
        {
            if (!(ClaimFlow is IProviderSearchStep step))
            {
                return;
            }

            SearchResultStateLabel = null;
            ShowClearButton = false;
            SearchMode = step.SearchMode;
            var flowResults = step.SearchResults;

            // Only non-empty flow results replace the rows; a null or empty list leaves the
            // current rows as they are.
            if (flowResults != null && flowResults.Count > 0)
            {
                // Signals any running search to stop before the restored rows are put in.
                searchCancellation?.Cancel();
                // The array snapshot keeps the rows even if flowResults and SearchResults are one
                // collection, where Clear would otherwise empty the source before the loop.
                var copy = new HealthProvider[flowResults.Count];
                flowResults.CopyTo(copy, 0);
                SearchResults.Clear();
                foreach (var provider in copy)
                {
                    SearchResults.Add(provider);
                }
            }

            // Goes through the setter, so the selection is written back to the flow and may clear
            // treatments and log a selection.
            SelectedProvider = step.SelectedProvider;
            var count = SearchResults.Count;
            // History mode gives a null tri-state. For example, Second mode with 3 rows gives
            // true, shows the clear button and formats ResultsFoundLabel with 3.
            FoundProvidersMatchingCriteria = SearchMode != ProviderSearchKind.Third ? count > 0 : null;
            ShowClearButton = SearchMode != ProviderSearchKind.Third;
            SearchResultStateLabel = SearchMode == ProviderSearchKind.Third
                ? (SearchResults.Count > 0 ? AppResources.PreviouslyUsedProvidersLabel : string.Empty)
                : string.Format(AppResources.ResultsFoundLabel, SearchResults.Count);

            // Third is only used to choose the labels above; the visible mode then switches to
            // Second.
            if (SearchMode == ProviderSearchKind.Third)
            {
                SearchMode = ProviderSearchKind.Second;
            }
        }

        /// <inheritdoc />
        public async Task SearchStartedAsync()
        {
            // Resets the busy flag, the selection and the rows on the main thread before the wait
            // indicator appears.
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ResetSearchState);
            await userFeedbackService.Value.ShowWaitAsync();
        }

        /// <inheritdoc />
        public async Task SearchEndedAsync(ISearchResultsSource source, int? resultCount)
        {
            // The reference comparison with HistorySearch decides whether the history labels or
            // the result-count labels are used.
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                IsBusy = false;
                UpdateSearchState(source == HistorySearch, resultCount);
            });
            await userFeedbackService.Value.DismissWaitAsync();
        }

        /// <inheritdoc />
        public override Task<bool> ValidateAsync()
        {
            var isValid = ValidatePropertyWithNotify(x => x.SelectedProvider, false);
            if (!isValid)
            {
                // A missing selection shows the same message as the validation rule as a snackbar.
                userFeedbackService.Value.ShowSnackBar(AppResources.ClaimScreenProviderNotSelected, SnackBarStyle.Default, null, null, false);
            }

            return Task.FromResult(isValid);
        }

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            // Cancels any running search and drops the child searches, so the next activation
            // starts from fresh instances.
            searchCancellation?.Cancel();
            historySearch = null;
            providerName = null;
            providerNumber = null;
            base.OnDeactivated();
        }

        private async Task RunExclusiveSearchAsync(ProviderSearchKind mode)
        {
            try
            {
                await searchSemaphore.WaitAsync();
                // Clears the remembered index so that a selection from the new results is never
                // treated as a repeat tap.
                lastSelectedIndex = null;
                await ReloadResultsAsync(mode);
            }
            finally
            {
                searchSemaphore.Release();
            }
        }

        /// <summary>
        /// A validation change in the number lookup clears the rows and selection and shows the
        /// wait indicator; the main-thread call is not awaited.
        /// </summary>
        private void OnProviderValidationChanged(object sender, EventArgs e)
        {
            mainThreadDispatcher.Value.BeginInvokeOnMainThread(ResetSearchAndShowWait);
        }

        /// <summary>
        /// Called when the number lookup reports a result count; the sender is compared with
        /// HistorySearch to choose labels, then the wait indicator is dismissed.
        /// </summary>
        private void OnProviderFound(object sender, int? resultCount)
        {
            mainThreadDispatcher.Value.BeginInvokeOnMainThread(async () =>
            {
                IsBusy = false;
                UpdateSearchState(sender == HistorySearch, resultCount);
                await userFeedbackService.Value.DismissWaitAsync();
            });
        }

        /// <summary>
        /// Runs one search for the given mode and puts its outcome into the list, labels, flow and
        /// analytics. Only a Pending status fills the list; other non-Success statuses lead to an
        /// error dialog.
        /// </summary>
        private async Task ReloadResultsAsync(ProviderSearchKind mode)
        {
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                // The history mode first clears the name and number inputs on the main thread.
                if (mode == ProviderSearchKind.Third)
                {
                    ProviderName.ClearSearch();
                    ProviderNumber.Reset();
                }
            });

            var status = OperationResult.ResultStatus.Pending;
            IEnumerable<HealthProvider> providers = null;
            string error = null;
            // Cancels the previous search's source before making the one this search uses.
            searchCancellation?.Cancel();
            searchCancellation = new CancellationTokenSource();

            try
            {
                OperationResult result;
                switch (mode)
                {
                    case ProviderSearchKind.First:
                        result = await ProviderName.GetResultsAsync(ClaimFlow.CurrentModality.ModalityId, searchCancellation.Token);
                        break;
                    case ProviderSearchKind.Second:
                        result = await ProviderNumber.GetResultsAsync(ClaimFlow.CurrentModality.ModalityId, searchCancellation.Token);
                        break;
                    // Third, and any other value, logs an event and then reads the provider
                    // history.
                    default:
                        LogValidationEvent(StringTable.Text125, null);
                        result = await FetchHistoryResultsAsync(searchCancellation.Token);
                        break;
                }

                status = result.Status;
                error = result.Error;
                providers = result.Providers;
            }
            catch (OperationCanceledException)
            {
                // A cancelled search is marked None; because None is not Success, the finally
                // block below dismisses the wait indicator and shows the generic error dialog.
                status = OperationResult.ResultStatus.None;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged and marked Failed, which also leads to the error
                // dialog below.
                status = OperationResult.ResultStatus.Failed;
                await exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                // Pending is the status that puts rows in the list. It replaces the rows, updates
                // the labels, clears the selection and logs an empty search, then stores the mode
                // and a copy of the rows in the flow.
                if (status == OperationResult.ResultStatus.Pending)
                {
                    await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        SearchResults.Clear();
                        if (providers != null)
                        {
                            foreach (var provider in providers)
                            {
                                SearchResults.Add(provider);
                            }
                        }

                        UpdateSearchState(mode == ProviderSearchKind.Third, SearchResults.Count);
                        SelectedProvider = null;
                        LogEmptySearch(mode);
                    });

                    if (ClaimFlow is IProviderSearchStep step)
                    {
                        step.SearchMode = mode;
                    }

                    SyncSearchResultsToFlow(SearchResults);
                }
                else if (status != OperationResult.ResultStatus.Success)
                {
                    // Any status other than Pending or Success reaches this branch; the flag
                    // passed to the dialog is whether the status was Incomplete. Success changes
                    // nothing here.
                    await userFeedbackService.Value.DismissWaitAsync();
                    await AsyncDialogExtensions.ShowGenericErrorAsync(userFeedbackService, status == OperationResult.ResultStatus.Incomplete);
                }
            }

            // Every status except Success is logged, including Pending. The event uses the
            // SearchMode property rather than the mode argument.
            if (status != OperationResult.ResultStatus.Success)
            {
                LogSearchOutcome(SearchMode, error);
            }
        }

        /// <summary>
        /// Logs an analytics event with the typed name or number when a name or number search
        /// leaves the list empty; history searches are not logged here.
        /// </summary>
        private void LogEmptySearch(ProviderSearchKind mode)
        {
            string eventName;
            string searchTerm;
            if (mode == ProviderSearchKind.First)
            {
                eventName = StringTable.Text126;
                searchTerm = ProviderName.ProviderName;
            }
            else if (mode == ProviderSearchKind.Second)
            {
                eventName = StringTable.Text127;
                searchTerm = ProviderNumber.ProviderNumber;
            }
            else
            {
                return;
            }

            if (SearchResults?.Count == 0)
            {
                LogValidationEvent(eventName, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text019, searchTerm),
                });
            }
        }

        /// <summary>
        /// Loads the history into the list if it is empty. The earlier search is cancelled before
        /// waiting, and the wait uses the new token, so a later search that cancels this one also
        /// abandons the wait.
        /// </summary>
        private async Task LoadPreviousProvidersAsync()
        {
            IEnumerable<HealthProvider> providers = null;
            searchCancellation?.Cancel();
            searchCancellation = new CancellationTokenSource();
            var token = searchCancellation.Token;
            // Records whether the semaphore slot was taken, so that Release runs only when it is
            // owed.
            var acquired = false;

            try
            {
                try
                {
                    await searchSemaphore.WaitAsync(token);
                    acquired = true;
                    await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => { IsBusy = true; });
                    var result = await FetchHistoryResultsAsync(token);
                    // Discards a result that arrives after cancellation.
                    token.ThrowIfCancellationRequested();
                    // Keeps rows only when the status is Pending, the same status that
                    // ReloadResultsAsync uses to fill the list.
                    providers = result.Status == OperationResult.ResultStatus.Pending ? result.Providers : null;
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    await exceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                // History results replace any rows already in the list.
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    // A null result, caused by cancellation, an error or a non-Pending status,
                    // leaves the existing rows untouched.
                    if (providers != null)
                    {
                        SearchResults.Clear();
                        foreach (var provider in providers)
                        {
                            SearchResults.Add(provider);
                        }
                    }
                });

                // Runs whatever the outcome, so the flow holds the current rows and the Third mode
                // even when the load failed.
                SyncSearchResultsToFlow(SearchResults);
                if (ClaimFlow is IProviderSearchStep step)
                {
                    step.SearchMode = ProviderSearchKind.Third;
                }

                // A wait that was cancelled never took the slot, so releasing it then would raise
                // the count above one.
                if (acquired)
                {
                    searchSemaphore.Release();
                }
            }
        }

        private async Task<OperationResult> FetchHistoryResultsAsync(CancellationToken cancellationToken)
        {
            return await HistorySearch.GetResultsAsync(ClaimFlow.CurrentModality.ModalityId, cancellationToken);
        }

        /// <summary>
        /// The flow gets a new ObservableCollection filled from the rows, so later changes to
        /// SearchResults do not show up in the flow's copy.
        /// </summary>
        private void SyncSearchResultsToFlow(IEnumerable<HealthProvider> providers)
        {
            if (ClaimFlow is IProviderSearchStep step)
            {
                step.SearchResults = new ObservableCollection<HealthProvider>(providers);
            }
        }

        /// <summary>
        /// Selects the row at index. A row from a First-mode search with no suspension history
        /// loaded is first refreshed from the provider API; any other row is decided at once.
        /// </summary>
        private async Task SelectProviderByIndexAsync(int index)
        {
            using (await selectLock.LockAsync())
            {
                // A repeat tap on the same index is ignored while a selection exists; if the
                // earlier attempt left nothing selected, the same index is tried again.
                if (lastSelectedIndex == index && SelectedProvider != null)
                {
                    return;
                }

                lastSelectedIndex = index;
                // A negative index is remembered but selects nothing.
                if (index < 0)
                {
                    return;
                }

                // Beyond the end of the list, ElementAtOrDefault returns null and nothing happens.
                var provider = SearchResults.ElementAtOrDefault(index);
                if (provider == null)
                {
                    return;
                }

                // For example, a row in Second mode, or a First-mode row whose history is already
                // loaded, is selected only if IsSuspensionLapsed is true and otherwise clears the
                // selection.
                if (!(SearchMode == ProviderSearchKind.First && provider.SuspendedCeasedHistory == null))
                {
                    // The main-thread call is not awaited, so the lock is released before the
                    // selection is applied.
                    mainThreadDispatcher.Value.BeginInvokeOnMainThread(() =>
                    {
                        SelectedProvider = MembershipExtensions3.IsSuspensionLapsed(provider) ? provider : null;
                    });
                    return;
                }

                var failed = false;
                try
                {
                    try
                    {
                        await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(ShowWaitAsync);
                        // Uses CancellationToken.None, so the detail fetch is not stopped by a new
                        // search.
                        var details = await providerApi.Value.GetProviderByIdAsync(provider.ProviderId, CancellationToken.None);
                        var wasLapsed = MembershipExtensions3.IsSuspensionLapsed(provider);
                        // Stores the history on the shared provider object, so selecting it again
                        // in First mode skips this fetch.
                        provider.SuspendedCeasedHistory = details.SuspendedCeasedHistory;
                        // Subscribers hear about the provider only when the lapsed result before
                        // and after the fetch differs.
                        if (wasLapsed != MembershipExtensions3.IsSuspensionLapsed(provider))
                        {
                            providerChangedSource.Raise(this, provider);
                        }
                    }
                    catch (Exception ex)
                    {
                        failed = true;
                        await exceptionLogger.Value.LogHandledExceptionAsync(ex);
                    }
                }
                finally
                {
                    // Runs after both success and failure, so the wait indicator is always
                    // dismissed and a selection decision is always made.
                    await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
                    {
                        await userFeedbackService.Value.DismissWaitAsync();
                        await ApplySelectionOutcomeAsync(failed, provider);
                    });
                }
            }
        }

        /// <summary>
        /// A failed fetch shows the technical-issues dialog and clears the selection; otherwise the
        /// provider is selected only when IsSuspensionLapsed is true.
        /// </summary>
        private async Task ApplySelectionOutcomeAsync(bool failed, HealthProvider provider)
        {
            if (failed)
            {
                await userFeedbackService.Value.ShowTechnicalIssuesDialogAsync(null);
                SelectedProvider = null;
            }
            else
            {
                SelectedProvider = MembershipExtensions3.IsSuspensionLapsed(provider) ? provider : null;
            }
        }

        /// <summary>
        /// Chooses one of four event names, First mode versus any other mode and no error versus
        /// error; the error text is added as a parameter only when it is non-empty.
        /// </summary>
        private void LogSearchOutcome(ProviderSearchKind mode, string error)
        {
            var noError = string.IsNullOrEmpty(error);
            var eventName = mode == ProviderSearchKind.First
                ? (noError ? StringTable.Text091 : StringTable.Text092)
                : (noError ? StringTable.Text093 : StringTable.Text094);

            var parameters = new List<KeyValuePair<string, string>>();
            if (!noError)
            {
                parameters.Add(new KeyValuePair<string, string>(StringTable.Text014, error));
            }

            LogValidationEvent(eventName, parameters);
        }

        private void OnCaptureHintTapped()
        {
            LogValidationEvent(StringTable.Text095, null);
        }

        /// <summary>
        /// Called only from the setter after a non-null selection, so SelectedProvider is never
        /// null here.
        /// </summary>
        private void LogProviderSelected()
        {
            LogValidationEvent(StringTable.Text096, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text022, SelectedProvider.ProviderId),
                new KeyValuePair<string, string>(StringTable.Text023, SelectedProvider.ProviderName),
            });
        }

        /// <summary>
        /// Sets the labels from the search kind and count. For example, a non-history search with a
        /// null count formats the label with 0 and sets FoundProvidersMatchingCriteria to false,
        /// because a lifted null &gt; 0 is false. A history load with 0 rows gives an empty label
        /// and null.
        /// </summary>
        private void UpdateSearchState(bool isHistory, int? resultCount)
        {
            ShowClearButton = !isHistory;
            SearchResultStateLabel = !isHistory
                ? string.Format(AppResources.ResultsFoundLabel, resultCount.GetValueOrDefault())
                : (resultCount > 0 ? AppResources.PreviouslyUsedProvidersLabel : string.Empty);
            FoundProvidersMatchingCriteria = !isHistory ? resultCount > 0 : null;
        }

        private ProviderHistorySearch CreateHistorySearch()
        {
            // Each child search receives this view model as its host.
            return new ProviderHistorySearch(this, claimApi, exceptionLogger, membershipSession, providerApi);
        }

        private ProviderSearchViewModel CreateProviderNameSearch()
        {
            return new ProviderSearchViewModel(this, analyticsService, claimFlowService, providerApi, exceptionLogger);
        }

        private ProviderLookupViewModel CreateProviderNumberSearch()
        {
            var lookup = new ProviderLookupViewModel(this, analyticsService, claimFlowService, providerApi, exceptionLogger);
            // Only the number lookup's events are subscribed; the name and history searches report
            // through the host callbacks.
            lookup.ValidationChanged += OnProviderValidationChanged;
            lookup.ProviderFound += OnProviderFound;
            return lookup;
        }

        /// <summary>
        /// The command does not await this handler; the outcome of the search reaches the UI
        /// through the search methods themselves.
        /// </summary>
        private async void OnSearch(ProviderSearchKind mode)
        {
            await RunExclusiveSearchAsync(mode);
        }

        private async void OnLoadPreviousProviders()
        {
            await LoadPreviousProvidersAsync();
        }

        /// <summary>
        /// A null list counts as not loadable.
        /// </summary>
        private bool CanLoadPreviousProviders()
        {
            var results = SearchResults;
            if (results == null)
            {
                return false;
            }

            return !results.Any();
        }

        private async void OnSetSelectedProvider(int index)
        {
            await SelectProviderByIndexAsync(index);
        }

        /// <summary>
        /// Clears the selection through its setter, so the flow and the treatment list are updated
        /// as well.
        /// </summary>
        private void ResetSearchState()
        {
            IsBusy = true;
            ShowClearButton = false;
            SelectedProvider = null;
            FoundProvidersMatchingCriteria = null;
            SearchResults.Clear();
        }

        /// <summary>
        /// Performs the same reset as ResetSearchState and then shows the wait indicator; it is
        /// async void because it runs as a fire-and-forget main-thread action.
        /// </summary>
        private async void ResetSearchAndShowWait()
        {
            IsBusy = true;
            ShowClearButton = false;
            SelectedProvider = null;
            FoundProvidersMatchingCriteria = null;
            SearchResults.Clear();
            await userFeedbackService.Value.ShowWaitAsync();
        }

        /// <summary>
        /// Wraps the wait call so that it can be passed to InvokeOnMainThreadAsync as a
        /// task-returning delegate.
        /// </summary>
        private async Task ShowWaitAsync()
        {
            await userFeedbackService.Value.ShowWaitAsync();
        }
    }
}
