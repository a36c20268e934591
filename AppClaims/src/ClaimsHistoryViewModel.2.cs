/*
 * Backs a claims history screen. It loads the persons covered by the membership and picks one. It
 * then lists that person's claims for a chosen year, status and sort order, merging claims still
 * queued on the device with sent claims from the claims cache. Selecting a person, or changing the
 * year, status or order, calls GetClaimsList, which cancels the previous load and starts
 * LoadClaimsAsync on a background task. A static async lock serialises claim loading and
 * claim-detail fetching. Deep links enter through ProcessUrlAsync, and deactivation unregisters
 * the message handlers and resets every filter.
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
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.GarvaRel;
    using Bravavel.Mobile.GarvaRel.Analytics;
    using Bravavel.Mobile.GarvaRel.Core.Analytics;
    using Bravavel.Mobile.GarvaRel.Core.Helpers;
    using Bravavel.Mobile.GarvaRel.Core.Networking.Models;
    using Bravavel.Mobile.GarvaRel.Core.Resources;
    using Bravavel.Mobile.GarvaRel.Core.Services;
    using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
    using Bravavel.Mobile.GarvaRel.HealthHub.ViewModels;
    using Bravavel.Mobile.GarvaRel.Messages;
    using Bravavel.Mobile.GarvaRel.ViewModels;
    using Bravavel.Mobile.GarvaRel.ViewServices;
    using CommunityToolkit.Mvvm.Input;

    public sealed class ClaimsHistoryViewModel : ViewModelBase<ClaimsHistoryViewModel>,
        IClaimServiceSelectionView,
        IAccountSessionService,
        IActivatable
    {
        public const string ClaimsHistoryRoute = "claims.history";
        /// <summary>
        /// ProcessUrlAsync compares these with the lower-cased URL, so both values must stay lower
        /// case or they can never match.
        /// </summary>
        private const string DeepLinkClaimIdQueryParameter = "/claimid";
        private const string DeepLinkClaimIdUnSubmittedQueryParameter = "/unsubmitted";
        /// <summary>
        /// Query-string key for the deep-link value: a claim number for the claim link, parsed as a
        /// Guid for the unsubmitted link.
        /// </summary>
        private const string ClaimNumberArg = "claimnumber";

        /// <summary>
        /// Static, so the same lock object guards LoadClaimsAsync and the list-selection
        /// GoToClaimDetailAsync in every instance of this view model.
        /// </summary>
        private static readonly AsyncLockProvider claimsLock = new AsyncLockProvider();

        /// <summary>
        /// Back stack placed under the target page when navigating from a deep link; it holds only
        /// the home page.
        /// </summary>
        private readonly IEnumerable<string> actionsPages = new List<string>
        {
            ViewModelLocator.HomeViewModelNavigationPath,
        };

        /// <summary>
        /// Bound claim list; it is changed only inside main-thread dispatches: ClearClaims, the add
        /// loop in LoadClaimsAsync and ResetFilters.
        /// </summary>
        private readonly ObservableCollection<BaseClaim> claims =
            new ObservableCollection<BaseClaim>();

        /// <summary>
        /// Each service is Lazy, so it is resolved when its Value is first read; sharedMessenger is
        /// already read during construction by InitInternal.
        /// </summary>
        private readonly Lazy<NavigationService> navigationService;
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IClaimsCache> claimsService;
        private readonly Lazy<IClaimNavigation> claimNavigation;
        private readonly Lazy<IExtendedDialogService> userDialogs;
        private readonly Lazy<ILoggingService> loggingService;
        /// <summary>
        /// Used for the back-stack navigations from deep links, while navigationService handles
        /// in-app NavigateTo and GoBack.
        /// </summary>
        private readonly Lazy<INavigationService> nativeNavigationService;
        private readonly Lazy<IDateFormatter> dateFormatter;
        private readonly Lazy<ISavedClaimStore> savedClaimStore;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        private readonly Lazy<IAnalyticsTracker> analyticsService;
        private readonly Lazy<IQueuePersistence<QueuedClaim2.QueuedClaim>> queuedClaimsStore;
        /// <summary>
        /// Covered persons for the person picker, replaced on the main thread by ReadyAsync and
        /// cleared by ResetFilters.
        /// </summary>
        private readonly ObservableCollection<PersonDetails> members = new ObservableCollection<PersonDetails>();

        /// <summary>
        /// Each command field is filled on first read of its property and reused afterwards.
        /// </summary>
        private RelayCommand backCommand;

        private RelayCommand toggleOrderCommand;

        private RelayCommand newClaimCommand;

        private RelayCommand refreshCommand;

        private RelayCommand<BaseClaim> claimSelectedCommand;

        private RelayCommand contactUsCommand;

        private PersonDetails? selectedPerson;

        /// <summary>
        /// Invalid acts as "no status filter": sent claims are left unfiltered, and queued claims
        /// are shown for the logged-in person.
        /// </summary>
        private ClaimStatusFlags statusFilter;

        private SortOrder order;

        /// <summary>
        /// Calendar year used to filter both queued and sent claims; set to the current year by
        /// InitInternal and ResetFilters.
        /// </summary>
        private int yearFilter;

        private bool isBusy;

        /// <summary>
        /// Stays true until the first ReadyAsync finishes, including when membership is not ready
        /// or loading throws.
        /// </summary>
        private bool isInitialising;

        private bool isEmpty;

        private bool showEmptyMessage;

        private bool hasClaimsAuthority;

        /// <summary>
        /// Filled on the first read of Years and then kept for the life of the instance.
        /// </summary>
        private List<int>? years;

        private CoveredPerson? loggedInPerson;

        private bool isPreStartMember;

        /// <summary>
        /// Cancels claim loads started by GetClaimsList; RebuildClaimsList cancels it too.
        /// </summary>
        private CancellationTokenSource? fetchClaimsCancellationTokenSource;

        /// <summary>
        /// Cancels member reloads started by ReloadMembers; RebuildClaimsList cancels it too.
        /// </summary>
        private CancellationTokenSource? getClaimsCancellationTokenSource;

        public ClaimsHistoryViewModel(
            Lazy<NavigationService> navigationService,
            Lazy<MembershipService> membershipService,
            Lazy<IClaimsCache> claimsService,
            Lazy<IClaimNavigation> claimNavigation,
            Lazy<IExtendedDialogService> userDialogs,
            Lazy<ILoggingService> loggingService,
            Lazy<INavigationService> nativeNavigationService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<IAnalyticsTracker> analyticsService,
            Lazy<IQueuePersistence<QueuedClaim2.QueuedClaim>> queuedClaimsStore,
            Lazy<ISavedClaimStore> savedClaimStore,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<ISharedMessenger> sharedMessenger)
        {
            // All fields are assigned before InitInternal runs, because its setters and message
            // registrations use them.
            this.navigationService = navigationService;
            this.membershipService = membershipService;
            this.claimsService = claimsService;
            this.claimNavigation = claimNavigation;
            this.userDialogs = userDialogs;
            this.loggingService = loggingService;
            this.nativeNavigationService = nativeNavigationService;
            this.dateFormatter = dateFormatter;
            this.savedClaimStore = savedClaimStore;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.sharedMessenger = sharedMessenger;
            this.analyticsService = analyticsService;
            this.queuedClaimsStore = queuedClaimsStore;
            // Written to the backing fields directly, so no change notification is raised and no
            // load starts.
            this.statusFilter = ClaimStatusFlags.Invalid;
            this.order = SortOrder.Descending;
            this.isEmpty = false;
            this.IsInitialising = true;
            // Member loading runs on a background task, so the constructor returns before members
            // or claims exist.
            this.InitInternal();
        }

        public IDateFormatter DateFormatter => this.dateFormatter.Value;

        public bool IsInitialising
        {
            get => this.isInitialising;
            private set => this.SetProperty(ref this.isInitialising, value, nameof(this.IsInitialising));
        }

        public bool IsBusy
        {
            get => this.isBusy;
            private set => this.SetProperty(ref this.isBusy, value, nameof(this.IsBusy));
        }

        public bool IsPreStartMember
        {
            get => this.isPreStartMember;
            private set => this.SetProperty(ref this.isPreStartMember, value, nameof(this.IsPreStartMember));
        }

        public SortOrder Order
        {
            get => this.order;
            set
            {
                // Only an actual change reloads; ToggleOrder and ResetFilters both go through this
                // setter, and LoadClaimsAsync sorts by the value.
                if (this.SetProperty(ref this.order, value, nameof(this.Order)))
                {
                    this.GetClaimsList();
                }
            }
        }

        public ClaimStatusFlags StatusFilter
        {
            get => this.statusFilter;
            set
            {
                if (this.SetProperty(ref this.statusFilter, value, nameof(this.StatusFilter)))
                {
                    this.GetClaimsList();
                }
            }
        }

        public List<int> Years
        {
            get
            {
                // Built once and cached. With today's year Y, from is Y-3, and Range(Y-3, 4) gives
                // the four years Y-3 through Y.
                if (this.years != null)
                {
                    return this.years;
                }

                var today = DateTime.Today;
                var from = DateTime.Today.AddYears(-3);
                this.years = Enumerable.Range(from.Year, today.Year - from.Year + 1).ToList();

                return this.years;
            }
        }

        public int YearFilter
        {
            get => this.yearFilter;
            set
            {
                if (this.SetProperty(ref this.yearFilter, value, nameof(this.YearFilter)))
                {
                    this.GetClaimsList();
                }
            }
        }

        public PersonDetails? SelectedPerson
        {
            get => this.selectedPerson;
            set
            {
                // Read before SetProperty, so it describes the outgoing person.
                bool personSuffixChanged = this.SelectedPerson?.PersonSuffix > 0;

                // Assigning the person already selected returns here, with no reload and no
                // analytics event.
                if (!this.SetProperty(ref this.selectedPerson, value, nameof(this.SelectedPerson)))
                {
                    return;
                }

                // CanFetchClaims depends on SelectedPerson, so the refresh command's enabled state
                // is re-queried.
                this.refreshCommand?.NotifyCanExecuteChanged();

                // Logs the event when either the old or the new person has a positive suffix.
                // Switching between persons whose suffix is zero or null logs nothing, because a
                // null comparison is false.
                if (personSuffixChanged || this.SelectedPerson?.PersonSuffix > 0)
                {
                    this.analyticsService.Value.LogEvent(AnalyticsEvents.ClaimsHistoryViewed, null, false, false, null);
                }

                // For a null person, GetClaimsList still cancels any running load and then
                // returns.
                this.GetClaimsList();
            }
        }

        public bool IsEmpty
        {
            get => this.isEmpty;
            private set => this.SetProperty(ref this.isEmpty, value, nameof(this.IsEmpty));
        }

        public bool ShowEmptyMessage
        {
            get => this.showEmptyMessage;
            private set => this.SetProperty(ref this.showEmptyMessage, value, nameof(this.ShowEmptyMessage));
        }

        public bool HasClaimsAuthority
        {
            get => this.hasClaimsAuthority;
            private set
            {
                // LoadClaimsAsync sets this from a background thread, so the command re-query is
                // marshalled to the main thread.
                if (this.SetProperty(ref this.hasClaimsAuthority, value, nameof(this.HasClaimsAuthority)))
                {
                    this.InvokeOnMainThread(() => this.refreshCommand?.NotifyCanExecuteChanged());
                }
            }
        }

        public ObservableCollection<BaseClaim> Claims => this.claims;

        public ObservableCollection<PersonDetails> Members => this.members;

        public RelayCommand BackCommand => this.backCommand ??= new RelayCommand(this.GoBack);

        public RelayCommand ToggleOrderCommand => this.toggleOrderCommand ??= new RelayCommand(this.ToggleOrder);

        /// <summary>
        /// RelayCommand takes an Action here, so the command itself does not await the returned
        /// task.
        /// </summary>
        public RelayCommand NewClaimCommand => this.newClaimCommand ??= new RelayCommand(async () => await this.RequestNewClaimAsync());

        /// <summary>
        /// Enabled only while CanFetchClaims holds; executing it reloads with fresh claims forced.
        /// </summary>
        public RelayCommand RefreshCommand => this.refreshCommand ??= new RelayCommand(this.RefreshClaimsList, this.CanFetchClaims);

        public RelayCommand<BaseClaim> ClaimSelectedCommand => this.claimSelectedCommand ??= new RelayCommand<BaseClaim>(this.OnClaimSelected);

        public RelayCommand ContactUsCommand => this.contactUsCommand ??= new RelayCommand(this.OnContactUsSelected);

        private IEnumerable<string> ActionsPages => this.actionsPages;

        private CoveredPerson? LoggedInPerson
        {
            get => this.loggedInPerson;
            set => this.SetProperty(ref this.loggedInPerson, value, nameof(this.LoggedInPerson));
        }

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            // Removes the three handlers added in InitInternal. RebuildClaimsList then cancels
            // pending loads and queues a reset of claims, members and filters on the main thread.
            this.sharedMessenger.Value.Unregister<OptionedMessage>(this);
            this.sharedMessenger.Value.Unregister<RefreshRequestedMessage>(this);
            this.sharedMessenger.Value.Unregister<AuthorityChangedMessage>(this);
            this.RebuildClaimsList();

            base.OnDeactivated();
        }

        public async Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> queryStringParameters, bool forceRefresh)
        {
            // If the key is absent, claimNumber is null and is passed on as it is.
            queryStringParameters.TryGetValue(ClaimNumberArg, out var claimNumber);

            switch (url.ToLower())
            {
                case DeepLinkClaimIdQueryParameter:
                    await this.GoToClaimDetailAsync(claimNumber);
                    break;
                case DeepLinkClaimIdUnSubmittedQueryParameter:
                    await this.GoToUnSubmittedClaimAsync(claimNumber);
                    break;
                default:
                    // Any other path goes to the home page with the home back stack, passing the
                    // URL through; the method returns true in every case that completes.
                    await this.nativeNavigationService.Value.NavigateToWithBackstackAsync(
                        ViewModelLocator.HomeViewModelNavigationPath,
                        this.ActionsPages,
                        url,
                        null);
                    break;
            }

            return true;
        }

        private void InitInternal()
        {
            // SelectedPerson is still null here, so these setters start no claims load.
            var thisYear = DateTime.Today;
            this.YearFilter = thisYear.Year;
            this.StatusFilter = ClaimStatusFlags.Invalid;
            this.Order = SortOrder.Descending;

            // Each message type gets one handler, and OnDeactivated removes all three.
            this.sharedMessenger.Value.Register<OptionedMessage>(this, this.OnAuthorityUpdated);
            this.sharedMessenger.Value.Register<RefreshRequestedMessage>(this, this.OnRefreshRequested);
            this.sharedMessenger.Value.Register<AuthorityChangedMessage>(this, this.OnAuthorityChanged);
            this.ReloadMembers();
        }

        private void ReloadMembers()
        {
            // The previous member load is cancelled before a new source replaces it, so its token
            // is not left running.
            this.getClaimsCancellationTokenSource?.Cancel();
            this.getClaimsCancellationTokenSource = new CancellationTokenSource();
            Task.Run(this.ReloadMembersAsync, this.getClaimsCancellationTokenSource.Token);
        }

        private async Task ReloadMembersAsync()
        {
            // Reads the field when the task runs and passes that source's token on to ReadyAsync.
            await this.ReadyAsync(this.getClaimsCancellationTokenSource.Token);
        }

        private async Task ReadyAsync(CancellationToken token)
        {
            try
            {
                // If membership is not ready, members are left untouched, but the finally block
                // still clears IsInitialising.
                if (!await this.membershipService.Value.IsReadyAsync())
                {
                    return;
                }

                // Cancellation is checked only here, right after the readiness check.
                token.ThrowIfCancellationRequested();

                this.LoggedInPerson = this.membershipService.Value.Membership?.LoggedInPerson;
                // IsPreStartMember is a bound property, so it is updated on the main thread.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.UpdatePreStartMember);

                var personsCovered = this.membershipService.Value.GetPersonsCovered();

                // The member list is rebuilt on the main thread and the dispatch is awaited, so
                // IsInitialising is cleared only after the rebuild.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    this.Members.Clear();

                    foreach (var person in personsCovered)
                    {
                        this.Members.Add(person);
                    }

                    // The current selection is kept only if the new list contains an equal
                    // element. Otherwise SelectDefaultPerson chooses one, and its setter starts
                    // the claims load.
                    if (this.SelectedPerson is null || !this.Members.Contains(this.SelectedPerson))
                    {
                        this.SelectDefaultPerson();
                    }
                });
            }
            finally
            {
                this.IsInitialising = false;
            }
        }

        private void UpdatePreStartMember()
        {
            this.IsPreStartMember = this.membershipService.Value.IsPreStart;
        }

        private void InvokeOnMainThread(Action action)
        {
            // Fire-and-forget: the returned task is not awaited, so callers carry on before the
            // action has run.
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(action);
        }

        private async Task LoadClaimsAsync(bool fetchFreshClaims, CancellationToken token)
        {
            // Queued claims go into this list before sent claims, and OrderClaims then groups and
            // sorts them.
            List<BaseClaim> claims = new List<BaseClaim>();

            // The person id is read before taking the lock, so a load that waits on the lock uses
            // the person selected when it was called.
            long? personID = this.SelectedPerson?.PersonId;
            if (personID is null)
            {
                return;
            }

            using (await claimsLock.LockAsync())
            {
                try
                {
                    // A load that was superseded while waiting for the lock ends here without
                    // touching the list.
                    token.ThrowIfCancellationRequested();
                    this.IsBusy = true;
                    // The clear is queued to the main thread ahead of the later add dispatch, so
                    // the old claims are removed before the new ones appear.
                    this.InvokeOnMainThread(this.ClearClaims);

                    // Must finish before GetSentClaims starts, because GetSentClaims reads
                    // HasClaimsAuthority to decide whether to fetch at all.
                    this.HasClaimsAuthority = await this.membershipService.Value.IsInClaimsAuthorityAsync(personID.Value);

                    Task<IEnumerable<BaseClaim>> queuedClaimsTask = this.GetQueuedClaims(personID.Value);
                    Task<IEnumerable<CachedHeaderClaim>> sentClaimsTask = this.GetSentClaims(personID.Value, fetchFreshClaims, token);

                    // Both fetches run concurrently, and the awaits below read results that are
                    // already complete.
                    await Task.WhenAll(queuedClaimsTask, sentClaimsTask);
                    IEnumerable<CachedHeaderClaim>? sentClaims = await sentClaimsTask;
                    IEnumerable<BaseClaim>? queuedClaims = await queuedClaimsTask;

                    if (queuedClaims != null)
                    {
                        // A queued claim equal to any sent claim is dropped, so a claim appears
                        // once. With queued A and B, and sent B' and C, where B equals B', the
                        // list becomes A, B', C.
                        claims.AddRange(sentClaims != null
                            ? queuedClaims.Where(claim => sentClaims.All(sent => !claim.Equals(sent)))
                            : queuedClaims);
                    }

                    if (sentClaims != null)
                    {
                        claims.AddRange(sentClaims);
                    }

                    var allClaims = this.OrderClaims(claims);
                    // The adds and the empty-state update run together on the main thread after
                    // sorting.
                    this.InvokeOnMainThread(() =>
                    {
                        foreach (var claim in allClaims)
                        {
                            this.Claims.Add(claim);
                        }

                        this.IsEmpty = this.Claims.Count == 0;
                        this.UpdateEmptyState();
                    });
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(ex);
                }
                finally
                {
                    this.IsBusy = false;
                }
            }
        }

        private async Task<IEnumerable<BaseClaim>> GetQueuedClaims(long personID)
        {
            long? loggedInPersonId = this.membershipService.Value.Membership.LoggedInPersonId;
            long? membershipId = this.membershipService.Value.MembershipId;

            // Queued claims are shown only for a Pending filter, or with no filter when viewing
            // the logged-in person. A dependant with filter Invalid gets none; any person with
            // filter Pending gets them.
            if (this.StatusFilter != ClaimStatusFlags.Pending
                && (this.StatusFilter != ClaimStatusFlags.Invalid || personID != loggedInPersonId))
            {
                return Enumerable.Empty<BaseClaim>();
            }

            var queuedClaims = await this.queuedClaimsStore.Value.GetItemsAsync();

            // Narrowed to the year filter by creation date and to the current membership id, then
            // wrapped as UnSubmittedClaim.
            return queuedClaims
                .Where(x => x.DateCreated.Year == this.YearFilter && x.MembershipId == membershipId)
                .Select(qc => new UnSubmittedClaim(qc));
        }

        private async Task<IEnumerable<CachedHeaderClaim>> GetSentClaims(long personID, bool fetchFreshClaims, CancellationToken token)
        {
            List<CachedHeaderClaim>? sentClaims;
            // No sent claims without claims authority, and none for Pending, so a Pending filter
            // shows queued claims only.
            if (this.HasClaimsAuthority is false || this.StatusFilter == ClaimStatusFlags.Pending)
            {
                sentClaims = new List<CachedHeaderClaim>();
            }
            else
            {
                sentClaims = await this.claimsService.Value.GetClaimsAsync(personID, this.YearFilter, fetchFreshClaims, token);
            }

            // Checked after the fetch, so a superseded load stops before its results reach the
            // list.
            token.ThrowIfCancellationRequested();
            // The flags value is cast to the claim status enum. HasFlag keeps a claim when all of
            // its status bits are set in the filter, so a status with value zero matches any
            // filter.
            return this.StatusFilter == ClaimStatusFlags.Invalid ? sentClaims :
                sentClaims?.Where(x => ((Bravavel.Mobile.GarvaRel.Core.Networking.Models.Claim.Status)this.StatusFilter).HasFlag(x.Status));
        }

        private void ClearClaims()
        {
            // Runs before the clear, so it reflects the previous count; LoadClaimsAsync recomputes
            // both flags after adding.
            this.UpdateEmptyState();
            this.Claims.Clear();
        }

        private void UpdateEmptyState()
        {
            this.IsEmpty = this.Claims.Count == 0;
            // No message is shown for the earliest year in Years. With years Y-3 to Y, an empty
            // list for Y-3 shows nothing, while an empty list for Y-1 shows the message.
            this.ShowEmptyMessage = this.IsEmpty && this.YearFilter != this.Years.Min();
        }

        private async Task GoToClaimDetailAsync(string claimNumber)
        {
            // The claim deep link uses the logged-in person, not the selected one, and returns
            // quietly when there is none.
            var loggedInPerson = this.membershipService.Value.Membership.LoggedInPerson;
            long? personId = loggedInPerson?.PersonId;
            if (personId == null)
            {
                return;
            }

            var claim = await this.claimsService.Value.GetClaimDetailAsync(claimNumber, personId.Value, false);
            if (claim is null)
            {
                await this.ShowClaimNotLoadedAsync();
                return;
            }

            // The back stack to HealthHub under the home page is built first, then the claim
            // detail opens on top with the person's suffix.
            await this.nativeNavigationService.Value.NavigateToWithBackstackAsync(FeatureKeys.HealthHub, this.ActionsPages, null, null);
            await this.claimNavigation.Value.NavigateToClaimDetailAsync(claim, loggedInPerson.Suffix, true);
        }

        private async Task GoToUnSubmittedClaimAsync(string claimIdString)
        {
            long? personId = this.membershipService.Value.Membership.LoggedInPerson?.PersonId;
            if (personId == null)
            {
                return;
            }

            var queuedClaims = await this.queuedClaimsStore.Value.GetItemsAsync();
            // The deep-link value is parsed as the queued claim's Guid id.
            var claimId = Guid.Parse(claimIdString);
            var claim = queuedClaims.FirstOrDefault(x => x.Id == claimId);

            // When the claim is not in the queue, the user still lands on HealthHub, but nothing
            // further opens.
            if (claim == null)
            {
                await this.nativeNavigationService.Value.NavigateToWithBackstackAsync(FeatureKeys.HealthHub, this.ActionsPages, null, null);
                return;
            }

            await this.nativeNavigationService.Value.NavigateToWithBackstackAsync(FeatureKeys.HealthHub, this.ActionsPages, null, null);
            this.navigationService.Value.NavigateTo(ViewModelLocator.UnSubmittedClaimDetailViewModelNavigationPath, claim);
        }

        private async Task GoToUnSubmittedClaimAsync(BaseClaim claim)
        {
            // Re-reads the queue so the detail page gets the stored queued claim matched by Id; if
            // it is gone, nothing happens.
            var queuedClaims = await this.queuedClaimsStore.Value.GetItemsAsync();
            var queuedClaim = queuedClaims.FirstOrDefault(x => x.Id == claim.Id);

            if (queuedClaim != null)
            {
                this.navigationService.Value.NavigateTo(ViewModelLocator.UnSubmittedClaimDetailViewModelNavigationPath, queuedClaim);
            }
        }

        private void OnAuthorityUpdated(object recipient, OptionedMessage message)
        {
            // Fresh claims are forced when the message carries a Context or a Display; otherwise
            // the load uses fetchFreshClaims false.
            bool forceRefresh = message?.Context != null || message?.Display != null;

            this.GetClaimsList(forceRefresh);
        }

        private void OnRefreshRequested(object recipient, RefreshRequestedMessage message)
        {
            // Messages with ShouldRefresh false are ignored.
            if (!message.ShouldRefresh)
            {
                return;
            }

            // Cancels work and queues the reset, then reloads members, whose default selection
            // starts the claims load.
            this.RebuildClaimsList();
            this.ReloadMembers();
        }

        private void OnAuthorityChanged(object recipient, AuthorityChangedMessage message)
        {
            this.RebuildClaimsList();
        }

        private void GoBack()
        {
            this.navigationService.Value.GoBack();
        }

        private void ToggleOrder()
        {
            // Any value other than Ascending toggles to Ascending.
            this.Order = this.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
        }

        private async Task RequestNewClaimAsync()
        {
            var membership = this.membershipService.Value.Membership;
            if (membership?.Cover is null)
            {
                return;
            }

            // Hospital-only means no ancillary product and a hospital product with Reciprocal
            // cover level.
            bool isHospitalOnly = membership.Cover?.ProductDetailsForCover?.AncillaryProduct == null
                && membership.Cover?.ProductDetailsForCover?.HospitalProduct != null
                && membership.Cover?.ProductDetailsForCover?.HospitalProduct?.CoverLevel == Bravavel.Mobile.GarvaRel.Core.Networking.Models.Membership.CoverLevel.Reciprocal;

            if (isHospitalOnly)
            {
                // These members get a dialog whose clickable text runs ContactUsCommand instead of
                // starting a claim.
                this.userDialogs.Value.ShowDialogWithClickableMessage(
                    AppResources.HospitalOnlyClaimErrorTitle,
                    AppResources.HospitalOnlyClaimErrorMessage,
                    AppResources.HospitalOnlyClaimErrorOkButton,
                    AppResources.HospitalOnlyClaimErrorClickableText,
                    this.OnContactUsClicked,
                    null,
                    null);
                return;
            }

            // The selected person's id may be null here and is passed through unchanged.
            await this.savedClaimStore.Value.CheckExistingClaimAsync(this.SelectedPerson?.PersonId);
        }

        private void OnContactUsSelected()
        {
            this.navigationService.Value.NavigateTo(ViewModelLocator.HelpSupportContactUsOption);
        }

        private void OnContactUsClicked()
        {
            this.ContactUsCommand?.Execute(null);
        }

        /// <summary>
        /// Async void because it is a RelayCommand action; no task reaches a caller, so exceptions
        /// are caught and logged here.
        /// </summary>
        private async void OnClaimSelected(BaseClaim? claim)
        {
            // Taps are ignored while a claims load has IsBusy set.
            if (claim == null || this.IsBusy)
            {
                return;
            }

            // The suffix is captured before any await, so later selection changes do not affect
            // the navigation.
            var personSuffix = this.SelectedPerson.PersonSuffix;
            try
            {
                if (claim.IsUnSubmitted)
                {
                    await this.GoToUnSubmittedClaimAsync(claim);
                    return;
                }

                await this.GoToClaimDetailAsync(claim, personSuffix);
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        private async Task GoToClaimDetailAsync(BaseClaim claim, int? personSuffix)
        {
            // Takes the same lock as LoadClaimsAsync, so opening a claim waits for a running load
            // to finish.
            using (await claimsLock.LockAsync())
            {
                ClaimDetail? claimDetail;
                try
                {
                    await this.userDialogs.Value.ShowWaitAsync();
                    // Uses the selected person's id, or 0 if it has none.
                    claimDetail = await this.claimsService.Value.GetClaimDetailAsync(
                        claim.Number,
                        this.SelectedPerson.PersonId.GetValueOrDefault(),
                        false);
                }
                finally
                {
                    // The wait dialog is dismissed even if the fetch throws; the exception then
                    // reaches OnClaimSelected's catch.
                    await this.userDialogs.Value.DismissWaitAsync();
                }

                if (claimDetail is null)
                {
                    await this.ShowClaimNotLoadedAsync();
                    return;
                }

                await this.claimNavigation.Value.NavigateToClaimDetailAsync(claimDetail, personSuffix, true);
            }
        }

        /// <summary>
        /// Gets the claims.
        /// </summary>
        private void GetClaimsList(bool forceRefreshList = false)
        {
            // Cancels first, even when no person is selected, so clearing the selection also stops
            // a running load.
            this.fetchClaimsCancellationTokenSource?.Cancel();
            if (this.SelectedPerson?.PersonId is null)
            {
                return;
            }

            this.fetchClaimsCancellationTokenSource = new CancellationTokenSource();
            // Set here on the calling thread so OnClaimSelected ignores taps at once;
            // LoadClaimsAsync clears it in its finally block.
            this.IsBusy = true;
            Task.Run(
                async () =>
                {
                    try
                    {
                        // Errors that LoadClaimsAsync does not handle itself are swallowed here.
                        await this.LoadClaimsAsync(forceRefreshList, this.fetchClaimsCancellationTokenSource.Token);
                    }
                    catch (Exception)
                    {
                    }
                },
                this.fetchClaimsCancellationTokenSource.Token);
        }

        private void RefreshClaimsList()
        {
            // Forces fresh claims, unlike selection and filter changes, which pass false.
            this.GetClaimsList(true);
        }

        private void RebuildClaimsList()
        {
            // Cancels both claim and member loads, then queues the reset without waiting for it.
            this.fetchClaimsCancellationTokenSource?.Cancel();
            this.getClaimsCancellationTokenSource?.Cancel();
            this.InvokeOnMainThread(this.ResetFilters);
        }

        private void SelectDefaultPerson()
        {
            // Prefers the logged-in person and falls back to the first member. Each assignment
            // goes through the setter and starts a load; with no members, the selection stays
            // null.
            if (this.LoggedInPerson != null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault(person => person.PersonId == this.LoggedInPerson.PersonId);
            }

            if (this.SelectedPerson is null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault();
            }
        }

        /// <summary>
        /// Tells the member that a claim's details could not be loaded.
        /// </summary>
        private Task ShowClaimNotLoadedAsync()
            => this.userDialogs.Value.ShowMessage(
                AppResources.CouldntLoadClaimDescription,
                AppResources.CouldntLoadClaimTitle,
                AppResources.OkButton,
                null);

        /// <summary>
        /// Also needs claims authority; the command is re-queried when the person or authority changes.
        /// </summary>
        private bool CanFetchClaims()
            => this.SelectedPerson is not null && this.HasClaimsAuthority;

        /// <summary>
        /// Union joins three groups and drops duplicates by equality: unsubmitted claims, then
        /// ReceiptsRequested claims, then every other status, each sorted by DateSubmitted in the
        /// chosen direction. A claim that falls into more than one group keeps only its first
        /// place. Descending, with unsubmitted U and R2 newer than R1, gives U, R2, R1, then the
        /// rest.
        /// </summary>
        private IEnumerable<BaseClaim> OrderClaims(List<BaseClaim> claims) => this.Order == SortOrder.Ascending
                ? claims.Where(claim => claim.IsUnSubmitted).OrderBy(claim => claim.DateSubmitted)
                    .Union(claims.Where(claim => claim.Status == Bravavel.Mobile.GarvaRel.Core.Networking.Models.Claim.Status.ReceiptsRequested).OrderBy(claim => claim.DateSubmitted))
                    .Union(claims.Where(claim => claim.Status != Bravavel.Mobile.GarvaRel.Core.Networking.Models.Claim.Status.ReceiptsRequested).OrderBy(claim => claim.DateSubmitted))
                : claims.Where(claim => claim.IsUnSubmitted).OrderByDescending(claim => claim.DateSubmitted)
                    .Union(claims.Where(claim => claim.Status == Bravavel.Mobile.GarvaRel.Core.Networking.Models.Claim.Status.ReceiptsRequested).OrderByDescending(claim => claim.DateSubmitted))
                    .Union(claims.Where(claim => claim.Status != Bravavel.Mobile.GarvaRel.Core.Networking.Models.Claim.Status.ReceiptsRequested).OrderByDescending(claim => claim.DateSubmitted));

        private void ResetFilters()
        {
            this.Claims.Clear();
            this.Members.Clear();
            // Nulled before the filters are set, so their setters find no person and start no
            // load; the claims stay empty until a person is selected again.
            this.SelectedPerson = null;
            var thisYear = DateTime.Today;
            this.YearFilter = thisYear.Year;
            this.StatusFilter = ClaimStatusFlags.Invalid;
            this.Order = SortOrder.Descending;
        }
    }
}
