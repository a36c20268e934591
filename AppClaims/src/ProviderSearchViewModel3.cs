/*
 * Runs the provider-search step of a claim flow. PharmacySearchScope.First searches pharmacies by
 * the name and postcode fields, Third lists providers from the member's history, and Second ends
 * with an UnknownPharmacyProvider placeholder selected and no stored results. Searches go through
 * two lazily created helpers, ProviderSearchViewModel4 and ProviderHistorySearch, which call back
 * through SearchStartedAsync and SearchEndedAsync. The selection, mode, search text and results
 * are copied into the claim flow's IPharmacySearchStep so CopyFromClaimFlow can restore them
 * later. A semaphore keeps searches from overlapping, a separate async lock does the same for
 * selections, and bound state is changed through the main-thread dispatcher.
 */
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

namespace App.Claims
{
    /// <summary>Search view model for pharmacy provider lookup.</summary>
    public sealed class ProviderSearchViewModel3 : WizardStepBase<ProviderSearchViewModel3>, IPharmacySearchStep, IClaimFlowStep, ISearchLifecycle
    {
        public const string ProviderSelectMessage = "claim.provider.select";

        private readonly Lazy<IProviderApi> providerApi;

        private readonly Lazy<IUserFeedbackService> userFeedback;

        private readonly Lazy<IExceptionLogger> exceptionLogger;

        private readonly Lazy<IClaimApi> claimApi;

        private readonly Lazy<IMainThreadDispatcher> mainThread;

        private readonly Lazy<IMembershipSession> membershipSession;

        private readonly Lazy<IAnalyticsService> analytics;

        private readonly Lazy<IClaimFlowService> claimFlowService;

        /// <summary>
        /// ProviderSelected is backed by this WeakEventSource, so subscribing does not make this
        /// view model keep the subscriber alive.
        /// </summary>
        private readonly WeakEventSource<HealthProvider> providerSelectedSource = new WeakEventSource<HealthProvider>();

        /// <summary>
        /// Serializes SelectProviderAtAsync, so two quick taps cannot interleave their detail
        /// lookups and selection updates.
        /// </summary>
        private readonly AsyncLock selectionLock = new AsyncLock();

        /// <summary>
        /// Shared by SetSearchModeAsync and RunSearchAsync, so only one of them fills SearchResults
        /// at a time.
        /// </summary>
        private readonly SemaphoreSlim searchSemaphore = new SemaphoreSlim(1);

        private bool isBusy;

        /// <summary>
        /// Index of the last selection request. It lets a repeated tap on the same row be ignored,
        /// and it is reset to null whenever the search mode is applied.
        /// </summary>
        private int? selectedIndex;

        private bool showClearButton;

        private bool? foundProvidersMatchingCriteria;

        private bool hasPreviousResults;

        private string? searchResultStateLabel;

        private HealthProvider? selectedProvider;

        private PharmacySearchScope searchMode = PharmacySearchScope.Third;

        private ObservableCollection<HealthProvider> searchResults;

        /// <summary>
        /// Replaced at the start of each search. Cancelling it stops any earlier search that still
        /// holds its token.
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource;

        private RelayCommand? doLoadPreviousProvidersCommand;

        private RelayCommand<int>? setSelectedProviderCommand;

        private RelayCommand<PharmacySearchScope>? searchCommand;

        private ProviderHistorySearch? historySearch;

        private ProviderSearchViewModel4? pharmacyProviderSearchMethod;

        /// <summary>
        /// Mode that ClearSearchAsync writes back to the claim flow. It can differ from SearchMode,
        /// for example when a First search has no valid criteria.
        /// </summary>
        private PharmacySearchScope searchModeInEffect = PharmacySearchScope.Third;

