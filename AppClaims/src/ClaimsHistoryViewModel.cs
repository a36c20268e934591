/*
 * Presents a selected covered person's claim history, combining fetched submitted claims with
 * locally queued draft claims, and lets the user filter by year, status and person, flip the sort
 * order, open a claim and start a new one. Changing any filter or the selected person cancels the
 * current background load and starts a new one through LoadClaims. Each load runs LoadClaimsAsync
 * under a static lock, fetches drafts and submitted claims concurrently, removes duplicates, sorts
 * the result and refills the Claims collection on the UI thread. The member list is rebuilt by a
 * separate cancellable task started from the constructor and after membership state messages.
 * Messenger subscriptions are registered in the constructor and removed in OnDeactivated, which
 * also cancels pending work and resets the filters. Deep links are handled by ProcessUrlAsync,
 * which puts the history screen on the back stack before any claim screen it opens.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models;
using Claim = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
using Bravavel.Mobile.MyBravavel.Droid.Navigation;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// The claims history screen view model.
    /// </summary>
    public sealed class ClaimsHistoryViewModel : ValidatableModel<ClaimsHistoryViewModel>, IUrlHandler, IAccountActions, ISelectableMembers, INotifyPropertyChanged
    {
        /// <summary>
        /// Key to use for landing page for analytics.
        /// </summary>
        public const string HistoryPageName = "claims.history";

        /// <summary>
        /// Url path for fetching the details of claim for display.
        /// </summary>
        private const string ClaimDetailsUrlPath = "/claimid";

        /// <summary>
        /// Url path for fetching the details of unsubmitted claim for display.
        /// </summary>
        private const string UnsubmittedDetailsUrlPath = "/unsubmitted";

        /// <summary>
        /// Query string param sent in url containing the claim number.
        /// </summary>
        private const string ClaimNumberKey = "claimnumber";

        /// <summary>
        /// Static, so one lock is shared by every instance: claim loads and claim-detail navigation
        /// from all instances run one at a time.
        /// </summary>
        private static readonly AsyncLock ClaimsLock = new AsyncLock();

        /// <summary>
        /// Services are held lazily; each is resolved only the first time its Value is read.
        /// </summary>
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IClaimCache> claimCache;
        private readonly Lazy<IClaimNavigation2> claimNavigation;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IBackstackNavigationService> backstackNavigationService;
        private readonly Lazy<IDateFormatter> dateFormatter;
        private readonly Lazy<ISavedClaimStore> savedClaimStore;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IMessenger> messenger;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IItemStore<ClaimQueue.QueuedClaim>> queuedClaimStore;
        /// <summary>
        /// Breadcrumb passed with every back-stack navigation to the history screen, so the screen
        /// always opens under the same parent path.
        /// </summary>
        private readonly IEnumerable<string> landingPageBreadcrumb = new List<string> { "Members", "Claims" };
        /// <summary>
        /// Read-only field bound through Claims; loads clear and refill this same collection on the
        /// UI thread and never replace it.
        /// </summary>
        private readonly ObservableCollection<BaseClaim> claims = new ObservableCollection<BaseClaim>();
        private readonly ObservableCollection<PersonDetails> members = new ObservableCollection<PersonDetails>();
        private RelayCommand backCommand;
        private RelayCommand newClaimCommand;

        private RelayCommand<BaseClaim> claimSelectedCommand;
        private RelayCommand contactUsCommand;
        private RelayCommand toggleOrderCommand;
        private RelayCommand refreshCommand;
        private PersonDetails selectedPerson;
        private ClaimStatusFlags statusFilter;
        private PaymentChoice order;
        private bool isInitialising;
        private bool isBusy;
        private bool isEmpty;
        private bool showEmptyMessage;
        private bool hasClaimsAuthority;
        private bool isPreStartMember;
        /// <summary>
        /// Stays null until Years is first read, then holds the computed list for the life of the
        /// instance.
        /// </summary>
        private List<int> years;
        /// <summary>
        /// Starts at 0 and is set to the current year by RegisterMessageCallbacks and ResetSearch.
        /// </summary>
        private int yearFilter;
        private CoveredPerson logonPerson;
        /// <summary>
        /// Source for the claims load that is running now; LoadClaims cancels it and assigns a new
        /// one each time.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Source for the member reload that is running now; ReloadMembers cancels and replaces it,
        /// and CancelAndReset cancels it.
        /// </summary>
        private CancellationTokenSource membersCancellationTokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimsHistoryViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation Service instance.</param>
        /// <param name="membershipSession">Membership session instance.</param>
        /// <param name="claimCache">Claim cache instance.</param>
        /// <param name="claimNavigation">Claim navigation instance.</param>
        /// <param name="userFeedbackService">User feedback service instance.</param>
        /// <param name="exceptionLogger">Exception logger instance.</param>
        /// <param name="backstackNavigationService">Backstack navigation service instance.</param>
        /// <param name="dateFormatter">Date formatter instance.</param>
        /// <param name="analyticsService">Analytics service instance.</param>
        /// <param name="queuedClaimStore">Queued claims store instance.</param>
        /// <param name="savedClaimStore">Saved claim store instance.</param>
        /// <param name="mainThreadDispatcher">Main thread dispatcher.</param>
        /// <param name="messenger">Messenger instance.</param>
        public ClaimsHistoryViewModel(
            Lazy<INavigationService> navigationService,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IClaimCache> claimCache,
            Lazy<IClaimNavigation2> claimNavigation,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IBackstackNavigationService> backstackNavigationService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IItemStore<ClaimQueue.QueuedClaim>> queuedClaimStore,
            Lazy<ISavedClaimStore> savedClaimStore,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
        {
            // Only the Lazy wrappers are stored here; no service instance is created by the
            // constructor itself.
            this.navigationService = navigationService;
            this.membershipSession = membershipSession;
            this.claimCache = claimCache;
            this.claimNavigation = claimNavigation;
            this.userFeedbackService = userFeedbackService;
            this.exceptionLogger = exceptionLogger;
            this.backstackNavigationService = backstackNavigationService;
            this.dateFormatter = dateFormatter;
            this.savedClaimStore = savedClaimStore;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;
            this.analyticsService = analyticsService;
            this.queuedClaimStore = queuedClaimStore;

            // Assigned to the fields directly, so no change notification or load runs, and the
            // later property sets of the same values in RegisterMessageCallbacks see no change.
            this.statusFilter = ClaimStatusFlags.All;
            this.order = PaymentChoice.First;

            // Stays true until the finally block of InitialiseAsync clears it, whether or not the
            // membership session was ready.
            this.IsInitialising = true;

            // This also starts the first background member load; no claims load can start until a
            // person is selected.
            this.RegisterMessageCallbacks();
        }

        /// <summary>
        /// Gets the date formatter instance.
        /// </summary>
        public IDateFormatter DateFormatter => this.dateFormatter.Value;

        /// <summary>
        /// Set during InitialiseAsync; InitMembersList uses it to preselect the logged-in person.
        /// </summary>
        private CoveredPerson LoggedInPerson
        {
            get => this.logonPerson;
            set => this.SetProperty(ref this.logonPerson, value);
        }

        /// <summary>
        /// Gets a value indicating whether the screen is loading its contents.
        /// </summary>
        public bool IsInitialising
        {
            get => this.isInitialising;
            private set => this.SetProperty(ref this.isInitialising, value);
        }

        /// <summary>
        /// Gets a value indicating whether the content is busy loading.
        /// </summary>
        public bool IsBusy
        {
            get => this.isBusy;
            private set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Gets a value indicating whether the member is a pre-start member.
        /// </summary>
        public bool IsPreStartMember
        {
            get => this.isPreStartMember;
            private set => this.SetProperty(ref this.isPreStartMember, value);
        }

        /// <summary>
        /// Gets or sets the ordering applied to the claim history.
        /// </summary>
        public PaymentChoice Order
        {
            get => this.order;
            set
            {
                // Reloads only when the value actually changes; assigning the current order does
                // nothing.
                if (this.SetProperty(ref this.order, value))
                {
                    this.LoadClaims();
                }
            }
        }

        /// <summary>
        /// Gets or sets the filter applied to the claim status.
        /// </summary>
        public ClaimStatusFlags StatusFilter
        {
            get => this.statusFilter;
            set
            {
                if (this.SetProperty(ref this.statusFilter, value))
                {
                    this.LoadClaims();
                }
            }
        }

        /// <summary>
        /// Gets the year filters to display.
        /// </summary>
        public List<int> Years
        {
            get
            {
                // Computed on the first read and then kept, so the range does not move if the
                // instance lives past the end of a year.
                if (this.years != null)
                {
                    return this.years;
                }

                // If the current year is Y, firstYear.Year is Y-3 and the count is 4, so the list
                // is Y-3, Y-2, Y-1, Y.
                var today = DateTime.Today;
                var firstYear = DateTime.Today.AddYears(-3);

                // The current year and the three years before it.
                this.years = Enumerable.Range(firstYear.Year, today.Year - firstYear.Year + 1).ToList();

                return this.years;
            }
        }

        /// <summary>
        /// Gets or sets the year filter applied to the claim history.
        /// </summary>
        public int YearFilter
        {
            get => this.yearFilter;
            set
            {
                if (this.SetProperty(ref this.yearFilter, value))
                {
                    this.LoadClaims();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected member filter.
        /// </summary>
        public PersonDetails SelectedPerson
        {
            get => this.selectedPerson;
            set
            {
                // Read before the assignment so the analytics check below can see both the old and
                // the new person; a null person compares as false.
                var hadMemberSuffix = this.SelectedPerson?.PersonSuffix > 0;

                if (!this.SetProperty(ref this.selectedPerson, value))
                {
                    return;
                }

                // Logs the event when either the previous or the new person has a suffix above
                // zero, and logs nothing when both are null or zero.
                if (hadMemberSuffix || this.SelectedPerson?.PersonSuffix > 0)
                {
                    this.analyticsService.Value.LogEvent(StringTable.Text084, null, false, false, null);
                }

                // CanRefresh depends on SelectedPerson, so the refresh button state has to be
                // re-evaluated on every change.
                this.refreshCommand?.NotifyCanExecuteChanged();
                // When the new person is null, LoadClaims still cancels any running load and then
                // returns without starting a new one.
                this.LoadClaims();
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not there is anything to display.
        /// </summary>
        public bool IsEmpty
        {
            get => this.isEmpty;
            private set => this.SetProperty(ref this.isEmpty, value);
        }

        /// <summary>
        /// Gets a value indicating whether or not the "no results" message should show.
        /// </summary>
        public bool ShowEmptyMessage
        {
            get => this.showEmptyMessage;
            private set => this.SetProperty(ref this.showEmptyMessage, value);
        }

        /// <summary>
        /// Gets a value indicating whether the user has claims authority or not.
        /// </summary>
        public bool HasClaimsAuthority
        {
            get => this.hasClaimsAuthority;
            private set
            {
                // This is set from the background load, so the command notification is dispatched
                // to the UI thread.
                if (this.SetProperty(ref this.hasClaimsAuthority, value))
                {
                    this.OnUIThread(() => this.refreshCommand?.NotifyCanExecuteChanged());
                }
            }
        }

        /// <summary>
        /// Gets the claims to display in the view.
        /// </summary>
        public ObservableCollection<BaseClaim> Claims => this.claims;

        /// <summary>
        /// Gets the list of members (selcted and dependents)  to display in the view.
        /// </summary>
        public ObservableCollection<PersonDetails> Members => this.members;

        /// <summary>
        /// Gets the command for back navigation.
        /// </summary>
        public RelayCommand BackCommand => this.backCommand ??= new RelayCommand(this.OnBackCommand);

        /// <summary>
        /// Gets the command for toggling the ordering of the claim history.
        /// </summary>
        public RelayCommand ToggleOrderCommand => this.toggleOrderCommand ??= new RelayCommand(this.OnToggleOrderCommand);

        /// <summary>
        /// Gets the command for starting a new claim.
        /// </summary>
        public RelayCommand NewClaimCommand => this.newClaimCommand ??= new RelayCommand(this.OnNewClaimCommand);

        /// <summary>
        /// Gets the command for refreshing the claims list.
        /// </summary>
        public RelayCommand RefreshCommand => this.refreshCommand ??= new RelayCommand(this.OnRefreshCommand, this.CanRefresh);

        /// <summary>
        /// Gets the command for when a claim is selected.
        /// </summary>
        public RelayCommand<BaseClaim> ClaimSelectedCommand => this.claimSelectedCommand ??= new RelayCommand<BaseClaim>(this.OnClaimSelectedCommand);

        /// <summary>
        /// Gets the command for when the "Contact Us" is selected.
        /// </summary>
        public RelayCommand ContactUsCommand => this.contactUsCommand ??= new RelayCommand(this.OnContactUsCommand);

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            // Unregisters the same three message types registered in RegisterMessageCallbacks, so
            // no message can start a load after deactivation.
            this.messenger.Value.Unregister<ContextualRequest>(this);
            this.messenger.Value.Unregister<MembershipState>(this);
            this.messenger.Value.Unregister<PlainWrapper>(this);
            // Cancels both pending loads and queues a filter reset, so the next activation starts
            // from default filters and an empty list.
            this.CancelAndReset();

            base.OnDeactivated();
        }

        /// <summary>
        /// Registration for messaging callbacks.
        /// </summary>
        private void RegisterMessageCallbacks()
        {
            // YearFilter changes from 0 here and calls LoadClaims, but LoadClaims returns at once
            // because no person is selected yet.
            this.YearFilter = DateTime.Today.Year;
            this.StatusFilter = ClaimStatusFlags.All;
            this.Order = PaymentChoice.First;

            // Contextual requests reload claims, membership state messages rebuild members, and
            // plain wrapper messages cancel and reset.
            this.messenger.Value.Register<ContextualRequest>(this, this.OnContextualRequestMessage);
            this.messenger.Value.Register<MembershipState>(this, this.OnMembershipStateMessage);
            this.messenger.Value.Register<PlainWrapper>(this, this.OnPlainWrapperMessage);
            // Member loading runs after registration, so a membership message can already cancel
            // and restart it.
            this.ReloadMembers();
        }

        private void ReloadMembers()
        {
            // Cancels the previous member load before a new source replaces it, so at most one
            // reload is meant to proceed.
            this.membersCancellationTokenSource?.Cancel();

            this.membersCancellationTokenSource = new CancellationTokenSource();
            // The result is discarded; failures in the reload surface only through the task, not
            // to the caller.
            _ = Task.Run(() => this.ReloadMembersAsync(), this.membersCancellationTokenSource.Token);
        }

        private async Task ReloadMembersAsync()
        {
            // Reads the field when the task runs, so it uses whichever source is current at that
            // time.
            await this.InitialiseAsync(this.membersCancellationTokenSource.Token);
        }

        /// <summary>
        /// Starts loading the claims in the background.
        /// </summary>
        /// <param name="clearCache">Whether or not the cached items are cleared before processing.</param>
        private void LoadClaims(bool clearCache = false)
        {
            // Cancels the running load first, so even a call that starts nothing stops outdated
            // results from being shown.
            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Cancel();
            }

            // Without a person ID nothing is fetched; this is the case during construction and
            // after ResetSearch.
            if (this.SelectedPerson?.PersonId == null)
            {
                return;
            }

            this.cancellationTokenSource = new CancellationTokenSource();
            // Set before the task starts so the busy state shows immediately, and claim taps are
            // ignored while it is set.
            this.IsBusy = true;
            // Any exception from the load is caught inside the task and goes no further.
            _ = Task.Run(
                async () =>
                {
                    try
                    {
                        await this.LoadClaimsAsync(clearCache, this.cancellationTokenSource.Token);
                    }
                    catch (Exception)
                    {
                    }
                },
                this.cancellationTokenSource.Token);
        }

        private async Task LoadClaimsAsync(bool clearCache, CancellationToken cancellationToken)
        {
            var allClaims = new List<BaseClaim>();

            // Captured once, so a selection change during the await below does not change which
            // person's claims are loaded.
            var personId = this.SelectedPerson?.PersonId;
            if (!personId.HasValue)
            {
                return;
            }

            // Waits behind any other load or claim-detail navigation, in this instance or another.
            using (await ClaimsLock.LockAsync())
            {
                try
                {
                    // Checked after acquiring the lock, so a load that was superseded while
                    // waiting exits before fetching anything.
                    cancellationToken.ThrowIfCancellationRequested();
                    this.IsBusy = true;

                    // Queued to the UI thread before the items are added, so the list is emptied
                    // before the new claims are inserted.
                    this.OnUIThread(this.ClearListViewContents);

                    // Must run before GetClaimsAsync, which reads HasClaimsAuthority to decide
                    // whether to fetch submitted claims.
                    this.HasClaimsAuthority = await this.membershipSession.Value.IsInClaimsAuthorityAsync(personId.Value);

                    // Started without awaiting so the draft lookup and the submitted-claims fetch
                    // run at the same time.
                    var unsubmittedClaimTask = this.GetUnsubmittedClaimsAsync(personId.Value);

                    // Submitted claims are skipped inside when filtering by the pending status.
                    var submittedClaimsTask = this.GetClaimsAsync(personId.Value, clearCache, cancellationToken);

                    // Both tasks are awaited together; the single awaits below then return their
                    // results without waiting again.
                    await Task.WhenAll(unsubmittedClaimTask, submittedClaimsTask);

                    var submittedClaims = await submittedClaimsTask;
                    var unsubmittedClaims = await unsubmittedClaimTask;
                    if (unsubmittedClaims != null)
                    {
                        // Drafts equal to a submitted claim are left out, so each claim is listed
                        // once and the submitted copy is the one kept.
                        allClaims.AddRange(
                            submittedClaims != null
                                ? unsubmittedClaims.Where(claim => submittedClaims.All(header => !claim.Equals(header)))
                                : unsubmittedClaims);
                    }

                    if (submittedClaims != null)
                    {
                        allClaims.AddRange(submittedClaims);
                    }

                    // Sorting happens on the background thread; only adding to the bound
                    // collection is dispatched to the UI.
                    var sortedClaims = this.SortClaims(allClaims);

                    // Claims is bound to the view, so it is changed only on the UI thread.
                    this.OnUIThread(() =>
                    {
                        foreach (var claim in sortedClaims)
                        {
                            this.Claims.Add(claim);
                        }

                        this.IsEmpty = this.Claims.Count == 0;
                        // Recomputes IsEmpty and ShowEmptyMessage now that the list holds the new
                        // results.
                        this.ClearPersonsCovered();
                    });
                }
                catch (OperationCanceledException)
                {
                    // do nothing
                }
                catch (Exception ex)
                {
                    // Only non-cancellation failures are logged; a cancelled load leaves the list
                    // as it was cleared.
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                }
                finally
                {
                    // Runs even on cancellation or failure, so the busy state is always cleared
                    // when the load ends.
                    this.IsBusy = false;
                }
            }
        }

        private IEnumerable<BaseClaim> SortClaims(List<BaseClaim> allClaims)
        {
            // Drafts come first, then claims whose status is ReceiptsRequested, then all the rest.
            var unsubmittedClaims = allClaims.Where(claim => claim.IsUnSubmitted);
            var receiptsRequestedClaims = allClaims.Where(claim => claim.Status == Claim.Status.ReceiptsRequested);
            // This group can include drafts too; Union below drops any claim already taken by an
            // earlier group.
            var otherClaims = allClaims.Where(claim => claim.Status != Claim.Status.ReceiptsRequested);

            // Second sorts each group by oldest submission date first; any other order sorts
            // newest first.
            if (this.Order == PaymentChoice.Second)
            {
                // Union keeps the first occurrence under the claims' own equality, so a draft
                // already placed in the first group is not repeated among the others.
                return unsubmittedClaims.OrderBy(claim => claim.DateSubmitted)
                    .Union(receiptsRequestedClaims.OrderBy(claim => claim.DateSubmitted))
                    .Union(otherClaims.OrderBy(claim => claim.DateSubmitted));
            }

            return unsubmittedClaims.OrderByDescending(claim => claim.DateSubmitted)
                .Union(receiptsRequestedClaims.OrderByDescending(claim => claim.DateSubmitted))
                .Union(otherClaims.OrderByDescending(claim => claim.DateSubmitted));
        }

        private void OnBackCommand()
        {
            this.navigationService.Value.GoBack();
        }

        private void OnToggleOrderCommand()
        {
            this.Order = this.Order == PaymentChoice.Second ? PaymentChoice.First : PaymentChoice.Second;
        }

        private async void OnClaimSelectedCommand(BaseClaim eventItem)
        {
            // Taps are ignored while a load is running, so a claim from a list that is being
            // replaced cannot be opened.
            if (eventItem == null || this.IsBusy)
            {
                return;
            }

            // Get person suffix for the reporting on claimdetails screens.
            var personSuffix = this.SelectedPerson.PersonSuffix;

            // Drafts open from the local queue; submitted claims are fetched from the claim cache.
            if (eventItem.IsUnSubmitted)
            {
                await this.NavigateUnsubmitedClaimDetails(eventItem);
                return;
            }

            await this.NavigateClaimDetails(eventItem, personSuffix);
        }

        private async Task NavigateClaimDetails(BaseClaim eventItem, int? personSuffix)
        {
            // Takes the shared lock, so a detail fetch waits for any running claims load to finish
            // first.
            using (await ClaimsLock.LockAsync())
            {
                ClaimHeader claim = null;
                try
                {
                    // The wait indicator is dismissed in the finally block, so it closes even when
                    // the fetch throws.
                    await this.userFeedbackService.Value.ShowWaitAsync();
                    claim = await this.claimCache.Value.GetClaimDetailAsync(
                        eventItem.Number,
                        this.SelectedPerson.PersonId.GetValueOrDefault(),
                        false);
                }
                finally
                {
                    await this.userFeedbackService.Value.DismissWaitAsync();
                }

                // A claim that cannot be found shows a snackbar and the screen stays on the
                // history list.
                if (claim == null)
                {
                    this.userFeedbackService.Value.ShowSnackBar(
                        AppResources.ClaimHistoryError,
                        SnackBarStyle.Default,
                        null,
                        null,
                        false);
                    return;
                }

                // Navigation is done while the lock is still held, so a new load waits until it
                // has finished.
                await this.claimNavigation.Value.NavigateToClaimDetailAsync(claim, personSuffix, true);
            }
        }

        private async Task NavigateUnsubmitedClaimDetails(BaseClaim eventItem)
        {
            // Matches the tapped item to the queued claim by Id; if no queued claim matches,
            // nothing happens.
            var queuedClaim = (await this.queuedClaimStore.Value.GetItemsAsync()).FirstOrDefault(x => x.Id == eventItem.Id);

            if (queuedClaim != null)
            {
                this.navigationService.Value.NavigateTo(NavigationKeys.NewDraftClaim, queuedClaim);
            }
        }

        private async void OnNewClaimCommand()
        {
            await this.CheckCanStartClaimAsync();
        }

        private async Task CheckCanStartClaimAsync()
        {
            // Without cover details there is nothing to check, so no claim is started and no
            // message is shown.
            var membership = this.membershipSession.Value.Membership;
            if (membership?.Cover == null)
            {
                return;
            }

            // Hospital-only here means the cover has a hospital product and no ancillary product.
            var isHospitalOnly = membership.Cover?.ProductDetailsForCover?.AncillaryProduct == null
                && membership.Cover?.ProductDetailsForCover?.HospitalProduct != null;

            // Only hospital-only cover at the Reciprocal level is blocked; the dialog's clickable
            // text runs ExecuteContactUs.
            if (isHospitalOnly
                && membership.Cover?.ProductDetailsForCover?.HospitalProduct?.CoverLevel == CoverLevel.Reciprocal)
            {
                this.userFeedbackService.Value.ShowDialogWithClickableMessage(
                    AppResources.HospitalOnlyClaimErrorTitle,
                    AppResources.HospitalOnlyClaimErrorMessage,
                    AppResources.HospitalOnlyClaimErrorOkButton,
                    AppResources.HospitalOnlyClaimErrorClickableText,
                    this.ExecuteContactUs,
                    null,
                    null);
                return;
            }

            // Every other case is handed to the saved claim store with the selected person's ID,
            // which may be null.
            await this.savedClaimStore.Value.CheckExistingClaimAsync(this.SelectedPerson?.PersonId);
        }

        /// <summary>
        /// Asynchronously processes deep links.
        /// </summary>
        /// <param name="path">The path extracted from the url.</param>
        /// <param name="queryStringParameters">The query string parameters in the url.</param>
        /// <param name="isTealiumEvent">If the event is a Tealium event.</param>
        /// <returns>bool.</returns>
        public async Task<bool> ProcessUrlAsync(
            string path,
            IDictionary<string, string> queryStringParameters,
            bool isTealiumEvent)
        {
            // If the query has no claim number, claimNumber is null and is passed on as it is.
            queryStringParameters.TryGetValue(ClaimNumberKey, out var claimNumber);
            // The path is lower-cased before it is matched against the two lower-case path
            // constants.
            switch (path.ToLower())
            {
                case ClaimDetailsUrlPath:
                    await this.ProcessClaimUrlAsync(claimNumber);
                    break;

                case UnsubmittedDetailsUrlPath:
                    await this.ProcessUnsubmittedClaimUrlAsync(claimNumber);
                    break;
                default:
                    // Any other path opens the history screen itself and passes the path on.
                    await this.backstackNavigationService.Value.NavigateToWithBackstackAsync(
                        VisualElementKeys.ClaimHistoryScreenKey,
                        this.landingPageBreadcrumb,
                        path,
                        null);
                    break;
            }

            // Returns true for every path, including ones that only opened the history screen.
            return true;
        }

        private async Task ProcessUnsubmittedClaimUrlAsync(string claimId)
        {
            // Deep links use the logged-in person, not the selected person, and do nothing when
            // there is no logged-in person ID.
            var logonPerson = this.membershipSession.Value.Membership?.LoggedInPerson;
            if (logonPerson?.PersonId == null)
            {
                return;
            }

            var queuedClaims = await this.queuedClaimStore.Value.GetItemsAsync();
            // A claim ID that is not a valid GUID is treated the same as one that matches no
            // queued claim.
            var queuedClaim = Guid.TryParse(claimId, out var queuedClaimId)
                ? queuedClaims.FirstOrDefault(x => x.Id == queuedClaimId)
                : null;
            // With no matching draft, only the history screen is opened.
            if (queuedClaim == null)
            {
                await this.backstackNavigationService.Value.NavigateToWithBackstackAsync(
                    VisualElementKeys.ClaimHistoryScreenKey,
                    this.landingPageBreadcrumb,
                    null,
                    null);
                return;
            }

            // The history screen is placed first, so backing out of the draft returns to the claim
            // list.
            await this.backstackNavigationService.Value.NavigateToWithBackstackAsync(
                VisualElementKeys.ClaimHistoryScreenKey,
                this.landingPageBreadcrumb,
                null,
                null);
            this.navigationService.Value.NavigateTo(NavigationKeys.NewDraftClaim, queuedClaim);
        }

        private async Task ProcessClaimUrlAsync(string claimNumber)
        {
            // Works from the membership's logged-in person, so it does not depend on member
            // loading having finished.
            var logonPerson = this.membershipSession.Value.Membership?.LoggedInPerson;
            var personId = logonPerson?.PersonId;
            if (!personId.HasValue)
            {
                return;
            }

            ClaimHeader claim =
                await this.claimCache.Value.GetClaimDetailAsync(claimNumber, personId.Value, false);
            // History is placed on the back stack before the detail screen is opened on top of it.
            await this.backstackNavigationService.Value.NavigateToWithBackstackAsync(
                VisualElementKeys.ClaimHistoryScreenKey,
                this.landingPageBreadcrumb,
                null,
                null);
            await this.claimNavigation.Value.NavigateToClaimDetailAsync(
                claim,
                logonPerson.Suffix,
                true);
        }

        /// <summary>
        /// Navigate to the Contact Us screen
        /// </summary>
        private void OnContactUsCommand()
        {
            this.navigationService.Value.NavigateTo(NavigationKeys.MyBravavelDialPad);
        }

        private void ExecuteContactUs()
        {
            // Runs the same navigation as the Contact Us command; used as the dialog's
            // clickable-text action.
            this.ContactUsCommand?.Execute(null);
        }

        private async Task InitialiseAsync(CancellationToken cancellationToken)
        {
            try
            {
                // If the session is not ready, members stay empty; the finally block still clears
                // IsInitialising.
                if (!await this.membershipSession.Value.IsReadyAsync())
                {
                    return;
                }

                // A cancelled reload throws here and leaves the member list unchanged.
                cancellationToken.ThrowIfCancellationRequested();
                // Must be set before RebuildMembers, whose InitMembersList matches members against
                // this person.
                this.LoggedInPerson = this.membershipSession.Value.Membership?.LoggedInPerson;
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.UpdatePreStartMember);

                var personsCovered = this.membershipSession.Value.GetPersonsCovered();
                // The member list is rebuilt on the main thread because Members is bound to the
                // view.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.RebuildMembers(personsCovered));
            }
            finally
            {
                this.IsInitialising = false;
            }
        }

        private void RebuildMembers(List<PersonDetails> personsCovered)
        {
            // Clears and refills the same collection instead of replacing it.
            this.Members.Clear();
            foreach (var person in personsCovered)
            {
                this.Members.Add(person);
            }

            // Keeps the current selection when it is still among the rebuilt members, so no
            // needless reload runs; otherwise a new default is chosen.
            if (this.SelectedPerson == null || !this.Members.Contains(this.SelectedPerson))
            {
                this.InitMembersList();
            }
        }

        private void UpdatePreStartMember()
        {
            this.IsPreStartMember = this.membershipSession.Value.IsPreStart;
        }

        private void OnUIThread(Action action)
        {
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(action);
        }

        private void InitMembersList()
        {
            // Prefers the member whose PersonId matches the logged-in person.
            if (this.LoggedInPerson != null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault(this.IsLogonPersonSelectedPerson);
            }

            // Falls back to the first member; with an empty list SelectedPerson stays null and no
            // load starts.
            if (this.SelectedPerson == null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault();
            }
        }

        private bool CanRefresh()
        {
            // Refresh needs both a selected person and claims authority, which is why both setters
            // notify this command.
            return this.SelectedPerson != null && this.HasClaimsAuthority;
        }

        private void OnRefreshCommand()
        {
            // Passes true so the claim cache is cleared before fetching.
            this.LoadClaims(true);
        }

        private bool IsLogonPersonSelectedPerson(PersonDetails selected)
        {
            // Called only from InitMembersList after LoggedInPerson has been checked for null.
            return selected.PersonId == this.LoggedInPerson.PersonId;
        }

        private void ClearPersonsCovered()
        {
            this.IsEmpty = this.Claims.Count == 0;
            // The message shows only for an empty list when the year filter is not the earliest
            // year offered.
            this.ShowEmptyMessage = this.IsEmpty && this.YearFilter != this.Years.Min();
        }

        private void ClearListViewContents()
        {
            this.ClearPersonsCovered();
            this.Claims.Clear();
        }

        private bool FilterClaimStatus(CachedHeaderClaim claim)
        {
            // Treats the status filter as a set of Claim.Status flags; a claim passes when every
            // bit of its status is set in the filter.
            return ((Claim.Status)this.StatusFilter).HasFlag(claim.Status);
        }

        private void ResetSearch()
        {
            // Each property set below calls LoadClaims, which cancels and returns because
            // SelectedPerson is, or becomes, null.
            this.Claims.Clear();
            this.Members.Clear();
            this.SelectedPerson = null;
            this.YearFilter = DateTime.Today.Year;
            this.StatusFilter = ClaimStatusFlags.All;
            this.Order = PaymentChoice.First;
        }

        private void OnMembershipStateMessage(object recipient, MembershipState message)
        {
            // Messages without a complete suffix are ignored and leave the current list and
            // members as they are.
            if (!message.HasCompleteSuffix)
            {
                return;
            }

            // The reset is queued to the UI thread, while the member reload starts right away on a
            // background task.
            this.CancelAndReset();
            this.ReloadMembers();
        }

        private void OnContextualRequestMessage(object recipient, ContextualRequest message)
        {
            // The cache is cleared when the request carries a primary or a fallback value, and
            // kept otherwise.
            var clearCache = message?.Primary != null || message?.Fallback != null;
            this.LoadClaims(clearCache);
        }

        private void OnPlainWrapperMessage(object recipient, PlainWrapper message)
        {
            this.CancelAndReset();
        }

        /// <summary>
        /// Cancels pending loads and resets the search on the UI thread.
        /// </summary>
        private void CancelAndReset()
        {
            // Both sources are cancelled but not replaced; the next load or reload creates new
            // ones.
            this.cancellationTokenSource?.Cancel();
            this.membersCancellationTokenSource?.Cancel();
            // Runs asynchronously on the UI thread; this method returns before the reset happens.
            this.OnUIThread(this.ResetSearch);
        }

        private async Task<IEnumerable<CachedHeaderClaim>> GetClaimsAsync(long personId, bool clearCache, CancellationToken cancellationToken)
        {
            List<CachedHeaderClaim> claims;
            // Submitted claims are fetched only with claims authority and when the filter is not
            // Pending; otherwise the list is empty and only drafts can appear.
            if (this.HasClaimsAuthority && this.StatusFilter != ClaimStatusFlags.Pending)
            {
                claims = await this.claimCache.Value.GetClaimsAsync(personId, this.YearFilter, clearCache, cancellationToken);
            }
            else
            {
                claims = new List<CachedHeaderClaim>();
            }

            IEnumerable<CachedHeaderClaim> filteredClaims;
            cancellationToken.ThrowIfCancellationRequested();

            // With the All filter every fetched claim is returned; otherwise FilterClaimStatus
            // picks out matching claims.
            if (this.StatusFilter != ClaimStatusFlags.All)
            {
                filteredClaims = claims?.Where(this.FilterClaimStatus);
            }
            else
            {
                filteredClaims = claims;
            }

            return filteredClaims;
        }

        private async Task<IEnumerable<BaseClaim>> GetUnsubmittedClaimsAsync(long personId)
        {
            long? logonPersonId = this.membershipSession.Value.Membership.LoggedInPersonId;
            var membershipId = this.membershipSession.Value.MembershipId;

            // Drafts are returned for the Pending filter for any person, or for the All filter
            // only when the selected person is the logged-in person; e.g. All with a dependant
            // selected returns none.
            if (this.StatusFilter != ClaimStatusFlags.Pending
                && (this.StatusFilter != ClaimStatusFlags.All || personId != logonPersonId))
            {
                return new BaseClaim[0];
            }

            var draftClaims = await this.queuedClaimStore.Value.GetItemsAsync();

            // Keeps drafts created in the filtered year that belong to this membership and wraps
            // each as an UnSubmittedClaim.
            IEnumerable<BaseClaim> claims = draftClaims.Where(
                    x => x.CreatedAt.Year == this.YearFilter &&
                         x.MembershipId == membershipId)
                .Select(x => new UnSubmittedClaim(x));

            return claims;
        }
    }
}
