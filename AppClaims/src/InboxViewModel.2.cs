/*
 * Drives an inbox screen that lists a chosen member's statement documents, lets the user filter,
 * sort and open them, and handles deep links into the inbox. Construction subscribes to refresh
 * and authority messages and starts a background load of the member list. Once members arrive, a
 * person is selected, and that starts a cancellable background fetch of the person's documents.
 * Fetched documents are kept in a private master list. The bound InboxItems collection is rebuilt
 * from that list through the current filter and order whenever either one changes. Document loads
 * and opens share one static async lock, and each new load or open cancels the previous one
 * through a shared token source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Inbox;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// The view model for the Inbox list view.
    /// </summary>
    public sealed class InboxViewModel : ViewModelBase<InboxViewModel>, IClaimServiceSelectionView, IAccountSessionService, IActivatable, INotifyPropertyChanged
    {
        /// <summary>
        /// The navigation hive name.
        /// </summary>
        public const string NavigationHiveName = "inbox";

        /// <summary>
        /// The document type URL parameter.
        /// </summary>
        private const string DocumentTypeParameter = "docType";

        /// <summary>
        /// The document identifier url parameter.
        /// </summary>
        private const string DocumentIdParameter = "docID";

        /// <summary>
        /// The identifier url part.
        /// </summary>
        private const string IdPathPart = "/id";

        /// <summary>
        /// The latest path part.
        /// </summary>
        private const string LatestPathPart = "/latest";

        /// <summary>
        /// Static, so the lock is shared by every instance of this view model. An inbox load and a
        /// document open never run at the same time, even across instances.
        /// </summary>
        private static readonly AsyncLockProvider LockProvider = new AsyncLockProvider();

        /// <summary>
        /// Each service is wrapped in Lazy, so it is resolved on first use of Value rather than at
        /// construction.
        /// </summary>
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IInboxService> inboxService;
        private readonly Lazy<CoverDetailsService> documentPreviewService;
        private readonly Lazy<IAnalyticsTracker> analyticsService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<ISharedMessenger> messenger;
        /// <summary>
        /// Unfiltered master list of documents for the selected person. InboxItems is rebuilt from
        /// this list, so a filter or order change needs no new fetch.
        /// </summary>
        private readonly List<StatementDocument> inboxItems = new List<StatementDocument>();
        /// <summary>
        /// An initial count of 1 lets only one member refresh run at a time. RefreshMembers takes
        /// it, and UpdateMembersAsync releases it on every path.
        /// </summary>
        private readonly SemaphoreSlim memberUpdateSemaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// Single-entry back stack passed to navigation when a deep link routes into the inbox
        /// hive.
        /// </summary>
        private readonly IEnumerable<string> backstack = new List<string> { NavigationHiveName };
        /// <summary>
        /// Shared by inbox loads and document opens. Each new request cancels the current token
        /// before replacing the source, so an earlier request stops at its next cancellation check.
        /// </summary>
        private CancellationTokenSource queryCancellationTokenSource;
        private CancellationTokenSource memberRefreshCancellationTokenSource;
        private CoveredPerson loggedInPerson;
        private PersonDetails selectedPerson;
        private bool isBusy;
        private bool isEmpty;
        private bool showEmptyMessage;
        private InboxOrder order;
        private InboxFilter inboxFilter;
        private RelayCommand toggleOrderCommand;
        private RelayCommand backCommand;
        private RelayCommand refreshCommand;
        private RelayCommand<StatementDocument> inboxItemSelectedCommand;

        public InboxViewModel(
            Lazy<IExtendedDialogService> dialogService,
            Lazy<INavigationService> navigationService,
            Lazy<MembershipService> membershipService,
            Lazy<IInboxService> inboxService,
            Lazy<CoverDetailsService> documentPreviewService,
            Lazy<IAnalyticsTracker> analyticsService,
            Lazy<ILoggingService> loggingService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<ISharedMessenger> sharedMessenger)
        {
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.membershipService = membershipService;
            this.inboxService = inboxService;
            this.documentPreviewService = documentPreviewService;
            this.analyticsService = analyticsService;
            this.loggingService = loggingService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.remoteConfiguration = remoteConfiguration;
            this.messenger = sharedMessenger;
            // Handlers are registered with this instance as recipient, so OnDeactivated can
            // unregister them by recipient.
            this.messenger.Value.Register<RefreshRequestedMessage>(this, this.OnRefreshRequested);
            this.messenger.Value.Register<AuthorityChangedMessage>(this, this.OnAuthorityChanged);

            // Blocks on the member semaphore, clears state and starts the member fetch in the
            // background. The constructor returns before any members arrive.
            this.RefreshMembers();
        }

        /// <summary>
        /// Gets the back stack.
        /// </summary>
        public IEnumerable<string> BackStack => this.backstack;

        /// <summary>
        /// Gets the members.
        /// </summary>
        public ObservableCollection<PersonDetails> Members { get; } = new ObservableCollection<PersonDetails>();

        /// <summary>
        /// Gets the inbox items.
        /// </summary>
        public ObservableCollection<StatementDocument> InboxItems { get; } = new ObservableCollection<StatementDocument>();
        
        /// <summary>
        /// Gets the toggle sort order command.
        /// </summary>
        public RelayCommand ToggleOrderCommand => this.toggleOrderCommand ?? (this.toggleOrderCommand = new RelayCommand(this.ToggleOrder));

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public RelayCommand BackCommand => this.backCommand ?? (this.backCommand = new RelayCommand(this.Back));

        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        public RelayCommand RefreshCommand => this.refreshCommand ?? (this.refreshCommand = new RelayCommand(this.Refresh));

        /// <summary>
        /// Gets the inbox item selected command.
        /// </summary>
        public RelayCommand<StatementDocument> InboxItemSelectedCommand => this.inboxItemSelectedCommand ?? (this.inboxItemSelectedCommand = new RelayCommand<StatementDocument>(this.InboxItemSelected));

        /// <summary>
        /// Gets or sets the selected person.
        /// </summary>
        public PersonDetails SelectedPerson
        {
            get => this.selectedPerson;
            set
            {
                // Captured before assignment, so the first selection made from null is not logged
                // as a user change; later changes are logged.
                var previouslyNull = this.selectedPerson == null;
                if (this.SetProperty(ref this.selectedPerson, value))
                {
                    // Starts a non-forced load of the new person's documents, which cancels any
                    // load still running for the previous person.
                    this.OnPersonSelectionChanged();
                    if(!previouslyNull)
                    {
                        this.analyticsService.Value.LogEvent(AnalyticsEvents.InboxChangeUserEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the view model is busy.
        /// </summary>
        public bool IsBusy
        {
            get => this.isBusy;
            private set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the inbox is empty.
        /// </summary>
        public bool IsEmpty
        {
            get => this.isEmpty;
            private set => this.SetProperty(ref this.isEmpty, value);
        }

        /// <summary>
        /// Gets or sets the sort order.
        /// </summary>
        public InboxOrder Order
        {
            get => this.order;
            set
            {
                // Captured before assignment, so a change away from None is not logged as a sort
                // change; a change from any set order is logged.
                var previouslyUnset = this.order == InboxOrder.None;
                if (this.SetProperty(ref this.order, value))
                {
                    // Query only re-filters and re-orders the cached master list on the main
                    // thread; it does not fetch.
                    this.Query();
                    if (!previouslyUnset)
                    {
                        this.analyticsService.Value.LogEvent(AnalyticsEvents.InboxSortOrderEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the inbox filter.
        /// </summary>
        public InboxFilter InboxFilter
        {
            get => this.inboxFilter;
            set
            {
                // Captured before assignment. A change made while the filter is AllCommunications
                // is not logged, while a change from any other filter logs the new filter's name.
                var previousInboxFilter = this.inboxFilter == InboxFilter.AllCommunications;
                if (this.SetProperty(ref this.inboxFilter, value))
                {
                    this.Query();
                    if (!previousInboxFilter)
                    {
                        this.analyticsService.Value.LogEvent(AnalyticsEvents.InboxFilterEvent, new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(AnalyticsEvents.InboxDocType, value.ToString()) });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the empty message should show.
        /// </summary>
        public bool ShowEmptyMessage
        {
            get => this.showEmptyMessage;
            private set => this.SetProperty(ref this.showEmptyMessage, value);
        }

        /// <summary>
        /// Processes the given URL.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <param name="urlParameters">A dictionary of URL parameters.</param>
        /// <returns>A value indicating whether the URL was handled or not.</returns>
        public async Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> urlParameters, bool findAndOpenDocument)
        {
            var isInboxEnabled = await this.remoteConfiguration.Value.IsFeatureOnAsync(CardFeature.Flag8, true);
            // Both the remote feature flag and the AccessInbox permission must hold; otherwise the
            // URL is reported as not handled.
            if (!(isInboxEnabled && this.membershipService.Value.Permissions.HasFlag(SecurityPermissions.AccessInbox)))
            {
                return false;
            }

            // A missing key leaves its out value null, which the IsNullOrWhiteSpace checks below
            // treat as not handled.
            urlParameters.TryGetValue(InboxViewModel.DocumentTypeParameter, out var documentTypeParameter);
            urlParameters.TryGetValue(InboxViewModel.DocumentIdParameter, out var documentId);
            // Lower-cased so that "/ID" or "/Latest" still match the path constants. Any other
            // path is treated as plain inbox navigation.
            var type = url.ToLower();

            if (type == InboxViewModel.IdPathPart)
            {
                if (string.IsNullOrWhiteSpace(documentId))
                {
                    return false;
                }

                // Example: url "/id" with docID "123" opens document 123 for the logged-in person,
                // without a wait dialog.
                return await this.NavigateToInboxItemAsync(documentId);
            }

            if (type == InboxViewModel.LatestPathPart)
            {
                if (string.IsNullOrWhiteSpace(documentTypeParameter))
                {
                    return false;
                }

                return await this.NavigateToLatestForMemberAsync(documentTypeParameter);
            }

            // Every other URL navigates into the inbox hive with the inbox as back stack, and is
            // always reported as handled.
            await this.navigationService.Value.NavigateToWithBackstackAsync(InboxViewModel.NavigationHiveName, this.BackStack, url, null);
            return true;
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Cancels in-flight loads, opens and member refreshes, so their results are not
            // applied to a deactivated view.
            this.queryCancellationTokenSource?.Cancel();
            this.memberRefreshCancellationTokenSource?.Cancel();
            this.messenger.Value.Unregister<RefreshRequestedMessage>(this);
            this.messenger.Value.Unregister<AuthorityChangedMessage>(this);
            base.OnDeactivated();
        }

        private async Task OnPersonSelectionChangedAsync(bool forceRefresh, CancellationToken cancellationToken)
        {
            // A person without an id cannot be queried, so nothing is loaded and the busy state is
            // left untouched.
            if(this.SelectedPerson?.PersonId == null)
            {
                return;
            }

            // Waits for any running open or load to finish first, so two requests never write to
            // inboxItems at once.
            using (await LockProvider.LockAsync())
            {
                var isNetworkError = false;
                var succeeded = true;

                try
                {
                    // Checked again after the lock wait, because a newer selection may have
                    // cancelled this load while it was queued.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Marks busy and clears both lists on the main thread, because InboxItems is
                    // bound to the UI.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.BeginQuery);

                    this.IsEmpty = !forceRefresh || !this.InboxItems.Any();

                    // The forceRefresh flag is passed through to the service. Refresh passes true,
                    // and selection changes pass false.
                    var items = await this.inboxService.Value.GetInboxItemsAsync(this.SelectedPerson.PersonId.Value, forceRefresh, cancellationToken);

                    // A null result leaves both lists empty, so EndQuery raises the empty message.
                    if (items != null)
                    {
                        // The master list is filled first so that later filter or order changes
                        // can rebuild from it. After that, only the filtered and ordered subset is
                        // added to InboxItems.
                        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.inboxItems.AddRange(items));

                        cancellationToken.ThrowIfCancellationRequested();

                        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.AddFilteredItems(items));

                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }
                catch (OperationCanceledException)
                {
                    // If operation has been cancelled it means we are probably navigating away from the view and we should not show loading or an error as we are loading the new view.
                }
                catch (Exception exception)
                {
                    // A Refit.ApiException means the server answered; any other exception is
                    // treated as a network failure. Only ApiExceptions are logged here.
                    isNetworkError = exception is not Refit.ApiException;
                    succeeded = false;

                    if (!isNetworkError)
                    {
                        await this.loggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Runs on every path, including cancellation, so the busy flag is cleared and
                    // the empty state reflects what was loaded.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.EndQuery);
                }

                // A cancelled load keeps succeeded true, so it logs the show event rather than
                // showing an error.
                if (succeeded)
                {
                    this.analyticsService.Value.LogEvent(AnalyticsEvents.InboxShowEvent);
                }
                else
                {
                    // Still inside the lock, so a document open queued behind this load waits
                    // until the error handling returns.
                    await this.ShowErrorAsync(isNetworkError, AnalyticsEvents.InboxErrorEvent);
                }
            }
        }

        private async Task ShowErrorAsync(bool isNetworkError, string errorEventName = null)
        {
            // A network error picks the connect-to-network text; anything else gets the generic
            // error text.
            var message = isNetworkError ? AppResources.ConnectToNetwork : AppResources.GenericErrorDialogMessage;

            // The analytics event is logged only when a name is given. UpdateMembersAsync passes
            // none, so member-load failures show the dialog without logging this event.
            if (!string.IsNullOrEmpty(errorEventName))
            {
                this.analyticsService.Value.LogEvent(AnalyticsEvents.InboxErrorEvent, new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(errorEventName, message) });
            }

            await MessageDialogExtensions.ShowSomethingWentWrongAsync(this.dialogService, isNetworkError);
        }

        private void Query()
        {
            // Queued with BeginInvoke, so the Order and InboxFilter setters never wait for the
            // rebuild.
            this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(this.RefreshInboxItems);
        }

        private void RefreshInboxItems()
        {
            // Cleared first, because AddFilteredItems only appends.
            this.InboxItems.Clear();
            this.AddFilteredItems(this.inboxItems);
        }

        /// <summary>
        /// Appends and never clears. Callers clear InboxItems first, through BeginQuery or
        /// RefreshInboxItems.
        /// </summary>
        private void AddFilteredItems(IList<StatementDocument> items)
        {
            if (items == null)
            {
                return;
            }

            IEnumerable<StatementDocument> filteredItems = items;
            // Example: RateReviews keeps only RateReview documents, Other keeps everything that is
            // neither TaxStatement nor RateReview, and AllCommunications keeps all of them.
            if (this.InboxFilter != InboxFilter.AllCommunications)
            {
                if (this.InboxFilter == InboxFilter.TaxStatements)
                {
                    filteredItems = items.Where(x => x.Type == DocumentType.TaxStatement);
                }

                if (this.InboxFilter == InboxFilter.RateReviews)
                {
                    filteredItems = items.Where(x => x.Type == DocumentType.RateReview);
                }

                if (this.InboxFilter == InboxFilter.Other)
                {
                    filteredItems = items.Where(x => x.Type is not (DocumentType.TaxStatement or DocumentType.RateReview));
                }
            }

            var orderedItems = filteredItems;
            // None keeps the order the service returned. OldestFirst sorts by ReceivedDate
            // ascending, and every other order sorts it descending.
            if (this.Order != InboxOrder.None)
            {
                orderedItems = this.Order != InboxOrder.OldestFirst ? filteredItems.OrderByDescending(x => x.ReceivedDate) : filteredItems.OrderBy(x => x.ReceivedDate);
            }

            // The deferred Where and OrderBy are run once into a list, and then the items are
            // added one by one in that order.
            foreach (var item in orderedItems.ToList())
            {
                this.InboxItems.Add(item);
            }
        }

        private void Refresh()
        {
            // Reloads the current person with forceRefresh set to true.
            this.OnPersonSelectionChanged(true);
        }

        private void ToggleOrder()
        {
            // From None or NewestFirst the order becomes OldestFirst, and from OldestFirst it
            // becomes NewestFirst. The setter then re-queries.
            this.Order = this.Order == InboxOrder.OldestFirst ? InboxOrder.NewestFirst : InboxOrder.OldestFirst;
        }

        private void OnPersonSelectionChanged(bool forceRefresh = false)
        {
            if (this.SelectedPerson?.PersonId is null)
            {
                return;
            }

            // Cancel before replacing, so a load for the previously selected person stops at its
            // next cancellation check.
            this.queryCancellationTokenSource?.Cancel();
            this.queryCancellationTokenSource = new CancellationTokenSource();
            // Fire-and-forget: OnPersonSelectionChangedAsync handles its own errors, and the token
            // given to Task.Run keeps an already cancelled load from starting.
            _ = Task.Run(() => this.OnPersonSelectionChangedAsync(forceRefresh, this.queryCancellationTokenSource.Token), this.queryCancellationTokenSource.Token);
        }

        private void RefreshMembers()
        {
            // Blocks the calling thread until any earlier member refresh has released the
            // semaphore. The release happens in UpdateMembersAsync, on the background task.
            this.memberUpdateSemaphoreSlim.Wait();
            // Cancelling the previous source stops an older refresh from applying its member list
            // after this one starts.
            this.memberRefreshCancellationTokenSource?.Cancel();
            this.memberRefreshCancellationTokenSource = new CancellationTokenSource();
            // Cancels any inbox load and clears members and both item lists on the main thread, so
            // earlier data is not shown during the refetch.
            this.ResetState();
            _ = Task.Run(() => this.UpdateMembersAsync(true));
        }
        
        private async Task UpdateMembersAsync(bool showWaiting = true)
        {
            // The method returns early when there is no token source or its token is cancelled.
            // This return path skips the finally block, so the semaphore taken in RefreshMembers
            // is released here before returning.
            if (this.memberRefreshCancellationTokenSource?.IsCancellationRequested != false)
            {
                this.memberUpdateSemaphoreSlim.Release();
                return;
            }

            var succeeded = true;
            var isNetworkError = false;
            
            try
            {
                if (showWaiting)
                {
                    await this.dialogService.Value.ShowWaitAsync();
                }

                var members = await this.membershipService.Value.GetOnlineAuthPersonsListAsync();

                // Checked after the fetch, so a refresh that was replaced or deactivated meanwhile
                // discards its result.
                this.memberRefreshCancellationTokenSource.Token.ThrowIfCancellationRequested();
                this.UpdateMembers(members);
            }
            catch (OperationCanceledException)
            {
                // If operation has been cancelled it means we are probably navigating away from the view and we should not show loading or an error as we are loading the new view.
            }
            catch (Exception exception)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(exception);
                // Uses the same network-versus-server split as inbox loads, but here every
                // exception is logged first.
                isNetworkError = exception is not Refit.ApiException;
                succeeded = false;
            }
            finally
            {
                if (showWaiting)
                {
                    await this.dialogService.Value.DismissWaitAsync();
                }

                // Released on every path through the try, including cancellation, so the next
                // RefreshMembers call can proceed.
                this.memberUpdateSemaphoreSlim.Release();
            }

            // Errors are shown only in waiting mode, which RefreshMembers always requests.
            if (!succeeded && showWaiting)
            {
                await this.ShowErrorAsync(isNetworkError);
            }
        }

        private void UpdateMembers(IList<PersonDetails> members)
        {
            // Captured before switching threads. UpdateMembersMainThread and IsSelectedPerson read
            // it.
            this.loggedInPerson = this.membershipService.Value.Membership?.LoggedInPerson;
            // Not awaited, so the member list may reach the main thread after UpdateMembersAsync
            // has released the semaphore.
            _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.UpdateMembersMainThread(members));
        }

        private void UpdateMembersMainThread(IList<PersonDetails> members)
        {
            this.Members.Clear();
            // A null list from the service is replaced by a single entry built from the logged-in
            // person, so there is still someone to select.
            if (members != null)
            {
                foreach (var item in members)
                {
                    this.Members.Add(item);
                }
            }
            else
            {
                this.Members.Add(new PersonDetails
                {
                    FullName = string.Concat(this.loggedInPerson.FirstName, ResourceStrings.GetString(16186), this.loggedInPerson.LastName),
                    PersonId = this.loggedInPerson.PersonId,
                    PersonSuffix = this.loggedInPerson.Suffix,
                });
            }

            // Assigning SelectedPerson runs its setter, which starts the inbox load for that
            // person.
            this.SetSelectedPerson();
        }

        private void SetSelectedPerson()
        {
            if (this.loggedInPerson != null)
            {
                // Prefers the member whose id matches the logged-in person.
                this.SelectedPerson = this.Members.FirstOrDefault(this.IsSelectedPerson);
            }

            // Falls back to the first member. If Members is empty, SelectedPerson stays null and
            // no inbox load starts.
            if (this.SelectedPerson is null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault();
            }
        }

        private void InboxItemSelected(StatementDocument item)
        {
            if (this.SelectedPerson?.PersonId == null)
            {
                return;
            }

            // Opening a document cancels any inbox load still running and takes over the shared
            // token source.
            this.queryCancellationTokenSource?.Cancel();
            this.queryCancellationTokenSource = new CancellationTokenSource();
            _ = Task.Run(
                async () =>
                {
                    // The task is not awaited, so exceptions are swallowed here. OpenDocumentAsync
                    // reports its own failures through dialogs and analytics.
                    try
                    {
                        await this.OpenDocumentAsync(item, true, this.queryCancellationTokenSource.Token);
                    }
                    catch (Exception)
                    {
                    }
                },
                this.queryCancellationTokenSource.Token);
        }

        private async Task<bool> OpenDocumentAsync(StatementDocument item, bool showWaiting, CancellationToken cancellationToken)
        {
            // Stream.Null marks that nothing was fetched. ShowDocumentAsync treats it as a failed
            // open.
            Stream stream = Stream.Null;
            var succeeded = true;
            var cancelled = false;
            var isNetworkError = false;
            var isUnknownFileType = false;

            // Uses the same lock as inbox loads, so an open waits for a running load to finish,
            // and the reverse.
            using (await LockProvider.LockAsync())
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (showWaiting)
                    {
                        await this.dialogService.Value.ShowWaitAsync();
                    }

                    stream = await this.inboxService.Value.GetDocumentAsync(item, cancellationToken);

                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    cancelled = true;
                }
                catch (ArgumentException exception)
                {
                    // An ArgumentException from the service is treated as an unsupported file
                    // type. Succeeded stays true, and ShowDocumentAsync shows the could-not-open
                    // message.
                    await this.loggingService.Value.LogHandledExceptionAsync(exception);
                    isUnknownFileType = true;
                }
                catch (Exception exception)
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(exception);
                    // A Refit.ApiException counts as a server error; any other exception counts as
                    // a network error.
                    isNetworkError = exception is not Refit.ApiException;
                    succeeded = false;
                }
                finally
                {
                    if (showWaiting)
                    {
                        await this.dialogService.Value.DismissWaitAsync();
                    }
                }
            }

            // A cancelled open shows nothing and logs no analytics.
            if (!cancelled)
            {
                await this.ShowDocumentAsync(showWaiting, succeeded, isNetworkError, isUnknownFileType, item, stream);
            }

            // ProcessUrlAsync returns this value to say whether the deep link was handled.
            return succeeded;
        }

        private void Back()
        {
            this.navigationService.Value.GoBack();
        }

        private async Task<bool> NavigateToInboxItemAsync(string documentId)
        {
            if (string.IsNullOrEmpty(documentId))
            {
                return false;
            }

            try
            {
                // Deep links always use the logged-in person, not the member currently selected in
                // the view.
                var personId = this.membershipService.Value?.Membership?.LoggedInPerson?.PersonId;

                if (personId is null)
                {
                    return false;
                }

                // long.Parse throws for a non-numeric or out-of-range id. The general catch below
                // logs the error and the method returns false.
                var docId = long.Parse(documentId);

                // Fetched with forceRefresh set to true and no cancellation token.
                var items = await this.inboxService.Value.GetInboxItemsAsync(personId.Value, true);
                var item = items?.FirstOrDefault(i => i.Id == docId);
                this.queryCancellationTokenSource?.Cancel();
                this.queryCancellationTokenSource = new CancellationTokenSource();
                // With showWaiting false, ShowDocumentAsync shows no dialog on failure, so a
                // failed deep link just returns false.
                return await this.OpenDocumentAsync(item, false, this.queryCancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // If operation has been cancelled it means we are probably navigating away from the view and we should not show loading or an error as we are loading the new view.
            }
            catch (Exception exception)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }

            return false;
        }

        private async Task<bool> NavigateToLatestForMemberAsync(string documentTypeParameter)
        {
            var personId = this.membershipService.Value?.Membership?.LoggedInPerson?.PersonId;

            if (personId is null)
            {
                return false;
            }

            // The parameter must name a DocumentType member, or be a numeric string. This TryParse
            // overload is case-sensitive.
            if (!Enum.TryParse(documentTypeParameter, out DocumentType documentType))
            {
                return false;
            }

            var items = await this.inboxService.Value.GetInboxItemsAsync(personId.Value, true);

            // Picks the document of that type with the latest ReceivedDate. For example, docType
            // "TaxStatement" opens the most recent tax statement.
            var item = items?.Where(i => i.Type == documentType).OrderByDescending(i => i.ReceivedDate).FirstOrDefault();
            if (item is null)
            {
                return false;
            }

            this.queryCancellationTokenSource?.Cancel();
            this.queryCancellationTokenSource = new CancellationTokenSource();
            return await this.OpenDocumentAsync(item, false, this.queryCancellationTokenSource.Token);
        }

        private async Task ShowDocumentAsync(bool showWaiting, bool succeeded, bool isNetworkError, bool isUnknownFileType, StatementDocument item, Stream stream)
        {
            var docTypeAnalyticString = item.DocumentStatementDescription;
            // The file name handed to the preview is the document description with a resource
            // string appended.
            var fileName = docTypeAnalyticString + ResourceStrings.GetString(16253);

            // Success path: the stream is passed to the preview service on the main thread, and
            // the document type is logged.
            if (succeeded && stream != Stream.Null)
            {
                this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(() => this.documentPreviewService.Value.OpenPdfInPreview(stream, fileName));
                this.analyticsService.Value.LogEvent(AnalyticsEvents.InboxItemSelected, new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(AnalyticsEvents.InboxDocType, docTypeAnalyticString) });
                return;
            }

            // Every failure that left no stream deletes the document through the service, whether
            // or not a dialog follows. This includes the unknown file type case.
            if (stream is null || stream == Stream.Null)
            {
                await this.inboxService.Value.DeleteDocumentAsync(item);
            }

            // Opens from deep links stop here, without any dialog or failure event.
            if (!showWaiting)
            {
                return;
            }

            // An unknown file type gets its own could-not-open dialog and its own failure reason
            // in analytics.
            if (isUnknownFileType)
            {
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ShowCouldNotOpenAsync);
                this.analyticsService.Value.LogEvent(AnalyticsEvents.InboxItemFailure, new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(AnalyticsEvents.InboxDocType, docTypeAnalyticString), new KeyValuePair<string, string>(AnalyticsEvents.InboxDocImageFailureReason, AppResources.InboxUnknownFileTypeMessage) });
                return;
            }

            // Network errors get the no-internet title and connect text; all other failures get
            // the something-went-wrong title and description.
            var mediaType = isNetworkError ? AppResources.NoInternetConnection : AppResources.SomethingWentWrongTitle;
            var mediaDescription = isNetworkError ? AppResources.ConnectToNetwork : AppResources.SomethingWentWrongDescription;

            await ((IDialogService)this.dialogService.Value).ShowMessage(mediaDescription, mediaType);
            this.analyticsService.Value.LogEvent(AnalyticsEvents.InboxItemFailure, new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>(AnalyticsEvents.InboxDocType, docTypeAnalyticString), new KeyValuePair<string, string>(AnalyticsEvents.InboxDocImageFailureReason, mediaDescription) });
        }

        private async Task ShowCouldNotOpenAsync()
        {
            await ((IDialogService)this.dialogService.Value).ShowMessage(AppResources.CouldNotOpenFileTitle, AppResources.CouldNotOpenFileDescription, AppResources.OkButton, (Action)null);
        }

        private bool IsSelectedPerson(PersonDetails person)
        {
            // Compares ids. loggedInPerson must be non-null, and SetSelectedPerson checks this
            // before calling.
            return person.PersonId == this.loggedInPerson.PersonId;
        }

        private void OnRefreshRequested(object recipient, RefreshRequestedMessage message)
        {
            // Only messages that ask for a refresh reload the member list.
            if (!message.ShouldRefresh)
            {
                return;
            }

            this.RefreshMembers();
        }

        private void OnAuthorityChanged(object recipient, AuthorityChangedMessage message)
        {
            // Clears the view without refetching anything.
            this.ResetState();
        }

        private void ResetState()
        {
            this.queryCancellationTokenSource?.Cancel();
            // Not awaited, so the clearing runs later on the main thread.
            _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ClearState);
        }

        private void BeginQuery()
        {
            this.IsBusy = true;
            this.inboxItems.Clear();
            this.InboxItems.Clear();
            // Always true here, because both lists were just cleared.
            this.IsEmpty = !this.InboxItems.Any();
        }

        private void EndQuery()
        {
            this.IsBusy = false;
            this.IsEmpty = !this.InboxItems.Any();
            // The empty message is raised only when a load ends, not while it is running.
            this.ShowEmptyMessage = this.IsEmpty;
        }

        private void ClearState()
        {
            this.inboxItems.Clear();
            this.Members.Clear();
            this.InboxItems.Clear();
            this.IsBusy = false;
            // ShowEmptyMessage is left unchanged, so it keeps the value from the last completed
            // load.
            this.IsEmpty = true;
        }
    }
}