        /// <summary>
        /// analytics and claimFlowService go to the base class and are also kept here, because the
        /// pharmacy search helper is built from them.
        /// </summary>
        public ProviderSearchViewModel3(Lazy<IProviderApi> providerApi, Lazy<IUserFeedbackService> userFeedback, Lazy<IClaimApi> claimApi, Lazy<IMembershipSession> membershipSession, Lazy<IExceptionLogger> exceptionLogger, Lazy<IAnalyticsService> analytics, Lazy<IClaimFlowService> claimFlowService, Lazy<IMainThreadDispatcher> mainThread) : base(analytics, claimFlowService)
        {
            this.providerApi = providerApi;
            this.userFeedback = userFeedback;
            this.exceptionLogger = exceptionLogger;
            this.mainThread = mainThread;
            this.claimApi = claimApi;
            this.membershipSession = membershipSession;
            this.analytics = analytics;
            this.claimFlowService = claimFlowService;
            // Goes through the property setter, so a claim flow that is already attached receives
            // an empty result list.
            this.SearchResults = new ObservableCollection<HealthProvider>();
        }

        public event EventHandler<HealthProvider> ProviderSelected
        {
            add => this.providerSelectedSource.Subscribe(value);
            remove => this.providerSelectedSource.Unsubscribe(value);
        }

        /// <summary>
        /// The commands are created on first access and then reused, so bindings always see the
        /// same instance.
        /// </summary>
        public RelayCommand<PharmacySearchScope> SearchCommand => this.searchCommand ??= new (this.OnSearchModeChanged);

        /// <summary>
        /// The can-execute check is also repeated inside OnSearchRequested, because Execute can be
        /// called without checking it first.
        /// </summary>
        public RelayCommand DoLoadPreviousProvidersCommand => this.doLoadPreviousProvidersCommand ??= new (this.OnSearchRequested, this.CanLoadPreviousProviders);

        public RelayCommand<int> SetSelectedProviderCommand => this.setSelectedProviderCommand ??= new (this.OnProviderSelected);

