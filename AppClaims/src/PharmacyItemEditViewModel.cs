/*
 * Backs the screen for adding or editing one pharmacy line on a claim. It tracks the chosen
 * medicine, cost, date and member, and turns them into a ProcedureLine through the
 * TreatmentItemEditor2 base overrides. Typing into SearchText starts a delayed background search
 * against the pharmacy search API, which falls back to a suggestion lookup when no items match;
 * the outcome is pushed on the main thread into SearchResults and the search state properties.
 * Picking an item result sets Treatment, while picking a suggestion feeds its text back into
 * SearchText and searches again. Validation rules reject certain item validation codes and, once
 * LoadCoPaymentAsync has fetched co-payment data, reject costs not above the co-payment amount
 * that applies to the member's cover. StartSearch, ResetSearch and SelectSearchResult share one
 * CancellationTokenSource field, so a newer action cancels an older search before it publishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using Refit;
using WeakEvent;

namespace App.Claims
{
   /// <summary>
    ///     PharmacyItemEditViewModel Class.
    /// </summary>
    public sealed partial class PharmacyItemEditViewModel : TreatmentItemEditor2<ProcedureLine>
    {
        /// <summary>
        /// Upper bound on one pharmacy item's cost. It is handed to the base class through
        /// MaxItemCost, with PharmacyItemCostMaxPaymentError as its message.
        /// </summary>
        private const decimal MaxPharmacyItemCost = 20000;

        /// <summary>
        /// The service handles are Lazy, so each service is created only when its Value is first
        /// used. membershipService also drives CoPaymentButtonTitle and the co-payment rules.
        /// </summary>
        private readonly Lazy<IMembershipSession> membershipService;

        private readonly Lazy<IAzurePharmacySearchApi> pharmacySearchApi;

        private readonly Lazy<ILoggingService> loggingService;

        private readonly Lazy<IUserFeedbackService> dialogService;

        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        private readonly Lazy<IClaimsLookupService> claimsLookupService;

        private readonly Lazy<IAnalyticsService> analyticsTracker;

        /// <summary>
        /// Backs ResultCountChanged. The weak event source does not keep subscribers alive, so a
        /// view that never unsubscribes can still be collected.
        /// </summary>
        private readonly WeakEventSource<int> resultCountChangedSource = new WeakEventSource<int>();

        /// <summary>
        /// StartSearch replaces this for each search of three or more characters. ResetSearch and
        /// SelectSearchResult cancel it to stop a search that is still running.
        /// </summary>
        private CancellationTokenSource searchCancellationTokenSource;

        private ProcedureItem treatment;

        private string searchText;

        private string searchStateText;

        private bool isShowingResults;

        private bool isBusy;

        /// <summary>
        /// Null after ResetSearch, meaning there is no outcome to show. It is only given a value
        /// when a search finishes without being cancelled.
        /// </summary>
        private SearchOutcome? searchState;

        /// <summary>
        /// Stays null until LoadCoPaymentAsync succeeds. AddCoPaymentValidationRules adds nothing
        /// while this or its DomesticList is null.
        /// </summary>
        private CoPayment2 coPayment;

        /// <summary>
        /// Set even when the lookup fails, so LoadCoPaymentAsync fetches at most once per instance.
        /// </summary>
        private bool coPaymentLoaded;

        /// <summary>
        /// Holds plain suggestions and SearchResultItem entries alike, because the item type
        /// derives from SearchSuggestion. SelectSearchResult tells them apart by their runtime
        /// type.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<SearchSuggestion> searchResults;

        private readonly RelayCommand clearResultsCommand;

        private readonly RelayCommand<int> searchResultSelectedCommand;

        /// <summary>
        ///     The PharmacyItemEditViewModel constructor.
        /// </summary>
        public PharmacyItemEditViewModel(
            Lazy<IMembershipSession> membershipService,
            Lazy<IAnalyticsService> analyticsTracker,
            Lazy<IUserFeedbackService> dialogService,
            Lazy<IAzurePharmacySearchApi> pharmacySearchApi,
            Lazy<ILoggingService> loggingService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IClaimsLookupService> claimsLookupService)
            : base(membershipService, analyticsTracker, dialogService)
        {
            // The base class receives three of these services as well; the copies kept here serve
            // this class's own search, co-payment and analytics work.
            this.membershipService = membershipService;
            this.pharmacySearchApi = pharmacySearchApi;
            this.loggingService = loggingService;
            this.dialogService = dialogService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.claimsLookupService = claimsLookupService;
            this.analyticsTracker = analyticsTracker;

            // The commands are built once here and exposed through read-only properties, so
            // bindings see the same instances for the life of the view model.
            this.clearResultsCommand = new RelayCommand(ClearResults);
            this.searchResultSelectedCommand = new RelayCommand<int>(SelectSearchResult);
            this.searchResults = new System.Collections.ObjectModel.ObservableCollection<SearchSuggestion>();
        }

        /// <summary>
        /// Subscriber to update the UI once the list is cleared
        /// </summary>
        public event EventHandler<int> ResultCountChanged
        {
            add
            {
                this.resultCountChangedSource.Subscribe(value);
            }

            remove
            {
                this.resultCountChangedSource.Unsubscribe(value);
            }
        }

        /// <inheritdoc/>
        public override CoveredPerson TreatmentMember
        {
            get
            {
                return base.TreatmentMember;
            }

            set
            {
                CoveredPerson previousValue = base.TreatmentMember;
                // A change only counts when there was a previous member. The first assignment from
                // null skips validation, and so does setting an equal member again.
                bool hasChanged = previousValue != null && !previousValue.Equals(value);

                base.TreatmentMember = value;

                if (hasChanged)
                {
                    // Runs after the base has stored the new value, so the validation for
                    // TreatmentMember sees the member just set.
                    ValidateProperty(nameof(TreatmentMember));
                }
            }
        }

        /// <summary>
        ///     Gets or sets search text.
        /// </summary>
        public string SearchText
        {
            get
            {
                return this.searchText;
            }

            set
            {
                // SetProperty returns false for an unchanged value, so assigning the same text
                // again does not restart the search.
                if (this.SetProperty(ref this.searchText, value, nameof(SearchText)))
                {
                    // Every real change cancels any running search and clears the list before a
                    // new search may start.
                    this.StartSearch(value);
                }
            }
        }

        /// <summary>
        ///     Gets search state text.
        /// </summary>
        public string SearchStateText
        {
            get
            {
                return this.searchStateText;
            }

            private set
            {
                this.SetProperty(ref this.searchStateText, value, nameof(SearchStateText));
            }
        }

        /// <summary>
        ///     Flag to indicate if the user is currently searching and results should be displayed.
        /// </summary>
        public bool IsShowingResults
        {
            get
            {
                return this.isShowingResults;
            }

            private set
            {
                this.SetProperty(ref this.isShowingResults, value, nameof(IsShowingResults));
            }
        }

        /// <summary>
        ///     Gets current search state.
        /// </summary>
        public SearchOutcome? SearchState
        {
            get
            {
                return this.searchState;
            }

            private set
            {
                this.SetProperty(ref this.searchState, value, nameof(SearchState));
            }
        }

        /// <summary>
        ///     Gets current is loading state.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            private set
            {
                this.SetProperty(ref this.isBusy, value, nameof(IsBusy));
            }
        }

        /// <summary>
        ///     Gets or sets treatment.
        /// </summary>
        public ProcedureItem Treatment
        {
            get
            {
                return this.treatment;
            }

            set
            {
                if (this.SetProperty(ref this.treatment, value, nameof(Treatment)))
                {
                    // Logs an analytics event with the item description whenever a newly set item
                    // has validation code "YES". That same code also fails one of the Treatment
                    // rules in AddChildValidationRules.
                    if (value?.ValidationCode == "YES")
                    {
                        this.analyticsTracker.Value.LogEvent(
                            AnalyticsEvents.PrescriptionOnlyItemSelected,
                            new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.SearchTerm, value.Description) });
                    }
                }
            }
        }

        /// <summary>
        ///     Gets co payment button title.
        /// </summary>
        public string CoPaymentButtonTitle
        {
            get
            {
                // Only the overseas-visitor and retail classifications get a co-payment button
                // title; every other classification gets an empty string.
                switch (membershipService.Value.Classification)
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

        /// <summary>
        ///     Gets search results.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SearchSuggestion> SearchResults
        {
            get { return this.searchResults; }
        }

        /// <summary>
        ///     Gets clear results command.
        /// </summary>
        public RelayCommand ClearResultsCommand
        {
            get { return this.clearResultsCommand; }
        }

        /// <summary>
        ///     Gets search result selected command.
        /// </summary>
        public RelayCommand<int> SearchResultSelectedCommand
        {
            get { return this.searchResultSelectedCommand; }
        }

        /// <inheritdoc />
        protected override bool ContainsDateBasedCostValidation
        {
            get { return true; }
        }

        /// <inheritdoc />
        protected override decimal MaxItemCost
        {
            get { return MaxPharmacyItemCost; }
        }

        /// <inheritdoc />
        protected override string MaxItemCostError
        {
            get { return AppResources.PharmacyItemCostMaxPaymentError; }
        }

        /// <summary>
        /// Get the Co payment information.
        /// </summary>
        /// <returns> task. </returns>
        public async System.Threading.Tasks.Task LoadCoPaymentAsync()
        {
            // Guard so that the wait indicator and the lookup run at most once; later calls return
            // at once.
            if (coPaymentLoaded)
            {
                return;
            }

            try
            {
                // The wait indicator is shown before the lookup and dismissed in finally, so it is
                // removed after both success and failure.
                await dialogService.Value.ShowWaitAsync();
                coPayment = await claimsLookupService.Value.GetCoPaymentAsync();
                // Rules are added only after coPayment is set, because AddCoPaymentValidationRules
                // reads it and bakes its amounts into the messages.
                AddCoPaymentValidationRules();
            }
            catch (Exception ex)
            {
                // A failed lookup is logged and swallowed. coPayment stays null, no co-payment
                // rules are added, and the caller sees no exception.
                await loggingService.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                coPaymentLoaded = true;
                await dialogService.Value.DismissWaitAsync();
            }
        }

        /// <summary>
        /// Validate the PharmacyItemEditViewModel fields.
        /// </summary>
        public void ValidateTreatment()
        {
            // Without a selected item there is nothing to check, so no validation runs.
            if (Treatment == null)
            {
                return;
            }

            // Runs the base validation for the "TreatmentDescription" field key, passing false as
            // the second argument.
            this.ValidateField("TreatmentDescription", false);
        }

        /// <inheritdoc/>
        public override void AddItem(ProviderDetails item, long? setMaxCost, DateTime? maxDate)
        {
            base.AddItem(item, setMaxCost, maxDate);

            // Runs after the base has prepared the add, and clears any item chosen earlier so the
            // new line starts with no medicine.
            Treatment = null;
        }

        /// <inheritdoc/>
        public override void EditItem(ProviderDetails item, ProcedureLine original)
        {
            base.EditItem(item, original);

            // Loads the line's item into Treatment after the base has stored the original. Because
            // this goes through the Treatment setter, it also runs that setter's analytics check.
            this.Treatment = original.Item;
        }

        /// <inheritdoc/>
        public override ProcedureLine CreateCopy(ProcedureLine original)
        {
            // Builds a new ProcedureLine from the six listed fields of the original.
            return new ProcedureLine
            {
                Qty = original.Qty,
                Cost = original.Cost,
                Item = original.Item,
                Member = original.Member,
                InArrears = original.InArrears,
                DateOfTreatment = original.DateOfTreatment
            };
        }

        /// <inheritdoc/>
        protected override ProcedureLine CreateNewItem()
        {
            // A new line takes the editor's current date, member, item and cost, and always starts
            // with a quantity of 1.
            return new ProcedureLine
            {
                DateOfTreatment = TreatmentDate,
                Member = TreatmentMember,
                Item = Treatment,
                Cost = TreatmentCost,
                Qty = 1
            };
        }

        /// <inheritdoc />
        protected override bool UpdateItem(ProcedureLine existingItem)
        {
            // Change detection against originalItem runs before any of existingItem's fields are
            // overwritten. Qty and InArrears are left as they were.
            bool hasChanged = HasItemChanged();
            existingItem.Cost = TreatmentCost;
            existingItem.Item = Treatment;
            existingItem.DateOfTreatment = TreatmentDate;
            existingItem.Member = TreatmentMember;
            return hasChanged;
        }

        /// <inheritdoc />
        protected override bool HasItemChanged()
        {
            // With no originalItem, as when adding, the result is false. Otherwise any difference
            // in item, cost or date counts as a change. A member counts as changed when the
            // original member is null or differs from TreatmentMember. Example: an original cost
            // of 12.50 against a TreatmentCost of 15.00 gives true even if nothing else differs.
            bool hasItemChanged =
                originalItem != null &&
                (!Equals(originalItem.Item, this.treatment) ||
                originalItem.Cost != TreatmentCost ||
                originalItem.DateOfTreatment != TreatmentDate ||
                !(originalItem.Member?.Equals(TreatmentMember) ?? false));

            return hasItemChanged;
        }

        /// <inheritdoc />
        protected override void AddChildValidationRules()
        {
            // All of these rules are keyed to Treatment. This first one is the only rule that
            // fails for a null Treatment; the code rules use ?. so a null item passes them.
            this.AddValidationRule(
                vm => ((PharmacyItemEditViewModel)vm).Treatment,
                vm => ((PharmacyItemEditViewModel)vm).Treatment != null,
                AppResources.ClaimScreenAddTreatmentListItemNotSelectedError);

            // Each of the next four rules fails when the item carries one particular validation
            // code, and shows the message paired with that code.
            this.AddValidationRule(
                vm => ((PharmacyItemEditViewModel)vm).Treatment,
                vm => ((PharmacyItemEditViewModel)vm).Treatment?.ValidationCode != "YES",
                AppResources.PharmacyItemPrescriptionOnlyValidationError);

            this.AddValidationRule(
                vm => ((PharmacyItemEditViewModel)vm).Treatment,
                vm => ((PharmacyItemEditViewModel)vm).Treatment?.ValidationCode != "EM",
                AppResources.PharmacyItemInExclusionListValidationError);

            this.AddValidationRule(
                vm => ((PharmacyItemEditViewModel)vm).Treatment,
                vm => ((PharmacyItemEditViewModel)vm).Treatment?.ValidationCode != "NA",
                AppResources.PharmacyItemNotApprovedValidationError);

            this.AddValidationRule(
                vm => ((PharmacyItemEditViewModel)vm).Treatment,
                vm => ((PharmacyItemEditViewModel)vm).Treatment?.ValidationCode != "IP",
                AppResources.PharmacyItemInpatientOnlyDrugValidationError);

            this.AddValidationRule(
                vm => ((PharmacyItemEditViewModel)vm).Treatment,
                vm =>
                {
                    // Code "F" fails unless the member's Gender is Female, and any other code
                    // passes. The next rule does the same for code "M" and Male.
                    if (((PharmacyItemEditViewModel)vm).Treatment?.ValidationCode == "F" &&
                        ((PharmacyItemEditViewModel)vm).TreatmentMember.Gender != Gender.Female)
                    {
                        return false;
                    }

                    return true;
                },
                AppResources.PharmacyItemFemaleOnlyDrugValidationError);

            this.AddValidationRule(
                vm => ((PharmacyItemEditViewModel)vm).Treatment,
                vm =>
                {
                    if (((PharmacyItemEditViewModel)vm).Treatment?.ValidationCode == "M" &&
                        ((PharmacyItemEditViewModel)vm).TreatmentMember.Gender != Gender.Male)
                    {
                        return false;
                    }

                    return true;
                },
                AppResources.PharmacyItemMaleOnlyDrugValidationError);
        }

        private void AddCoPaymentValidationRules()
        {
            // No domestic list means no co-payment rules at all, even for overseas visitors,
            // because this check comes first.
            if (coPayment?.DomesticList == null)
            {
                return;
            }

            // Overseas-visitor cover gets a single rule against OvcAmount and then returns, so the
            // per-year domestic rules are never added for it.
            if (membershipService.Value.Membership?.Cover?.IsOverseasVisitor == true)
            {
                // The message is formatted once, here, with the amount shown as currency with
                // cents. It therefore shows the amount loaded at this point.
                string ovcErrorValidationString =
                    string.Format(
                        AppResources.TreatmentCostLessThanCoOvcPaymentError,
                        CurrencyExtensions.ToCurrencyWithCents(coPayment.OvcAmount));

                this.AddValidationRule(
                    vm => vm.TreatmentCost,
                    this.IsAboveOvcAmount,
                    ovcErrorValidationString);

                return;
            }

            // Overseas-student cover gets no co-payment rules. Every other cover gets one rule per
            // non-null year entry.
            if (membershipService.Value.Membership.Cover?.IsOverseasStudent != true)
            {
                // Null entries are skipped. Each rule captures its own dmc, so a list with entries
                // for two years yields two independent rules.
                foreach (CoPaymentYearEntry dmc in this.coPayment.DomesticList.Where(i => i != null))
                {
                    string errorValidationString =
                        string.Format(
                            AppResources.TreatmentCostLessThanCoPaymentError,
                            CurrencyExtensions.ToCurrencyWithCents(dmc.CoPaymentAmount));

                    this.AddValidationRule(
                        vm => vm.TreatmentCost,
                        vm =>
                        {
                            var treatmentDate = vm.TreatmentDate;
                            // A rule applies only to a treatment dated in its entry's year; any
                            // other year, or a missing date, passes. Example: with an entry amount
                            // of 25.00 for the treatment's year, a cost of 25.00 fails and 25.01
                            // passes, because the cost must be strictly greater.
                            if (treatmentDate?.Year == dmc.Year)
                            {
                                return vm.TreatmentCost >
                                       dmc.CoPaymentAmount;
                            }

                            return true;
                        },
                        errorValidationString);
                }
            }
        }

        /// <summary>
        /// Called on every SearchText change. It always cancels and clears first, so a term under 3
        /// characters leaves an empty list with IsBusy false from ResetSearch.
        /// </summary>
        private void StartSearch(string searchTerm)
        {
            this.ResetSearch(false);

            if (string.IsNullOrEmpty(searchTerm) || searchTerm.Length < 3)
            {
                return;
            }

            // Each search gets a fresh source. ResetSearch above has already cancelled the
            // previous one, so only the newest search holds a live token.
            searchCancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = searchCancellationTokenSource.Token;

            try
            {
                // The search is started without being awaited, so the setter returns at once. The
                // token is also passed to Task.Run, which does not start the work if the token is
                // already cancelled.
                Task.Run(() => this.SearchAsync(searchTerm, cancellationToken), cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }

        private async Task SearchAsync(string searchTerm, CancellationToken cancellationToken)
        {
            // These locals are filled in the try block and read in finally, which builds the UI
            // state from whatever stage was reached before success, cancellation or failure.
            List<App.Claims.SearchResultItem> items = null;
            List<string> suggestions = null;
            SearchResultType responseType = SearchResultType.Item;
            // trackedResponseType only switches to Suggestion after the item search has come back
            // empty, so an error event shows which stage failed.
            SearchResultType trackedResponseType = SearchResultType.Item;
            bool isCancelled = false;
            bool isErrorState = false;
            bool isConnectionError = false;
            try
            {
                IsBusy = true;
                // This delay acts as a debounce. A new keystroke within 500 ms cancels this token
                // and the delay throws, so typing "abc" and then "abcd" quickly sends only the
                // second request.
                await Task.Delay(TimeSpan.FromMilliseconds(500), cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                var response = await pharmacySearchApi.Value.GetSearchResultsAsync(new SearchRequest(searchTerm), cancellationToken);

                items = response.Results;
                // Cancellation is checked again after each await, so a response that arrives after
                // a newer search has begun is discarded.
                cancellationToken.ThrowIfCancellationRequested();

                // Item results take priority. Suggestions are requested only when the item search
                // returns null or an empty list.
                if (items != null && items.Any())
                {
                    responseType = SearchResultType.Item;
                }
                else
                {
                    trackedResponseType = SearchResultType.Suggestion;

                    var results = await pharmacySearchApi.Value.GetSuggestionsResultsAsync(new SuggestRequest(searchTerm), cancellationToken);
                    cancellationToken.ThrowIfCancellationRequested();

                    // The null-conditional chain turns a missing response or result list into null
                    // instead of an exception.
                    suggestions = results?.Results?.Select(x => x.Suggestion)?.ToList();

                    if (suggestions != null && suggestions.Any())
                    {
                        responseType = SearchResultType.Suggestion;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled search leaves the UI alone, because the newer search or ResetSearch
                // now owns the display.
                isCancelled = true;
            }
            catch (Exception ex)
            {
                await loggingService.Value.LogHandledExceptionAsync(ex);

                isErrorState = true;
                // A Refit ApiException means the server answered with an error. Any other
                // exception is treated as a connection problem and selects the network message.
                isConnectionError = !(ex is ApiException);
            }
            finally
            {
                // Failed searches also pass through here, with items and suggestions both null, so
                // they show the no-results state before the error dialog appears.
                if (!isCancelled)
                {
                    await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(
                        () =>
                        {
                            // There are three outcomes: both lists empty gives NoResults, chosen
                            // suggestions give Suggestions, and anything else gives Results.
                            // Example: 3 items give IsShowingResults true, SearchStateText
                            // formatted with 3, and SearchState Results. No items but 2
                            // suggestions give IsShowingResults false, an empty SearchStateText,
                            // and SearchState Suggestions.
                            bool hasNoResults = !(items?.Any() ?? false) && !(suggestions?.Any() ?? false);
                            bool hasSuggestions = responseType == SearchResultType.Suggestion && (suggestions?.Any() ?? false);

                            IsShowingResults = responseType == SearchResultType.Item && (items?.Any() ?? false);

                            SearchStateText = !(hasSuggestions || hasNoResults) ? string.Format(AppResources.ResultsFoundLabel, items?.Count) : string.Empty;

                            SearchState = hasNoResults ? SearchOutcome.NoResults : hasSuggestions ? SearchOutcome.Suggestions : SearchOutcome.Results;
                            IsBusy = false;

                            if (hasNoResults)
                            {
                                return;
                            }

                            // Items are added one by one on the main thread, and the loop stops
                            // early if a newer action cancels the token meanwhile. A highlighted
                            // snippet is used as the display text when present; otherwise the
                            // plain name is used.
                            if (responseType == SearchResultType.Item && items != null)
                            {
                                foreach (var result in items)
                                {
                                    if (cancellationToken.IsCancellationRequested)
                                    {
                                        break;
                                    }

                                    string highlight = result.SearchHighlight?.Highlights?.FirstOrDefault();
                                    var resultItem =
                                        new SearchResultItem
                                        {
                                            Text = string.IsNullOrEmpty(highlight) ? result.Name : highlight,
                                            ItemDescription = result.Name,
                                            ItemCode = result.ItemCode,
                                            ValidationCode = result.ValidationCode
                                        };

                                    SearchResults.Add(resultItem);
                                }

                                // Only a successful item search is tracked here; an outcome with
                                // only suggestions logs no event.
                                this.TrackSearchEvent(responseType, searchTerm, null);
                                return;
                            }

                            if (suggestions != null)
                            {
                                foreach (var suggestion in suggestions)
                                {
                                    if (cancellationToken.IsCancellationRequested)
                                    {
                                        break;
                                    }

                                    var suggestionModel =
                                        new SearchSuggestion
                                        {
                                            Text = suggestion
                                        };

                                    SearchResults.Add(suggestionModel);
                                }
                            }
                        });
                }

                // Runs after the main-thread update has been awaited, so the error dialog follows
                // the no-results state already set.
                if (isErrorState)
                {
                    string errorMessage = isConnectionError ? AppResources.ConnectToNetwork : AppResources.GenericErrorDialogMessage;
                    this.TrackSearchEvent(trackedResponseType, searchTerm, errorMessage);
                    await AsyncDialogExtensions.ShowGenericErrorAsync(dialogService, isConnectionError);
                }
            }
        }

        private void TrackSearchEvent(SearchResultType resultType, string searchedText, string errorMessage)
        {
            // Every event carries the search term; the error message is added only when one is
            // given.
            var loggingEventData = new List<KeyValuePair<string, string>>
                                       {
                                           new KeyValuePair<string, string>(AnalyticsEvents.SearchTerm, searchedText)
                                       };

            if (!string.IsNullOrEmpty(errorMessage))
            {
                loggingEventData.Add(new KeyValuePair<string, string>(AnalyticsEvents.SearchErrorMessage, errorMessage));
            }

            // An Item search with no error logs ResultFound and with an error logs ResultError.
            // Any other type maps to the NoResultFound and NoResultError pair in the same way.
            analyticsTracker.Value.LogEvent(
                resultType == SearchResultType.Item
                    ? (string.IsNullOrEmpty(errorMessage)
                        ? AnalyticsEvents.ProductAndServicesSearchResultFound
                        : AnalyticsEvents.ProductAndServicesSearchResultError)
                    : (string.IsNullOrEmpty(errorMessage)
                        ? AnalyticsEvents.ProductAndServicesSearchNoResultFound
                        : AnalyticsEvents.ProductAndServicesSearchNoResultError),
                loggingEventData);
        }

        private void ResetSearch(bool clearText)
        {
            // Clearing the text goes through the SearchText setter, which calls StartSearch and so
            // runs ResetSearch(false) once more. With empty text, that inner call only resets and
            // returns.
            if (clearText)
            {
                this.SearchText = string.Empty;
            }

            // Cancelling here stops the current search's delay, its pending requests, and any
            // adding loop still in progress.
            searchCancellationTokenSource?.Cancel();

            ClearSearchResults();

            SearchStateText = string.Empty;
            IsShowingResults = false;
            SearchState = null;
            // IsBusy is cleared here because a cancelled search skips its own UI update in
            // finally.
            IsBusy = false;
        }

        private void ClearSearchResults()
        {
            // The event fires only when there is something to clear, and it carries the count from
            // before Clear, for example 5 when five rows are removed.
            if (SearchResults.Count > 0)
            {
                this.resultCountChangedSource.Raise(this, SearchResults.Count);
                SearchResults.Clear();
            }
        }

        private void SelectSearchResult(int index)
        {
            // ElementAtOrDefault returns null for an out-of-range index. That case falls to the
            // else branch and sets SearchText to null, which resets the search.
            SearchSuggestion result = SearchResults.ElementAtOrDefault(index);

            // Check if the item is a valid result or entered free text
            if (result is SearchResultItem resultItem)
            {
                // set the treatment to the selected item
                Treatment = new ProcedureItem() { ProcedureCode = resultItem.ItemCode, Description = resultItem.ItemDescription, ValidationCode = resultItem.ValidationCode };

                // cancel any pending tasks
                searchCancellationTokenSource?.Cancel();
            }
            else
            {
                // Choosing a suggestion puts its text into SearchText, which starts a new search
                // for it if the text differs from the current one.
                SearchText = result?.Text;
            }
        }

        private void ClearResults()
        {
            // Clears the search text as well as the results, unlike the reset that runs on each
            // text change.
            this.ResetSearch(true);
        }

        private bool IsAboveOvcAmount(TreatmentItemEditor2<ProcedureLine> model)
        {
            // The comparison is strictly greater, so a cost of 30.00 against an OvcAmount of 30.00
            // fails the rule. This rule is only registered once coPayment has been loaded and is
            // non-null.
            return model.TreatmentCost > coPayment.OvcAmount;
        }

        /// <summary>
        /// Result model for medicine result.
        /// </summary>
        public class SearchResultItem : SearchSuggestion
        {
            /// <summary>
            /// Gets or sets Item Description.
            /// </summary>
            public string ItemDescription { get; set; }

            /// <summary>
            /// Gets or sets Item Code.
            /// </summary>
            public string ItemCode { get; set; }

            /// <inheritdoc />
            public override SearchResultType ResultType => SearchResultType.Item;

            /// <summary>
            /// Gets or sets the pharmacy validation code.
            /// </summary>
            public string ValidationCode { get; set; }
        }

        /// <summary>
        /// Base model for all result cells.
        /// </summary>
        public class SearchSuggestion
        {
            /// <summary>
            /// Gets or sets text.
            /// </summary>
            public string Text { get; set; }

            /// <summary>
            /// Gets result type.
            /// </summary>
            public virtual SearchResultType ResultType => SearchResultType.Suggestion;
        }

        /// <summary>
        ///     Search result type.
        /// </summary>
        public enum SearchResultType : int
        {
            /// <summary>
            ///  Search suggestion.
            /// </summary>
            Suggestion = 0,

            /// <summary>
            /// Search result item.
            /// </summary>
            Item = 1,
        }

        /// <summary>
        /// Search outcome.
        /// </summary>
        public enum SearchOutcome : int
        {
            /// <summary>
            /// Nothing found.
            /// </summary>
            NoResults = 0,

            /// <summary>
            /// Suggestions found.
            /// </summary>
            Suggestions = 1,

            /// <summary>
            /// Results found.
            /// </summary>
            Results = 2,
        }
    }
}
