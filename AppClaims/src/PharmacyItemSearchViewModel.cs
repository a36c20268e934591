/*
 * Drives a pharmacy-item picker inside a claim editor: typed text starts a delayed remote search,
 * whose results or spelling suggestions fill an observable list on the main thread. Picking a
 * procedure result sets Treatment, and picking a suggestion feeds its text back into SearchText to
 * search again. Only one search is live at a time, because each text change cancels the shared
 * CancellationTokenSource before making a new one. Fixed validation rules on Treatment are
 * registered through AddChildValidationRules. Co-payment cost rules are added only after
 * LoadCoPaymentAsync has fetched the co-payment data, so that call must come before they can
 * apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Refit;
using WeakEvent;

namespace App.Claims
{
    public sealed class PharmacyItemSearchViewModel : TreatmentItemEditor2<ProcedureLine>
    {
        /// <summary>
        /// The base editor reads this cap through MaxItemCost and reports MaxItemCostError when it
        /// is exceeded.
        /// </summary>
        private const decimal MaxTreatmentCost = 20000;

        private readonly Lazy<IMembershipSession> membershipSession;

        private readonly Lazy<IAzurePharmacySearchApi> pharmacySearchApi;

        private readonly Lazy<IExceptionLogger> exceptionLogger;

        private readonly Lazy<IUserFeedbackService> userFeedbackService;

        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        private readonly Lazy<IModalityService> modalityService;

        private readonly Lazy<IAnalyticsService> analyticsService;

        /// <summary>
        /// Listeners are held through the WeakEvent library's weak references, so a subscribed view
        /// is not kept alive by this view model.
        /// </summary>
        private readonly WeakEventSource<int> resultsClearedSource = new WeakEventSource<int>();

        /// <summary>
        /// Holds the token source of the latest search only; ResetSearch and a procedure selection
        /// cancel it, and OnSearchTextChanged replaces it.
        /// </summary>
        private CancellationTokenSource searchCancellation;

        private ProcedureItem treatment;

        private string searchText;

        private string searchStateText;

        private bool isShowingResults;

        private bool isBusy;

        private SearchOutcome? searchState;

        /// <summary>
        /// Stays null until LoadCoPaymentAsync succeeds; AddCoPaymentValidationRules and
        /// IsOverOvcCoPaymentLimit read it.
        /// </summary>
        private CoPaymentSummary coPayment;

        /// <summary>
        /// Set even when the load fails, so LoadCoPaymentAsync does its work at most once per
        /// instance.
        /// </summary>
        private bool coPaymentLoaded;

        private readonly ObservableCollection<SearchResultItem> searchResults;

        private readonly RelayCommand clearResultsCommand;

        private readonly RelayCommand<int> searchResultSelectedCommand;

        public PharmacyItemSearchViewModel(
            Lazy<IMembershipSession> membershipSession,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IAzurePharmacySearchApi> pharmacySearchApi,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IModalityService> modalityService)
            : base(membershipSession, analyticsService, userFeedbackService)
        {
            this.membershipSession = membershipSession;
            this.pharmacySearchApi = pharmacySearchApi;
            this.exceptionLogger = exceptionLogger;
            this.userFeedbackService = userFeedbackService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.modalityService = modalityService;
            this.analyticsService = analyticsService;
            // The commands are the view's entry points: one clears the search and text, the other
            // receives the tapped row index.
            this.clearResultsCommand = new RelayCommand(new Action(this.OnClearResults));
            this.searchResultSelectedCommand = new RelayCommand<int>(new Action<int>(this.OnSearchResultSelected));
            this.searchResults = new ObservableCollection<SearchResultItem>();
        }

        public event EventHandler<int> ResultsCleared
        {
            add
            {
                // Subscribers receive the number of rows that were in the list just before it was
                // emptied.
                this.resultsClearedSource.Subscribe(value);
            }

            remove
            {
                this.resultsClearedSource.Unsubscribe(value);
            }
        }

        public override CoveredPerson TreatmentMember
        {
            get
            {
                return base.TreatmentMember;
            }

            set
            {
                // The previous member is read before the base setter runs so the two can be
                // compared afterwards.
                var previousMember = base.TreatmentMember;
                // This is true only when a previous member existed and differs; going from null to
                // a member gives null == false, which is false, so no revalidation happens.
                var memberChanged = previousMember?.Equals(value) == false;
                base.TreatmentMember = value;

                if (memberChanged)
                {
                    // Revalidating after a member change matters because the gender-restricted
                    // drug rules depend on TreatmentMember.
                    this.ValidateFieldName(StringTable3.Get(32977));
                }
            }
        }

        public string SearchText
        {
            get
            {
                return this.searchText;
            }

            set
            {
                // SetProperty returns false for an unchanged value, so setting the same text again
                // starts no new search.
                if (this.SetProperty(ref this.searchText, value, StringTable3.Get(32929)))
                {
                    this.OnSearchTextChanged(value);
                }
            }
        }

        public string SearchStateText
        {
            get
            {
                return this.searchStateText;
            }

            private set
            {
                this.SetProperty(ref this.searchStateText, value, StringTable3.Get(32915));
            }
        }

        public bool IsShowingResults
        {
            get
            {
                return this.isShowingResults;
            }

            private set
            {
                this.SetProperty(ref this.isShowingResults, value, StringTable3.Get(32867));
            }
        }

        public SearchOutcome? SearchState
        {
            get
            {
                return this.searchState;
            }

            private set
            {
                this.SetProperty(ref this.searchState, value, StringTable3.Get(32885));
            }
        }

        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            private set
            {
                this.SetProperty(ref this.isBusy, value, StringTable3.Get(32858));
            }
        }

        public ProcedureItem Treatment
        {
            get
            {
                return this.treatment;
            }

            set
            {
                if (this.SetProperty(ref this.treatment, value, StringTable3.Get(32851)))
                {
                    // The analytics event fires only when the new treatment carries one particular
                    // validation code, and it sends the treatment's description.
                    if ((value?.ValidationCode) == StringTable3.Get(33737))
                    {
                        this.analyticsService.Value.LogEvent(
                            StringTable.Text135,
                            new List<KeyValuePair<string, string>>
                            {
                                new KeyValuePair<string, string>(StringTable.Text019, value.Description)
                            });
                    }
                }
            }
        }

        public string CoPaymentButtonTitle
        {
            get
            {
                // Only overseas-visitor and retail classifications get a title; every other
                // classification gets an empty string.
                switch (this.membershipSession.Value.Classification)
                {
                    case CustomerClassification.OverseasVisitor:
                        return AppResources.PharmacyAddEditItemCoPaymentOvcButton;
                    case CustomerClassification.Retail:
                        return AppResources.PharmacyAddEditItemCoPaymentRetailButton;
                    default:
                        return string.Empty;
                }
            }
        }

        public ObservableCollection<SearchResultItem> SearchResults
        {
            get
            {
                return this.searchResults;
            }
        }

        public RelayCommand ClearResultsCommand
        {
            get
            {
                return this.clearResultsCommand;
            }
        }

        public RelayCommand<int> SearchResultSelectedCommand
        {
            get
            {
                return this.searchResultSelectedCommand;
            }
        }

        protected override bool ContainsDateBasedCostValidation
        {
            get
            {
                // Tells the base editor to apply its date-dependent cost checks to pharmacy items.
                return true;
            }
        }

        protected override decimal MaxItemCost
        {
            get
            {
                return MaxTreatmentCost;
            }
        }

        protected override string MaxItemCostError
        {
            get
            {
                return AppResources.PharmacyItemCostMaxPaymentError;
            }
        }

        public async Task LoadCoPaymentAsync()
        {
            // A second call returns at once, even if the first call failed.
            if (this.coPaymentLoaded)
            {
                return;
            }

            try
            {
                try
                {
                    // The wait indicator is shown before the fetch and dismissed in the finally
                    // block, so it is dismissed whether the fetch succeeds or throws.
                    await this.userFeedbackService.Value.ShowWaitAsync();
                    this.coPayment = await this.modalityService.Value.GetCoPaymentAsync();
                    // The rules are added only after coPayment has been assigned, because
                    // AddCoPaymentValidationRules returns without adding anything while it is
                    // null.
                    this.AddCoPaymentValidationRules();
                }
                catch (Exception exception)
                {
                    // The failure is logged and swallowed, so callers never see it; the editor
                    // then simply has no co-payment rules.
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
                }
            }
            finally
            {
                this.coPaymentLoaded = true;
                await this.userFeedbackService.Value.DismissWaitAsync();
            }
        }

        public void ValidateTreatment()
        {
            // With no treatment picked there is nothing to check, so validation is skipped rather
            // than showing the not-selected error.
            if (this.Treatment == null)
            {
                return;
            }

            this.ValidateField(StringTable3.Get(33743), false);
        }

        public override void AddItem(HealthProvider provider, long? memberId, DateTime? treatmentDate)
        {
            base.AddItem(provider, memberId, treatmentDate);
            // A new item starts with no treatment, so a previous selection does not carry over
            // into the next add.
            this.Treatment = null;
        }

        public override void EditItem(HealthProvider provider, ProcedureLine item)
        {
            base.EditItem(provider, item);
            // Loads the stored item's treatment so the picker shows it and HasItemChanged has a
            // baseline to compare against.
            this.Treatment = item.Item;
        }

        public override ProcedureLine CreateCopy(ProcedureLine item)
        {
            // Qty, cost, item, member, arrears flag and treatment date are carried over into a new
            // ProcedureLine.
            return new ProcedureLine
            {
                Qty = item.Qty,
                Cost = item.Cost,
                Item = item.Item,
                Member = item.Member,
                InArrears = item.InArrears,
                DateOfTreatment = item.DateOfTreatment,
            };
        }

        protected override ProcedureLine CreateNewItem()
        {
            // A new line always gets a quantity of 1; the other fields come from the editor's
            // current values.
            return new ProcedureLine
            {
                DateOfTreatment = this.TreatmentDate,
                Member = this.TreatmentMember,
                Item = this.Treatment,
                Cost = this.TreatmentCost,
                Qty = 1,
            };
        }

        protected override bool UpdateItem(ProcedureLine item)
        {
            // The change check runs before the assignments below, so it compares the stored values
            // with the editor's rather than with values just written (in case item is the current
            // item).
            var hasChanged = this.HasItemChanged();

            item.Cost = this.TreatmentCost;
            item.Item = this.Treatment;
            item.DateOfTreatment = this.TreatmentDate;
            item.Member = this.TreatmentMember;

            return hasChanged;
        }

        protected override bool HasItemChanged()
        {
            // With no current item there is nothing to compare against, so this reports no change.
            if (this.currentItem != null)
            {
                // Example: same treatment, same cost, both dates null and equal members gives
                // false. A different cost, a date on only one side, or a null stored member gives
                // true.
                if (object.Equals(this.currentItem.Item, this.treatment)
                        && this.currentItem.Cost == this.TreatmentCost)
                {
                    var previousDate = this.currentItem.DateOfTreatment;
                    var currentDate = this.TreatmentDate;
                    if ((previousDate.HasValue == currentDate.HasValue)
                            && (!previousDate.HasValue || previousDate.GetValueOrDefault() == currentDate.GetValueOrDefault()))
                    {
                        // If the stored member is null, the expression is null != true, which is
                        // true, so the item counts as changed.
                        return this.currentItem.Member?.Equals(this.TreatmentMember) != true;
                    }
                }

                return true;
            }

            return false;
        }

        protected override void AddChildValidationRules()
        {
            // Each rule ties a check to Treatment; the second lambda returns true when the
            // treatment passes that check.
            this.AddRule(
                editor => (editor as PharmacyItemSearchViewModel).Treatment,
                editor => (editor as PharmacyItemSearchViewModel)?.Treatment != null,
                AppResources.ClaimScreenAddTreatmentListItemNotSelectedError);

            // A null Treatment passes this rule and the ones that follow, because null differs
            // from any code. Only the first rule catches a missing selection.
            this.AddRule(
                editor => (editor as PharmacyItemSearchViewModel).Treatment,
                editor => (editor as PharmacyItemSearchViewModel)?.Treatment?.ValidationCode != StringTable3.Get(33673),
                AppResources.PharmacyItemPrescriptionOnlyValidationError);

            this.AddRule(
                editor => (editor as PharmacyItemSearchViewModel).Treatment,
                editor => (editor as PharmacyItemSearchViewModel)?.Treatment?.ValidationCode != StringTable3.Get(33496),
                AppResources.PharmacyItemInExclusionListValidationError);

            this.AddRule(
                editor => (editor as PharmacyItemSearchViewModel).Treatment,
                editor => (editor as PharmacyItemSearchViewModel)?.Treatment?.ValidationCode != StringTable3.Get(33452),
                AppResources.PharmacyItemNotApprovedValidationError);

            this.AddRule(
                editor => (editor as PharmacyItemSearchViewModel).Treatment,
                editor => (editor as PharmacyItemSearchViewModel)?.Treatment?.ValidationCode != StringTable3.Get(33469),
                AppResources.PharmacyItemInpatientOnlyDrugValidationError);

            // Treatments with any other validation code pass; only the one code checked here is
            // limited to female members.
            this.AddRule(
                editor => (editor as PharmacyItemSearchViewModel).Treatment,
                editor =>
                {
                    if ((editor as PharmacyItemSearchViewModel)?.Treatment?.ValidationCode == StringTable3.Get(33459))
                    {
                        return (editor as PharmacyItemSearchViewModel)?.TreatmentMember.Gender == Gender.Female;
                    }

                    return true;
                }, 
                AppResources.PharmacyItemFemaleOnlyDrugValidationError);

            // This mirrors the rule above: only the one code checked here requires a male member,
            // and every other code passes.
            this.AddRule(
                editor => (editor as PharmacyItemSearchViewModel).Treatment,
                editor =>
                {
                    if ((editor as PharmacyItemSearchViewModel)?.Treatment?.ValidationCode == StringTable3.Get(33460))
                    {
                        return (editor as PharmacyItemSearchViewModel)?.TreatmentMember.Gender == Gender.Male;
                    }

                    return true;
                }, 
                AppResources.PharmacyItemMaleOnlyDrugValidationError);
        }

        private void AddCoPaymentValidationRules()
        {
            // When the domestic list is missing, no co-payment rule is added at all, even for
            // overseas visitors.
            if (this.coPayment == null || this.coPayment.DomesticList == null)
            {
                return;
            }

            // Overseas visitors get a single rule against the overseas amount and return early, so
            // the yearly domestic rules never apply to them.
            if (this.membershipSession.Value.Membership?.Cover?.IsOverseasVisitor == true)
            {
                // The message is built once here with the amount formatted as currency, so it
                // reflects the co-payment loaded at this moment.
                var message = $"{string.Format(AppResources.TreatmentCostLessThanCoOvcPaymentError, DecimalExtensions.ToCurrencyWithCents(this.coPayment.OvcAmount))}";

                this.AddRule(
                    editor => editor.TreatmentCost,
                    new Func<TreatmentItemEditor2<ProcedureLine>, bool>(this.IsOverOvcCoPaymentLimit),
                    message);

                return;
            }

            // Overseas students fall through both branches and get no co-payment rule.
            if (this.membershipSession.Value.Membership.Cover?.IsOverseasStudent != true)
            {
                // Null entries in the list are skipped; each remaining entry adds one rule and one
                // message with that year's amount.
                foreach (var yearCoPayment in this.coPayment.DomesticList.Where(item => item != null))
                {
                    var message = $"{string.Format(AppResources.TreatmentCostLessThanCoPaymentError, DecimalExtensions.ToCurrencyWithCents(yearCoPayment.CoPaymentAmount))}";

                    this.AddRule(
                        editor => editor.TreatmentCost,
                        editor =>
                    {
                        var treatmentDate = editor.TreatmentDate;
                        if (treatmentDate.HasValue)
                        {
                            var date = treatmentDate.Value;
                            // Example: an entry whose Year matches the treatment date's year, with
                            // amount 30. A cost of 25 fails and 31 passes. A treatment date in
                            // another year, or no date at all, passes this rule.
                            if (date.Year == yearCoPayment.Year)
                            {
                                return editor.TreatmentCost > yearCoPayment.CoPaymentAmount;
                            }
                        }

                        return true;
                    }, message);
                }
            }
        }

        /// <summary>
        /// Every text change, including clearing it, first cancels any running search and empties
        /// the list. A new search starts only for three or more characters; shorter text leaves
        /// IsBusy false from ResetSearch.
        /// </summary>
        private void OnSearchTextChanged(string text)
        {
            // Passing false keeps the text the user just typed while the previous search is
            // cancelled and its state is cleared.
            this.ResetSearch(false);

            if (!string.IsNullOrEmpty(text) && text.Length >= 3)
            {
                // A fresh token source is needed for each search, because the previous one may
                // already be cancelled.
                this.searchCancellation = new CancellationTokenSource();
                var token = this.searchCancellation.Token;

                try
                {
                    // The search runs in the background and is not awaited, so this setter returns
                    // at once; its outcome reaches the UI only through ApplySearchResults.
                    Task.Run(() => this.SearchAsync(text, token), token);
                }
                catch (OperationCanceledException)
                {
                }
            }
        }

        private async Task SearchAsync(string query, CancellationToken token)
        {
            // These locals carry the outcome from the try block into the finally block, which
            // decides whether to apply it and how to report a failure.
            List<global::App.Claims.SearchResultItem> results = null;
            List<string> suggestions = null;
            // The returned result kind stays Procedure unless non-empty suggestions are found. The
            // searched kind tracks which request was being made and is used only for failure
            // analytics.
            var resultKind = SearchResultKind.Procedure;
            var searchedKind = SearchResultKind.Procedure;
            var isCancelled = false;
            var hasFailed = false;
            var isConnectivityError = false;

            try
            {
                try
                {
                    this.IsBusy = true;

                    // This 500 ms pause acts as a debounce: typing again within it cancels the
                    // token, Task.Delay throws, and no request is sent.
                    await Task.Delay(TimeSpan.FromMilliseconds(500), token);

                    token.ThrowIfCancellationRequested();

                    var searchResponse = await this.pharmacySearchApi.Value.GetSearchResultsAsync(new SearchRequest(query), token);
                    results = searchResponse.Results;

                    // This check stops a search whose results arrive after cancellation from
                    // moving on to fetch suggestions or show stale data.
                    token.ThrowIfCancellationRequested();

                    // Suggestions are requested only when the item search returns nothing.
                    if (results != null && results.Any())
                    {
                        resultKind = SearchResultKind.Procedure;
                    }
                    else
                    {
                        searchedKind = SearchResultKind.Suggestion;

                        var suggestionResponse = await this.pharmacySearchApi.Value.GetSuggestionsResultsAsync(new SuggestRequest(query), token);

                        token.ThrowIfCancellationRequested();

                        // The response wrapper is reduced to plain suggestion strings; a null
                        // response or a null result list leaves suggestions null.
                        suggestions = suggestionResponse?.Results?.Select(item => item.Suggestion).ToList();

                        if (suggestions != null && suggestions.Any())
                        {
                            resultKind = SearchResultKind.Suggestion;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    isCancelled = true;
                }
                catch (Exception exception)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(exception);
                    hasFailed = true;
                    // Only an ApiException counts as a server-side error; any other exception is
                    // treated as a connectivity problem.
                    isConnectivityError = !(exception is ApiException);
                }
            }
            finally
            {
                // A cancelled search applies nothing, because a newer search or a reset owns the
                // list. A failed search still applies its null results, which clears IsBusy and
                // sets NoResults.
                if (!isCancelled)
                {
                    // ObservableCollection changes and property notifications must happen on the
                    // UI thread, so the results are applied through the dispatcher.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(
                        () => this.ApplySearchResults(results, suggestions, resultKind, query, token));
                }

                // The failure is logged to analytics and shown to the user after the list state
                // has been applied.
                if (hasFailed)
                {
                    var errorDetail = isConnectivityError
                        ? AppResources.ConnectToNetwork
                        : AppResources.GenericErrorDialogMessage;
                    this.LogSearchEvent(searchedKind, query, errorDetail);
                    await AsyncDialogExtensions.ShowGenericErrorAsync(this.userFeedbackService, isConnectivityError);
                }
            }
        }

        private void ApplySearchResults(
            List<global::App.Claims.SearchResultItem> results,
            List<string> suggestions,
            SearchResultKind resultKind,
            string query,
            CancellationToken token)
        {
            var hasResults = results != null && results.Any();
            var hasSuggestions = suggestions != null && suggestions.Any();
            var noResults = !hasResults && !hasSuggestions;
            // Suggestions count only when the item search came back empty, since resultKind
            // becomes Suggestion only in that case.
            var suggestionsOnly = resultKind == SearchResultKind.Suggestion && hasSuggestions;

            this.IsShowingResults = resultKind == SearchResultKind.Procedure && hasResults;
            // Example: 5 procedure results produce the results-found label formatted with 5. A
            // suggestions-only or empty outcome leaves the text empty.
            this.SearchStateText = suggestionsOnly || noResults
                ? string.Empty
                : string.Format(AppResources.ResultsFoundLabel, results?.Count);
            this.SearchState = noResults
                ? SearchOutcome.NoResults
                : suggestionsOnly
                ? SearchOutcome.SuggestionsOnly
                : SearchOutcome.ProcedureResults;
            this.IsBusy = false;

            if (noResults)
            {
                return;
            }

            if (resultKind == SearchResultKind.Procedure && results != null)
            {
                foreach (var result in results)
                {
                    // A cancellation that arrives while the list is being filled skips every
                    // remaining row; the loop still runs to its end without adding them.
                    if (token.IsCancellationRequested)
                    {
                        continue;
                    }

                    // The first search highlight is shown when there is one, otherwise the plain
                    // name. ItemDescription always keeps the plain name for building the
                    // ProcedureItem.
                    var highlight = result.SearchHighlight?.Highlights?.FirstOrDefault();
                    var item = new ProcedureSearchResult
                    {
                        Text = string.IsNullOrEmpty(highlight) ? result.Name : highlight,
                        ItemDescription = result.Name,
                        ItemCode = result.ItemCode,
                        ValidationCode = result.ValidationCode,
                    };

                    this.SearchResults.Add(item);
                }

                // Only successful procedure searches are logged from here; suggestion outcomes are
                // logged only on failure in SearchAsync.
                this.LogSearchEvent(resultKind, query, null);
            }
            else if (suggestions != null)
            {
                foreach (var suggestion in suggestions)
                {
                    if (token.IsCancellationRequested)
                    {
                        continue;
                    }

                    var item = new SearchResultItem
                    {
                        Text = suggestion
                    };

                    this.SearchResults.Add(item);
                }
            }
        }

        private void LogSearchEvent(SearchResultKind kind, string query, string errorDetail)
        {
            var parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text019, query)
            };

            if (!string.IsNullOrEmpty(errorDetail))
            {
                parameters.Add(new KeyValuePair<string, string>(StringTable.Text014, errorDetail));
            }

            // One of four event names is chosen from the result kind and from whether an error
            // detail is present.
            this.analyticsService.Value.LogEvent(
                kind == SearchResultKind.Procedure
                    ? string.IsNullOrEmpty(errorDetail) ? StringTable.Text131 : StringTable.Text132
                    : string.IsNullOrEmpty(errorDetail) ? StringTable.Text133 : StringTable.Text134,
                parameters);
        }

        private void ResetSearch(bool clearText)
        {
            if (clearText)
            {
                this.SearchText = string.Empty;
            }

            // Cancelling makes an in-flight search end as cancelled, so its finally block does not
            // apply stale results over the cleared state.
            this.searchCancellation?.Cancel();

            // Clearing the list after cancelling means a late result cannot repopulate it, because
            // the token is already flagged.
            this.ClearResults();

            this.SearchState = null;
            this.SearchStateText = string.Empty;
            this.IsBusy = false;
            this.IsShowingResults = false;
        }

        private void ClearResults()
        {
            if (this.SearchResults.Count > 0)
            {
                // The event is raised before Clear, so listeners see the count of rows being
                // removed; an empty list raises nothing.
                this.resultsClearedSource.Raise(this, this.SearchResults.Count);
                this.SearchResults.Clear();
            }
        }

        private void OnSearchResultSelected(int index)
        {
            // An index past the end gives null, which is not a procedure result and so falls
            // through to the suggestion branch.
            if (this.SearchResults.ElementAtOrDefault(index) is ProcedureSearchResult selected)
            {
                this.Treatment = new ProcedureItem
                {
                    ProcedureCode = selected.ItemCode,
                    Description = selected.ItemDescription,
                    ValidationCode = selected.ValidationCode
                };

                // Cancelling here stops a search that is still pending from replacing the list
                // after the user has chosen an item.
                this.searchCancellation?.Cancel();
            }
            else
            {
                // Setting the text runs OnSearchTextChanged, so choosing a suggestion starts a new
                // search. An out-of-range index sets null, which resets the list without
                // searching.
                this.SearchText = this.SearchResults.ElementAtOrDefault(index)?.Text;
            }
        }

        private void OnClearResults()
        {
            // Clears the text as well as the results, unlike a text change, which keeps what was
            // typed.
            this.ResetSearch(true);
        }

        private bool IsOverOvcCoPaymentLimit(TreatmentItemEditor2<ProcedureLine> editor)
        {
            // This is reached only through the rule added in AddCoPaymentValidationRules, which
            // runs after coPayment has been loaded as non-null.
            return editor.TreatmentCost > this.coPayment.OvcAmount;
        }

        public class ProcedureSearchResult : SearchResultItem
        {
            public string ItemDescription { get; set; }

            public string ItemCode { get; set; }

            /// <summary>
            /// The row type decides the branch in OnSearchResultSelected: procedure rows set
            /// Treatment, and plain rows re-run the search with their text.
            /// </summary>
            public override SearchResultKind ResultType => SearchResultKind.Procedure;

            public string ValidationCode { get; set; }
        }

        public class SearchResultItem
        {
            public string Text { get; set; }

            /// <summary>
            /// The base row counts as a suggestion unless overridden, which is how
            /// ProcedureSearchResult tells itself apart.
            /// </summary>
            public virtual SearchResultKind ResultType => SearchResultKind.Suggestion;
        }

        public enum SearchResultKind
        {
            Suggestion,

            Procedure,
        }

        public enum SearchOutcome
        {
            /// <summary>
            /// SearchState is null while nothing has been searched or after a reset, and these
            /// values describe only a finished search.
            /// </summary>
            NoResults,

            SuggestionsOnly,

            ProcedureResults,
        }
    }
}