        public bool IsBusy
        {
            get => this.isBusy;
            private set => this.SetProperty(ref this.isBusy, value, nameof(this.IsBusy));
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

        public bool HasPreviousResults
        {
            get => this.hasPreviousResults;
            private set => this.SetProperty(ref this.hasPreviousResults, value, nameof(this.HasPreviousResults));
        }

        public HealthProvider? SelectedProvider
        {
            get => this.selectedProvider;
            set
            {
                // Recorded before the assignment, because the treatment list should be cleared
                // only when an existing provider is replaced or removed, not on the first pick.
                bool wasEmpty = this.selectedProvider == null;
                // When the value is unchanged, nothing is pushed to the claim flow, cleared or
                // logged.
                if (!this.SetProperty(ref this.selectedProvider, value, nameof(this.SelectedProvider)))
                    return;
                if (this.ClaimFlow is IPharmacySearchStep pharmacyStep)
                    pharmacyStep.SelectedProvider = this.SelectedProvider;
                if (this.ClaimFlow is IMemberSelection memberSelection)
                {
                    if (!wasEmpty)
                        memberSelection.TreatmentList?.Clear();
                }
                if (this.SelectedProvider is not null)
                    this.LogProviderSelected();
            }
        }

        public PharmacySearchScope SearchMode
        {
            get => this.searchMode;
            set
            {
                if (this.SetProperty(ref this.searchMode, value, nameof(this.SearchMode)))
                {
                    // Switching to First with no results and both search fields empty falls back
                    // to loading the history list, so the screen is not left blank.
                    if (this.SearchMode == PharmacySearchScope.First && !this.SearchResults.Any() && string.IsNullOrEmpty(this.PharmacyProviderSearchMethod.ProviderPharmacy) && string.IsNullOrEmpty(this.PharmacyProviderSearchMethod.PostCode))
                    {
                        this.SearchCommand.Execute(PharmacySearchScope.Third);
                    }
                }
            }
        }

        public string ProviderPharmacy
        {
            get => this.PharmacyProviderSearchMethod.ProviderPharmacy;
            set => this.PharmacyProviderSearchMethod.ProviderPharmacy = value;
        }

        public string PostCode
        {
            get => this.PharmacyProviderSearchMethod.PostCode;
            set => this.PharmacyProviderSearchMethod.PostCode = value;
        }

        /// <summary>
        /// Only replacing the whole collection reaches the claim flow here. Items added or removed
        /// in place are pushed by explicit UpdateClaimFlowResults calls.
        /// </summary>
        public ObservableCollection<HealthProvider> SearchResults
        {
            get => this.searchResults;
            set
            {
                if (this.searchResults == value)
                    return;
                if (this.SetProperty(ref this.searchResults, value, nameof(this.SearchResults)))
                    this.UpdateClaimFlowResults(this.searchResults);
            }
        }

        /// <summary>
        /// Created on first use and dropped in OnDeactivated, so the next activation gets a fresh
        /// helper with empty fields.
        /// </summary>
        public ProviderSearchViewModel4 PharmacyProviderSearchMethod => this.pharmacyProviderSearchMethod ??= this.CreatePharmacySearch();

        private ProviderHistorySearch HistorySearch => this.historySearch ??= this.CreateHistorySearch();

        /// <summary>
        /// Restores the screen from the claim flow when returning to this step. Nothing changes if
        /// the claim flow does not implement IPharmacySearchStep.
        /// </summary>
        public void CopyFromClaimFlow()
        {
            if (this.ClaimFlow is not IPharmacySearchStep pharmacyStep)
                return;
            this.SearchResultStateLabel = null;
            this.ShowClearButton = false;
            if (string.IsNullOrEmpty(pharmacyStep.ProviderPharmacy) && string.IsNullOrEmpty(pharmacyStep.PostCode))
            {
                this.PharmacyProviderSearchMethod.ClearSearchFields();
            }
            else
            {
                this.ProviderPharmacy = pharmacyStep.ProviderPharmacy;
                this.PostCode = pharmacyStep.PostCode;
            }
            // Set after the search text, so a First search with stored text does not fall back to
            // the history list.
            this.SearchMode = pharmacyStep.SearchMode;
            ObservableCollection<HealthProvider>? storedResults = pharmacyStep.SearchResults;
            if (storedResults is not null && storedResults.Count > 0)
            {
                // Cancels any search still running, so it does not add its providers on top of the
                // restored list.
                this.cancellationTokenSource?.Cancel();
                // Copies the stored items to an array before clearing, so the loop does not depend
                // on the source list staying intact while SearchResults is cleared.
                HealthProvider[] providers = new HealthProvider[storedResults.Count];
                storedResults.CopyTo(providers, 0);
                this.SearchResults.Clear();
                for (int i = 0; i < providers.Length; i++)
                    this.SearchResults.Add(providers[i]);
                // Restored lists outside Third get the placeholder back, because
                // UpdateClaimFlowResults strips it before storing.
                if (this.SearchMode != PharmacySearchScope.Third)
                    this.EnsureNoResultsItem(this.SearchResults);
            }
            this.SelectedProvider = pharmacyStep.SelectedProvider;
            int resultCount = this.SearchResults.Count;
            PharmacySearchScope mode = this.SearchMode;
            // Found is null in Second and Third, which have no match criteria. In First it is true
            // only when there are results, so an empty restore shows as no matches.
            bool? found = mode == PharmacySearchScope.Second || mode == PharmacySearchScope.Third ? null : resultCount > 0;
            this.FoundProvidersMatchingCriteria = found;
            this.ShowClearButton = this.SearchMode != PharmacySearchScope.Third;
            int placeholderCount = this.SearchResults.Count(x => x is UnknownPharmacyProvider);
            // The results-found count leaves out placeholders. For example, two pharmacies plus
            // the UnknownPharmacyProvider row gives 3 - 1 = 2. Third shows the previously-used
            // label only when the list is not empty, and Second shows no label.
            this.SearchResultStateLabel = this.SearchMode == PharmacySearchScope.Third ? this.SearchResults.Count > 0 ? AppResources.PreviouslyUsedProvidersLabel : string.Empty : this.SearchMode == PharmacySearchScope.Second ? string.Empty : string.Format(AppResources.ResultsFoundLabel, this.SearchResults.Count - placeholderCount);
        }

        /// <summary>
        /// Runs ClearSearchAsync first to settle the selection. In Second that selects the
        /// placeholder, so the null check below only stops the user when no provider has been
        /// chosen.
        /// </summary>
        public override async Task GoToNextStepAsync()
        {
            await this.ClearSearchAsync();
            if (this.SelectedProvider is null)
            {
                this.userFeedback.Value.ShowSnackBar(AppResources.ClaimScreenProviderNotSelected, SnackBarStyle.Default, null, null, false);
                return;
            }
            // An analytics event is logged only when the user proceeds in Second mode.
            if (this.SearchMode == PharmacySearchScope.Second)
                this.analytics.Value.LogEvent(StringTable.Text128, null, false, false, null);
            await base.GoToNextStepAsync();
        }

        public override async Task GoToPreviousStepAsync()
        {
            await this.ClearSearchAsync();
            await base.GoToPreviousStepAsync();
        }

        /// <summary>
        /// Adds at most one placeholder row at the end of the list, so calling this again has no
        /// effect.
        /// </summary>
        public void EnsureNoResultsItem(ICollection<HealthProvider> providers)
        {
            if (providers.Any(x => x is UnknownPharmacyProvider))
                return;
            providers.Add(new UnknownPharmacyProvider());
        }

        /// <summary>
        /// Called by the search helpers when a search begins. It clears the current selection and
        /// results and shows the wait indicator on the main thread.
        /// </summary>
        public Task SearchStartedAsync()
        {
            return this.mainThread.Value.InvokeOnMainThreadAsync(new Func<Task>(this.ResetSearchDisplayAsync));
        }

        /// <summary>
        /// Called when a search finishes. A source that is the same object as HistorySearch is
        /// shown as the previously-used list, and any other source is shown with a result count.
        /// </summary>
        public Task SearchEndedAsync(ISearchResultsSource searchArgs, int? resultCount)
        {
            return this.mainThread.Value.InvokeOnMainThreadAsync(new Func<Task>(async () =>
            {
                this.IsBusy = false;
                this.DisplaySearchResultState(ReferenceEquals(searchArgs, this.HistorySearch), resultCount);
                await this.userFeedback.Value.DismissWaitAsync();
            }));
        }

        /// <summary>
        /// Cancels any running search and drops both helpers, so the next activation recreates
        /// them.
        /// </summary>
        protected override void OnDeactivated()
        {
            this.cancellationTokenSource?.Cancel();
            this.historySearch = null;
            this.pharmacyProviderSearchMethod = null;
            base.OnDeactivated();
        }

        /// <summary>
        /// Clearing selectedIndex means a tap on the same row after the list is reloaded still
        /// selects that row. The semaphore is released in finally even if applying the mode throws.
        /// </summary>
        private async Task SetSearchModeAsync(PharmacySearchScope mode)
        {
            try
            {
                await this.searchSemaphore.WaitAsync();
                this.selectedIndex = null;
                await this.ApplySearchModeAsync(mode);
            }
            finally
            {
                this.searchSemaphore.Release();
            }
        }

        /// <summary>
        /// Third clears the search fields before the lookup. First runs the pharmacy search with
        /// the claim's modality, and any other mode loads the history list.
        /// </summary>
        private async Task ApplySearchModeAsync(PharmacySearchScope mode)
        {
            await this.mainThread.Value.InvokeOnMainThreadAsync(() =>
            {
                if (mode == PharmacySearchScope.Third)
                    this.PharmacyProviderSearchMethod.ClearSearchFields();
            });
            OperationResult.ResultStatus status = OperationResult.ResultStatus.Pending;
            IEnumerable<HealthProvider>? providers = null;
            string? error = null;
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            try
            {
                OperationResult result;
                if (mode == PharmacySearchScope.First)
                    result = await this.PharmacyProviderSearchMethod.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, this.cancellationTokenSource.Token);
                else
                    result = await this.GetHistoryResultsAsync(this.cancellationTokenSource.Token);
                status = result.Status;
                error = result.Error;
                providers = result.Providers;
            }
            finally
            {
                // A Pending status is the case that replaces SearchResults and stores mode and
                // trimmed search text in the claim flow. Other non-default statuses show the
                // generic error dialog, flagged when the status is Incomplete.
                if (status == OperationResult.ResultStatus.Pending)
                {
                    await this.mainThread.Value.InvokeOnMainThreadAsync(() =>
                    {
                        this.SearchResults.Clear();
                        if (providers is not null)
                        {
                            foreach (HealthProvider provider in providers)
                                this.SearchResults.Add(provider);
                        }
                        this.DisplaySearchResultState(mode == PharmacySearchScope.Third, this.SearchResults.Count);
                        // The placeholder row is added in First only when the search returned
                        // something. With no results, ClearSearchAsync selects a placeholder
                        // itself.
                        if (mode == PharmacySearchScope.First && this.SearchResults?.Any() == true)
                            this.EnsureNoResultsItem(this.SearchResults);
                    });
                    // The claim flow gets a copy without the placeholder, and searchModeInEffect
                    // follows the mode that was just applied.
                    this.UpdateClaimFlowResults(this.SearchResults);
                    this.searchModeInEffect = mode;
                    this.SearchMode = mode;
                    if (this.ClaimFlow is IPharmacySearchStep pharmacyStep)
                    {
                        pharmacyStep.SearchMode = mode;
                        pharmacyStep.ProviderPharmacy = StringExtensions.TrimTrailingWhitespace(this.PharmacyProviderSearchMethod.ProviderPharmacy);
                        pharmacyStep.PostCode = StringExtensions.TrimTrailingWhitespace(this.PharmacyProviderSearchMethod.PostCode);
                    }
                }
                else if (status != default(OperationResult.ResultStatus))
                {
                    await AsyncDialogExtensions.ShowGenericErrorAsync(this.userFeedback, status == OperationResult.ResultStatus.Incomplete);
                }
            }
            // A search that never produced a status, which is still the default value, is not
            // logged.
            if (status != default(OperationResult.ResultStatus))
                this.LogSearchValidation(error);
        }

        /// <summary>
        /// Loads the history list into an empty screen. Second mode skips loading entirely.
        /// </summary>
        private async Task RunSearchAsync()
        {
            if (this.SearchMode == PharmacySearchScope.Second)
                return;
            IEnumerable<HealthProvider>? providers = null;
            // Cancelling the previous token before waiting on the semaphore means a newer request
            // ends any earlier one that is still queued or fetching.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = this.cancellationTokenSource.Token;
            bool lockTaken = false;
            try
            {
                try
                {
                    await this.searchSemaphore.WaitAsync(token);
                    lockTaken = true;
                    await this.mainThread.Value.InvokeOnMainThreadAsync(() => this.IsBusy = true);
                    OperationResult result = await this.GetHistoryResultsAsync(token);
                    // If a newer request cancelled this one while it was fetching, the results are
                    // dropped and the cancellation exception is swallowed below.
                    token.ThrowIfCancellationRequested();
                    providers = result.Status == OperationResult.ResultStatus.Pending ? result.Providers : null;
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception x)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(x);
                }
            }
            finally
            {
                // Providers stay null after a cancellation, an error or a non-Pending status. In
                // that case nothing is added and HasPreviousResults becomes false.
                this.HasPreviousResults = providers?.Any() == true;
                await this.mainThread.Value.InvokeOnMainThreadAsync(() =>
                {
                    // Results are appended, not replacing the list. The command only runs when
                    // SearchResults is empty, so in that case the list ends up holding just these
                    // results.
                    if (providers is not null)
                    {
                        foreach (HealthProvider provider in providers)
                            this.SearchResults.Add(provider);
                    }
                });
                this.UpdateClaimFlowResults(this.SearchResults);
                if (this.ClaimFlow is IPharmacySearchStep pharmacyStep)
                    pharmacyStep.SearchMode = PharmacySearchScope.Third;
                // The semaphore is released only if this call acquired it. A wait that was
                // cancelled never held it.
                if (lockTaken)
                    this.searchSemaphore.Release();
            }
        }

        private async Task<OperationResult> GetHistoryResultsAsync(CancellationToken token)
        {
            return await this.HistorySearch.GetResultsAsync(this.ClaimFlow.CurrentModality.ModalityId, token);
        }

        /// <summary>
        /// Writes a new collection that excludes UnknownPharmacyProvider rows, so the claim flow
        /// never stores placeholders and does not share this view model's list.
        /// </summary>
        private void UpdateClaimFlowResults(ICollection<HealthProvider> providers)
        {
            if (this.ClaimFlow is IPharmacySearchStep pharmacyStep)
                pharmacyStep.SearchResults = new ObservableCollection<HealthProvider>(providers.Where(x => x is not UnknownPharmacyProvider));
        }

        /// <summary>
        /// Each call waits for the previous selection to finish.
        /// </summary>
        private async Task SelectProviderAtAsync(int index)
        {
            using (await this.selectionLock.LockAsync())
            {
                // A repeated request for the same index is ignored only while a provider is still
                // selected. The index is recorded before the range checks, so even a negative
                // index counts as the last request.
                if (this.selectedIndex == index && this.SelectedProvider != null)
                    return;
                this.selectedIndex = index;
                if (index < 0)
                    return;
                // An index past the end gives null and the call does nothing.
                HealthProvider? provider = this.SearchResults.ElementAtOrDefault(index);
                if (provider is null)
                    return;
                // The placeholder row is selected directly, without any lookup.
                if (provider is UnknownPharmacyProvider)
                {
                    this.SelectedProvider = provider;
                    return;
                }
                // Outside First, or when the provider's suspension history is already loaded, the
                // selection is made from current data. MembershipExtensions3.IsSuspensionLapsed
                // decides whether the provider or null is selected.
                if (!(this.SearchMode == PharmacySearchScope.First && provider.SuspendedCeasedHistory == null))
                {
                    this.mainThread.Value.BeginInvokeOnMainThread(() => this.SelectedProvider = MembershipExtensions3.IsSuspensionLapsed(provider) ? provider : null);
                    return;
                }
                bool wasSelected = false;
                try
                {
                    try
                    {
                        await this.mainThread.Value.InvokeOnMainThreadAsync(new Func<Task>(this.ShowBusyWaitAsync));
                        // Fetches the provider's details to fill in SuspendedCeasedHistory. The
                        // call passes CancellationToken.None, so it runs to completion even if a
                        // new search starts.
                        HealthProvider details = await this.providerApi.Value.GetProviderByIdAsync(provider.ProviderId, CancellationToken.None);
                        bool lapsedBefore = MembershipExtensions3.IsSuspensionLapsed(provider);
                        provider.SuspendedCeasedHistory = details.SuspendedCeasedHistory;
                        bool lapsedAfter = MembershipExtensions3.IsSuspensionLapsed(provider);
                        // ProviderSelected is raised only when the fetched history changes what
                        // IsSuspensionLapsed returns for this provider.
                        if (lapsedBefore != lapsedAfter)
                            this.providerSelectedSource.Raise(this, provider);
                    }
                    catch (Exception x)
                    {
                        // A failed lookup sets this flag, so ApplyProviderSelectionAsync shows the
                        // technical-issues dialog and clears the selection instead of selecting.
                        wasSelected = true;
                        await this.exceptionLogger.Value.LogHandledExceptionAsync(x);
                    }
                }
                finally
                {
                    // Runs whether the lookup succeeded or failed, so the wait indicator raised by
                    // ShowBusyWaitAsync is always dismissed before the selection is applied.
                    await this.mainThread.Value.InvokeOnMainThreadAsync(new Func<Task>(async () =>
                    {
                        await this.userFeedback.Value.DismissWaitAsync();
                        await this.ApplyProviderSelectionAsync(wasSelected, provider);
                    }));
                }
            }
        }

        /// <summary>
        /// When isSelected is true the lookup failed and the selection is cleared. Otherwise the
        /// provider is selected only if IsSuspensionLapsed holds, and null is selected if not.
        /// </summary>
        private async Task ApplyProviderSelectionAsync(bool isSelected, HealthProvider provider)
        {
            if (isSelected)
            {
                await this.userFeedback.Value.ShowTechnicalIssuesDialogAsync(null);
                this.SelectedProvider = null;
            }
            else
            {
                this.SelectedProvider = MembershipExtensions3.IsSuspensionLapsed(provider) ? provider : null;
            }
        }

        /// <summary>
        /// Logs one event name when the search reported no error, and a different one when it did,
        /// with the error text as a parameter.
        /// </summary>
        private void LogSearchValidation(string? error)
        {
            bool isEmpty = string.IsNullOrEmpty(error);
            string eventName = isEmpty ? StringTable.Text091 : StringTable.Text092;
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            if (!isEmpty)
                parameters.Add(new KeyValuePair<string, string>(StringTable.Text014, error!));
            this.LogValidationEvent(eventName, parameters);
        }

        /// <summary>
        /// Called only from the SelectedProvider setter after a non-null assignment, which is why
        /// the null-forgiving access is used.
        /// </summary>
        private void LogProviderSelected()
        {
            this.LogValidationEvent(StringTable.Text096, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text023, this.SelectedProvider!.ProviderName),
            });
        }

        private ProviderHistorySearch CreateHistorySearch()
        {
            return new ProviderHistorySearch(this, this.claimApi, this.exceptionLogger, this.membershipSession, this.providerApi);
        }

        private ProviderSearchViewModel4 CreatePharmacySearch()
        {
            return new ProviderSearchViewModel4(this, this.analytics, this.claimFlowService, this.providerApi, this.exceptionLogger);
        }

        /// <summary>
        /// For example, a search result count of 4 with one placeholder row shows 3. A null count
        /// shows 0 and sets FoundProvidersMatchingCriteria to false, because comparing null with 0
        /// is false. A history list clears that flag to null and hides the clear button.
        /// </summary>
        private void DisplaySearchResultState(bool isPreviousResults, int? resultCount)
        {
            this.ShowClearButton = !isPreviousResults;
            int placeholderCount = this.SearchResults.Count(x => x is UnknownPharmacyProvider);
            if (!isPreviousResults)
            {
                int? shownCount = resultCount.HasValue ? resultCount - placeholderCount : 0;
                this.SearchResultStateLabel = string.Format(AppResources.ResultsFoundLabel, shownCount);
            }
            else
            {
                this.SearchResultStateLabel = resultCount > 0 ? AppResources.PreviouslyUsedProvidersLabel : string.Empty;
            }
            bool? found = isPreviousResults ? null : resultCount > 0;
            this.FoundProvidersMatchingCriteria = found;
        }

        /// <summary>
        /// Settles the selection before leaving the step, then stores searchModeInEffect and the
        /// matching results in the claim flow.
        /// </summary>
        private async Task ClearSearchAsync()
        {
            switch (this.SearchMode)
            {
                case PharmacySearchScope.Second:
                    // Second always selects a new placeholder. Further down, it also clears the
                    // claim flow's results, text fields and prior validation state.
                    this.searchModeInEffect = PharmacySearchScope.Second;
                    this.SelectedProvider = new UnknownPharmacyProvider();
                    break;
                case PharmacySearchScope.Third:
                    // Third keeps a real provider that was picked from history, but drops a
                    // placeholder left over from another mode.
                    if (this.SelectedProvider is UnknownPharmacyProvider)
                        this.SelectedProvider = null;
                    this.searchModeInEffect = PharmacySearchScope.Third;
                    break;
                default:
                    // First with a selection from the current results: if the criteria validate
                    // the mode stays First, if not and the provider is still selected it is stored
                    // as Third, and otherwise searchModeInEffect keeps its previous value.
                    if (this.SelectedProvider != null && this.SearchResults.Contains(this.SelectedProvider))
                    {
                        bool isValid = await this.PharmacyProviderSearchMethod.ValidateAsync();
                        bool hasSelection = this.SelectedProvider != null && this.SearchResults.Contains(this.SelectedProvider);
                        if (isValid)
                            this.searchModeInEffect = PharmacySearchScope.First;
                        else if (hasSelection)
                            this.searchModeInEffect = PharmacySearchScope.Third;
                    }
                    else
                    {
                        // First with no listed selection: invalid criteria clear the selection,
                        // and valid criteria with an empty result list select the placeholder as
                        // an unknown pharmacy.
                        if (!await this.PharmacyProviderSearchMethod.ValidateAsync())
                        {
                            this.SelectedProvider = null;
                        }
                        else if (!this.SearchResults.Any())
                        {
                            this.SelectedProvider = new UnknownPharmacyProvider();
                            this.searchModeInEffect = PharmacySearchScope.First;
                        }
                    }
                    break;
            }
            if (this.ClaimFlow is IPharmacySearchStep pharmacyStep)
            {
                pharmacyStep.SearchMode = this.searchModeInEffect;
                if (this.searchModeInEffect == PharmacySearchScope.Second)
                {
                    // In Second the claim flow stores an empty result list and the visible list is
                    // emptied too, so a later restore starts blank.
                    this.UpdateClaimFlowResults(Enumerable.Empty<HealthProvider>().ToList());
                    this.SearchResults.Clear();
                }
                else
                {
                    this.UpdateClaimFlowResults(this.SearchResults);
                }
                if (this.searchModeInEffect == PharmacySearchScope.Second)
                {
                    pharmacyStep.PostCode = string.Empty;
                    pharmacyStep.ProviderPharmacy = string.Empty;
                    this.ClearValidationPriorState();
                }
            }
        }

        /// <summary>
        /// The command handlers are async void, so an exception thrown by the awaited task is not
        /// returned to the command.
        /// </summary>
        private async void OnSearchModeChanged(PharmacySearchScope mode)
        {
            await this.SetSearchModeAsync(mode);
        }

        private async void OnSearchRequested()
        {
            if (this.CanLoadPreviousProviders())
                await this.RunSearchAsync();
        }

        /// <summary>
        /// True only when no results are shown, the mode is not Second and both the pharmacy and
        /// postcode fields are empty.
        /// </summary>
        private bool CanLoadPreviousProviders()
        {
            if (this.SearchResults == null || !this.SearchResults.Any())
            {
                if (this.SearchMode != PharmacySearchScope.Second && string.IsNullOrEmpty(this.ProviderPharmacy))
                    return string.IsNullOrEmpty(this.PostCode);
            }
            return false;
        }

        private async void OnProviderSelected(int index)
        {
            await this.SelectProviderAtAsync(index);
        }

        /// <summary>
        /// Runs on the main thread from SearchStartedAsync. The selection is cleared before the
        /// list is emptied, so the claim flow does not keep a provider that is no longer listed.
        /// </summary>
        private async Task ResetSearchDisplayAsync()
        {
            this.IsBusy = true;
            this.ShowClearButton = false;
            this.SelectedProvider = null;
            this.FoundProvidersMatchingCriteria = null;
            this.SearchResults.Clear();
            await this.userFeedback.Value.ShowWaitAsync();
        }

        private async Task ShowBusyWaitAsync()
        {
            await this.userFeedback.Value.ShowWaitAsync();
        }
    }
}
