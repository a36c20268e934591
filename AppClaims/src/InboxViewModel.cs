/*
 * Backs an inbox page that loads the account's members, picks one, fetches that person's statement
 * documents, and shows them filtered and ordered. It also downloads a chosen document and opens it
 * as a PDF, and answers deep links by document ID or by newest document of a type. Picking a
 * person sets SelectedPerson, which starts RefreshCollectionAsync; that method fills
 * realInboxItems with the raw fetch, and ShowItems builds the visible InboxItems from it. Filter
 * and order changes only rebuild InboxItems from realInboxItems, with no new fetch. The static
 * InboxLock keeps list refreshes and document downloads from overlapping. updateSemaphore and
 * cancellationToken govern member reloads, while refreshCancellationToken is shared by refreshes,
 * opens and deep links.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Inbox;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Refit;

namespace App.Claims
{
    /// <summary>
    /// Represents the Inbox page.
    /// </summary>
    public sealed class InboxViewModel : ValidatableModel<InboxViewModel>, IUrlHandler, IAccountActions, ISelectableMembers, INotifyPropertyChanged
    {
        /// <summary>
        /// The Inbox page.
        /// </summary>
        public const string InboxKey = "inbox";

        // Query string key to identify the document type to open.
        private const string QueryStringDocTypeKey = "docType";

        // Query string key to identify the document ID to open.
        private const string QueryStringDocIdKey = "docID";

        /// <summary>
        /// Compared with the lowercased path in ProcessUrlAsync; this path opens the document whose
        /// Id matches the docID query value.
        /// </summary>
        private const string IdPath = "/id";
        /// <summary>
        /// This path opens the newest document of the type named by the docType query value.
        /// </summary>
        private const string LatestPath = "/latest";

        /// <summary>
        /// Static, so one lock is shared by every instance. RefreshCollectionAsync and
        /// OpenInboxDocumentAsync both take it, so a list fetch and a document download run one
        /// after the other.
        /// </summary>
        private static readonly AsyncLock InboxLock = new AsyncLock();

        /// <summary>
        /// Unfiltered items from the latest fetch. StartBusyLoader and ResetInbox clear it, and it
        /// is filled through the main-thread dispatcher. ShowItems rebuilds InboxItems from it
        /// whenever the filter or order changes.
        /// </summary>
        private readonly List<StatementDocument> realInboxItems = new List<StatementDocument>();

        /// <summary>
        /// Each service is resolved on its first Value access, except the messenger, which the
        /// constructor resolves at once to register handlers.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> dialogServiceLazy;
        private readonly Lazy<IMembershipSession> membershipServiceLazy;
        private readonly Lazy<IBackstackNavigationService> navigationServiceLazy;
        private readonly Lazy<IInboxClient> documentServiceLazy;
        private readonly Lazy<IPdfViewer> fileUtilityServiceLazy;
        private readonly Lazy<IAnalyticsService> analyticsServiceLazy;
        private readonly Lazy<IExceptionLogger> errorHandlingServiceLazy;
        private readonly Lazy<IMainThreadDispatcher> mainThreadServiceLazy;
        private readonly Lazy<IConfigurationService> configurationServiceLazy;
        private readonly Lazy<IMessenger> messengerLazy;
        /// <summary>
        /// Initial count 1. ReloadMembers takes it with a blocking Wait, and ReloadPersonsAsync
        /// gives it back on both of its exit paths, so only one member reload runs at a time and a
        /// second caller blocks until the first has released.
        /// </summary>
        private readonly SemaphoreSlim updateSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Replaced, with the old source cancelled, by each list refresh, document open and deep
        /// link, so starting any of them cancels whichever of them is still running.
        /// </summary>
        private CancellationTokenSource? refreshCancellationToken;
        /// <summary>
        /// Source for the current member reload; ReloadPersonsAsync reads this field directly
        /// rather than a captured token.
        /// </summary>
        private CancellationTokenSource? cancellationToken;

        /// <summary>
        /// Set by ShowMembers from the membership session; used to build the fallback member entry
        /// and to preselect the logged-in person.
        /// </summary>
        private CoveredPerson? loggedInPerson;

        private PersonDetails? selectedPerson;

        private bool isBusy;
        private bool isEmpty;

        /// <summary>
        /// ShowItems keeps fetch order for Severity.First, sorts ascending by ReceivedDate for
        /// Severity.Second, and sorts descending for any other value.
        /// </summary>
        private Severity inboxOrder;

        /// <summary>
        /// The enum's default value applies no filter; TaxStatements, RateReviews and Other each
        /// narrow the list in ShowItems.
        /// </summary>
        private InboxFilter inboxFilter;

        private RelayCommand? toggleOrderCommand;
        private RelayCommand? backCommand;
        private RelayCommand? refreshCommand;

        /// <summary>
        /// Set only in StopBusyLoader, so the empty message follows a finished load and is not
        /// changed by ResetInbox.
        /// </summary>
        private bool showEmpty;

        private RelayCommand<StatementDocument>? inboxItemSelectedCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="InboxViewModel"/> class.
        /// </summary>
        /// <param name="dialogServiceLazy">The dialog service.</param>
        /// <param name="navigationServiceLazy">The navigation service.</param>
        /// <param name="membershipServiceLazy">The member service.</param>
        /// <param name="documentServiceLazy">The document service.</param>
        /// <param name="fileUtilityServiceLazy">The PDF viewer.</param>
        /// <param name="analyticsServiceLazy">The analytics service.</param>
        /// <param name="errorHandlingServiceLazy">The error handling service.</param>
        /// <param name="mainThreadServiceLazy">The main thread service.</param>
        /// <param name="configurationServiceLazy">The configuration service.</param>
        /// <param name="messengerLazy">The messenger.</param>
        public InboxViewModel(
            Lazy<IUserFeedbackService> dialogServiceLazy,
            Lazy<IBackstackNavigationService> navigationServiceLazy,
            Lazy<IMembershipSession> membershipServiceLazy,
            Lazy<IInboxClient> documentServiceLazy,
            Lazy<IPdfViewer> fileUtilityServiceLazy,
            Lazy<IAnalyticsService> analyticsServiceLazy,
            Lazy<IExceptionLogger> errorHandlingServiceLazy,
            Lazy<IMainThreadDispatcher> mainThreadServiceLazy,
            Lazy<IConfigurationService> configurationServiceLazy,
            Lazy<IMessenger> messengerLazy)
        {
            this.dialogServiceLazy = dialogServiceLazy;
            this.navigationServiceLazy = navigationServiceLazy;
            this.membershipServiceLazy = membershipServiceLazy;
            this.documentServiceLazy = documentServiceLazy;
            this.fileUtilityServiceLazy = fileUtilityServiceLazy;
            this.analyticsServiceLazy = analyticsServiceLazy;
            this.errorHandlingServiceLazy = errorHandlingServiceLazy;
            this.mainThreadServiceLazy = mainThreadServiceLazy;
            this.configurationServiceLazy = configurationServiceLazy;
            this.messengerLazy = messengerLazy;

            // Both registrations are removed in OnDeactivated; membership changes then stop
            // triggering reloads.
            this.messengerLazy.Value.Register<MembershipState>(this, this.OnMembershipStateChanged);
            this.messengerLazy.Value.Register<PlainWrapper>(this, this.OnClearMessage);
            // Starts the first member load at once; the semaphore is free here, so Wait does not
            // block.
            this.ReloadMembers();
        }

        /// <inheritdoc/>
        public IEnumerable<string> BackStack { get; } = new List<string> { "Home" };

        /// <summary>
        /// Gets the members.
        /// </summary>
        public ObservableCollection<PersonDetails> Members { get; } = new ObservableCollection<PersonDetails>();

        /// <summary>
        /// Gets the inbox items.
        /// </summary>
        public ObservableCollection<StatementDocument> InboxItems { get; } = new ObservableCollection<StatementDocument>();

        /// <summary>
        /// Gets the toggle order command.
        /// </summary>
        public RelayCommand ToggleOrderCommand => this.toggleOrderCommand ??= new RelayCommand(this.ExecuteToggleOrderCommand);

        /// <summary>
        /// Gets the back command.
        /// </summary>
        public RelayCommand BackCommand => this.backCommand ??= new RelayCommand(this.ExecuteBackCommand);

        /// <summary>
        /// Gets the refresh command.
        /// </summary>
        public RelayCommand RefreshCommand => this.refreshCommand ??= new RelayCommand(this.ExecuteRefreshCommand);

        /// <summary>
        /// Gets the inbox item selected command.
        /// </summary>
        public RelayCommand<StatementDocument> InboxItemSelectedCommand => this.inboxItemSelectedCommand ??= new RelayCommand<StatementDocument>(this.ExecuteInboxItemSelected);

        /// <summary>
        /// Gets or sets the selected person.
        /// </summary>
        public PersonDetails? SelectedPerson
        {
            get => this.selectedPerson;
            set
            {
                // True when no person was selected before. The event below is therefore logged
                // only when switching from one person to another, not on the first automatic
                // preselection.
                bool hadSelection = this.selectedPerson == null;
                if (this.SetProperty(ref this.selectedPerson, value))
                {
                    // Fetches the new person's documents without the wait dialog; a null person or
                    // PersonId makes UpdateCollection return without fetching.
                    this.UpdateCollection(false);
                    if (!hadSelection)
                    {
                        this.analyticsServiceLazy.Value.LogEvent(StringTable.Text379);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this view model is busy.
        /// </summary>
        public bool IsBusy
        {
            get => this.isBusy;
            private set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Gets a value indicating whether the inbox is empty.
        /// </summary>
        public bool IsEmpty
        {
            get => this.isEmpty;
            private set => this.SetProperty(ref this.isEmpty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating the order of the inbox.
        /// </summary>
        public Severity Order
        {
            get => this.inboxOrder;
            set
            {
                // Analytics is skipped when leaving Severity.First. For example, First to Second
                // is not logged, but Second to Third is.
                bool initial = this.inboxOrder == Severity.First;
                if (this.SetProperty(ref this.inboxOrder, value))
                {
                    // Re-sorts the already fetched items on the main thread; no network call is
                    // made.
                    this.RefreshFilteredItems();
                    if (!initial)
                    {
                        this.analyticsServiceLazy.Value.LogEvent(StringTable.Text377);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the current filter applied to the inbox.
        /// </summary>
        public InboxFilter InboxFilter
        {
            get => this.inboxFilter;
            set
            {
                // As with Order, a change away from AllCommunications is not logged; later changes
                // log the new filter's name.
                bool initial = this.inboxFilter == InboxFilter.AllCommunications;
                if (this.SetProperty(ref this.inboxFilter, value))
                {
                    this.RefreshFilteredItems();
                    if (!initial)
                    {
                        this.analyticsServiceLazy.Value.LogEvent(StringTable.Text378, new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>(StringTable.Text019, value.ToString()),
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the empty message should be displayed.
        /// </summary>
        public bool ShowEmptyMessage
        {
            get => this.showEmpty;
            private set => this.SetProperty(ref this.showEmpty, value);
        }

        /// <inheritdoc />
        public async Task<bool> ProcessUrlAsync(
            string path,
            IDictionary<string, string> queryStringParameters,
            bool navigationEvent)
        {
            // Returns false, leaving the URL unhandled, when the Wallet feature check fails or the
            // session lacks the AccessInbox permission.
            if (!await this.configurationServiceLazy.Value.IsFeatureOnAsync(CardFlags.Wallet, true) ||
                !this.membershipServiceLazy.Value.Permissions.HasFlag(SecurityPermissions.AccessInbox))
            {
                return false;
            }

            // TryGetValue leaves the variables null when a key is absent; the null or blank check
            // in each case then returns false.
            queryStringParameters.TryGetValue(QueryStringDocTypeKey, out string? docType);
            queryStringParameters.TryGetValue(QueryStringDocIdKey, out string? docId);

            // Lowercasing lets "/ID" or "/Latest" match. Any other path just navigates to the
            // inbox page with "Home" as back stack and reports the URL as handled.
            switch (path.ToLower())
            {
                case IdPath:
                    if (string.IsNullOrWhiteSpace(docId))
                    {
                        return false;
                    }

                    // Returns the open result, so a failed download reports the URL as unhandled.
                    return await this.DeepLinkToDocumentIdAsync(docId);
                case LatestPath:
                    if (string.IsNullOrWhiteSpace(docType))
                    {
                        return false;
                    }

                    return await this.DeepLinkToLatestDocumentAsync(docType);
                default:
                    await this.navigationServiceLazy.Value.NavigateToWithBackstackAsync(InboxKey, this.BackStack, path);
                    return true;
            }
        }

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            // Cancelling both sources stops a pending member reload and any running refresh or
            // document open before the messenger handlers are removed.
            this.cancellationToken?.Cancel();
            this.refreshCancellationToken?.Cancel();
            this.messengerLazy.Value.Unregister<MembershipState>(this);
            this.messengerLazy.Value.Unregister<PlainWrapper>(this);
            base.OnDeactivated();
        }

        /// <summary>
        /// Precondition: the caller has taken updateSemaphore, as ReloadMembers does. Every exit
        /// path releases it, the early return directly and the main path in the finally block.
        /// </summary>
        private async Task ReloadPersonsAsync(bool showWaiting = true)
        {
            // A null or cancelled source means a newer reload replaced this one, or the page was
            // deactivated. This return skips the finally block, so the semaphore is released here.
            if (this.cancellationToken == null || this.cancellationToken.IsCancellationRequested)
            {
                this.updateSemaphore.Release();
                return;
            }

            // Exceptions other than Refit's ApiException, which carries an HTTP error response,
            // are treated as connectivity problems and pick the network message.
            bool success = true;
            bool isConnectionError = false;
            try
            {
                try
                {
                    if (showWaiting)
                    {
                        await this.dialogServiceLazy.Value.ShowWaitAsync();
                    }

                    IList<PersonDetails>? members = await this.membershipServiceLazy.Value.GetOnlineAuthPersonsListAsync();
                    // Checked after the await so a reload that was cancelled while waiting on the
                    // network does not overwrite Members.
                    this.cancellationToken.Token.ThrowIfCancellationRequested();
                    this.ShowMembers(members);
                }
                catch (OperationCanceledException)
                {
                    // cancellation requested, return silently
                }
                catch (Exception ex)
                {
                    await this.errorHandlingServiceLazy.Value.LogHandledExceptionAsync(ex);
                    // Unlike RefreshCollectionAsync, every failure is logged here, both
                    // ApiException and others.
                    isConnectionError = ex is not ApiException;
                    success = false;
                }
            }
            finally
            {
                // The wait dialog is dismissed before the semaphore is released, and both happen
                // before any error dialog below.
                if (showWaiting)
                {
                    await this.dialogServiceLazy.Value.DismissWaitAsync();
                }

                this.updateSemaphore.Release();
            }

            // Cancellation leaves success true, so a superseded reload shows no error. The error
            // dialog comes after the release, so a blocked ReloadMembers call can continue while
            // it is shown.
            if (!success && showWaiting)
            {
                await this.ShowLoadErrorAsync(isConnectionError);
            }
        }

        private void ExecuteRefreshCommand()
        {
            // An explicit refresh passes true, so the fetch runs with waiting behaviour, unlike
            // the refresh started by selecting a person.
            this.UpdateCollection(true);
        }

        private void ExecuteToggleOrderCommand()
        {
            // Switches between Second (oldest first) and Third (newest first); from First or any
            // other value the first press gives Second.
            this.Order = this.Order == Severity.Second ? Severity.Third : Severity.Second;
        }

        /// <summary>
        /// Returns without fetching when no person ID is selected. Otherwise it cancels the
        /// previous refresh or document open and starts a new fetch on the thread pool; the caller
        /// does not wait for it.
        /// </summary>
        private void UpdateCollection(bool showWaiting = false)
        {
            if (this.SelectedPerson?.PersonId == null)
            {
                return;
            }

            // The source is shared with document opens and deep links, so this also cancels a
            // download in progress.
            this.refreshCancellationToken?.Cancel();
            this.refreshCancellationToken = new CancellationTokenSource();
            _ = Task.Run(async () => await this.RefreshCollectionAsync(showWaiting, this.refreshCancellationToken.Token), this.refreshCancellationToken.Token);
        }

        /// <summary>
        /// Runs under InboxLock. It clears both lists and sets busy on the main thread, fetches,
        /// appends the result to realInboxItems, then shows the filtered view. Cancellation is
        /// checked between steps so a superseded fetch does not display stale items.
        /// </summary>
        private async Task RefreshCollectionAsync(bool showWaiting, CancellationToken token)
        {
            if (this.SelectedPerson?.PersonId == null)
            {
                return;
            }

            using (await InboxLock.LockAsync())
            {
                bool isConnectionError = false;
                bool success = true;
                try
                {
                    token.ThrowIfCancellationRequested();
                    await this.mainThreadServiceLazy.Value.InvokeOnMainThreadAsync(this.StartBusyLoader);

                    // Results are not empty while waiting for updated data.
                    this.IsEmpty = !showWaiting || !this.InboxItems.Any();

                    // SelectedPerson is read again after the awaits above, so the fetch uses
                    // whoever is selected now.
                    IList<StatementDocument>? items = await this.documentServiceLazy.Value.GetInboxItemsAsync(this.SelectedPerson.PersonId.Value, showWaiting, token);
                    if (items != null)
                    {
                        // Appended on the main thread, like the clearing in StartBusyLoader, so
                        // realInboxItems is changed only by the dispatcher; after that clear it
                        // holds just this fetch.
                        await this.mainThreadServiceLazy.Value.InvokeOnMainThreadAsync(() => this.realInboxItems.AddRange(items));
                        token.ThrowIfCancellationRequested();
                        await this.mainThreadServiceLazy.Value.InvokeOnMainThreadAsync(() => this.ShowItems(items));
                        token.ThrowIfCancellationRequested();
                    }
                }
                catch (OperationCanceledException)
                {
                    // cancellation requested, return silently
                }
                catch (Exception ex)
                {
                    // Only ApiException failures are logged here; connectivity failures just pick
                    // the network message below.
                    isConnectionError = ex is not ApiException;
                    success = false;
                    if (!isConnectionError)
                    {
                        await this.errorHandlingServiceLazy.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                    }
                }
                finally
                {
                    // Runs for success, failure and cancellation alike, so the busy flag never
                    // stays set; it also refreshes IsEmpty and ShowEmptyMessage.
                    await this.mainThreadServiceLazy.Value.InvokeOnMainThreadAsync(this.StopBusyLoader);
                }

                // success stays true for cancellation and for a null result, so the load event is
                // logged in those cases too.
                if (success)
                {
                    this.analyticsServiceLazy.Value.LogEvent(StringTable.Text373);
                    return;
                }

                // Still inside the using block, so InboxLock is held until ShowLoadErrorAsync
                // returns and a queued refresh or open waits for it.
                await this.ShowLoadErrorAsync(isConnectionError, StringTable.Text374);
            }
        }

        /// <summary>
        /// Chooses the network or generic message from the flag. It logs an analytics event only
        /// when a property key is passed, with the message as that property's value, then shows the
        /// error dialog.
        /// </summary>
        private async Task ShowLoadErrorAsync(bool isConnectionError, string? eventPropertyKey = null)
        {
            string message = isConnectionError ? AppResources.ConnectToNetwork : AppResources.GenericErrorDialogMessage;
            if (!string.IsNullOrEmpty(eventPropertyKey))
            {
                this.analyticsServiceLazy.Value.LogEvent(StringTable.Text374, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(eventPropertyKey, message),
                });
            }

            await AsyncDialogExtensions.ShowGenericErrorAsync(this.dialogServiceLazy, isConnectionError);
        }

        /// <summary>
        /// Queued with BeginInvoke and not awaited, so the Order and InboxFilter setters return
        /// before the list is rebuilt.
        /// </summary>
        private void RefreshFilteredItems()
        {
            this.mainThreadServiceLazy.Value.BeginInvokeOnMainThread(this.ShowLoaderCompleted);
        }

        /// <summary>
        /// Appends to InboxItems without clearing it; callers clear first, either in
        /// ShowLoaderCompleted or in StartBusyLoader earlier in the refresh.
        /// </summary>
        private void ShowItems(IList<StatementDocument>? items)
        {
            if (items == null)
            {
                return;
            }

            IEnumerable<StatementDocument> filtered = items;
            // At most one of the three filter checks below matches; any other non-default filter
            // value leaves the list unfiltered.
            if (this.InboxFilter != default)
            {
                if (this.InboxFilter == InboxFilter.TaxStatements)
                {
                    filtered = items.Where(d => d.Type == DocumentType.TaxStatement);
                }

                if (this.InboxFilter == InboxFilter.RateReviews)
                {
                    filtered = items.Where(d => d.Type == DocumentType.RateReview);
                }

                if (this.InboxFilter == InboxFilter.Other)
                {
                    // Other keeps everything that is neither a tax statement nor a rate review, so
                    // the three filters split the list with no overlap.
                    filtered = items.Where(d => d.Type != DocumentType.TaxStatement && d.Type != DocumentType.RateReview);
                }
            }

            IEnumerable<StatementDocument> ordered = filtered;
            // For example, with items received on the 1st, 3rd and 2nd of a month, Second shows
            // 1st, 2nd, 3rd; Third shows 3rd, 2nd, 1st; First keeps 1st, 3rd, 2nd.
            if (this.Order != Severity.First)
            {
                ordered = this.Order != Severity.Second
                    ? filtered.OrderByDescending(d => d.ReceivedDate)
                    : filtered.OrderBy(d => d.ReceivedDate);
            }

            // ToList runs the filter and sort once; each Add then raises its own collection-change
            // notification.
            foreach (StatementDocument item in ordered.ToList())
            {
                this.InboxItems.Add(item);
            }
        }

        /// <summary>
        /// Blocks the calling thread until any earlier reload has released the semaphore. Waiting
        /// first means the cancellationToken field is replaced only after the earlier reload has
        /// passed its last read of that field.
        /// </summary>
        private void ReloadMembers()
        {
            this.updateSemaphore.Wait();
            this.cancellationToken?.Cancel();
            this.cancellationToken = new CancellationTokenSource();
            // Also cancels a running refresh or open and queues a reset that empties Members and
            // both item lists before the new load.
            this.ClearInbox();
            _ = Task.Run(this.LoadPersonsAsync);
        }

        private void ExecuteBackCommand()
        {
            this.navigationServiceLazy.Value.GoBack();
        }

        /// <summary>
        /// Called from a background thread. The member list is swapped on the main thread without
        /// waiting for it. When the fetch returned null, the only entry is built from the logged-in
        /// person, so that person must not be null then; for example, names "A" and "B" give
        /// FullName "A B".
        /// </summary>
        private void ShowMembers(IList<PersonDetails>? members)
        {
            this.loggedInPerson = this.membershipServiceLazy.Value.Membership?.LoggedInPerson;
            _ = this.mainThreadServiceLazy.Value.InvokeOnMainThreadAsync(() =>
            {
                this.Members.Clear();
                if (members != null)
                {
                    foreach (PersonDetails member in members)
                    {
                        this.Members.Add(member);
                    }
                }
                else
                {
                    this.Members.Add(new PersonDetails()
                    {
                        FullName = $"{this.loggedInPerson!.FirstName} {this.loggedInPerson.LastName}",
                        PersonId = this.loggedInPerson.PersonId,
                        PersonSuffix = this.loggedInPerson.Suffix,
                    });
                }

                // Runs after Members is filled, so preselection sees the new list; a selection
                // that SetProperty treats as a change starts a document fetch.
                this.PreselectMemberIfNeeded();
            });
        }

        /// <summary>
        /// Prefers the member whose PersonId matches the logged-in person, else the first member;
        /// with no members SelectedPerson ends up null. If no match exists, the first assignment
        /// sets null and the second then picks the first member.
        /// </summary>
        private void PreselectMemberIfNeeded()
        {
            if (this.loggedInPerson != null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault(this.IsLoggedInPerson);
            }

            if (this.SelectedPerson == null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault();
            }
        }

        /// <summary>
        /// Ignores taps when no person ID is selected. It cancels a running refresh, because both
        /// share InboxLock and the source, then opens the document with the wait dialog on the
        /// thread pool.
        /// </summary>
        private void ExecuteInboxItemSelected(StatementDocument item)
        {
            if (this.SelectedPerson?.PersonId == null)
            {
                return;
            }

            this.refreshCancellationToken?.Cancel();
            this.refreshCancellationToken = new CancellationTokenSource();
            _ = Task.Run(
                async () =>
                {
                    // The task is not awaited, so any exception that escapes the open, such as
                    // from a dialog or the delete call, is dropped here.
                    try
                    {
                        await this.OpenInboxDocumentAsync(item, true, this.refreshCancellationToken.Token);
                    }
                    catch (Exception)
                    {
                    }
                },
                this.refreshCancellationToken.Token);
        }

        /// <summary>
        /// Holds InboxLock only for the download, then lets HandleDocumentAsync act on the outcome.
        /// Cancellation skips handling. An ArgumentException marks an unknown file type but leaves
        /// success true, so the method returns true in that case and on cancellation.
        /// </summary>
        private async Task<bool> OpenInboxDocumentAsync(StatementDocument item, bool showWaiting, CancellationToken cancellation)
        {
            // Stream.Null means nothing was downloaded; it stays in place whenever
            // GetDocumentAsync throws.
            Stream? stream = Stream.Null;
            bool success = true;
            bool cancelled = false;
            bool isConnectionError = false;
            bool unknownFileType = false;
            using (await InboxLock.LockAsync())
            {
                try
                {
                    cancellation.ThrowIfCancellationRequested();
                    if (showWaiting)
                    {
                        await this.dialogServiceLazy.Value.ShowWaitAsync();
                    }

                    stream = await this.documentServiceLazy.Value.GetDocumentAsync(item, cancellation);
                    cancellation.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                    cancelled = true;
                }
                catch (ArgumentException ex)
                {
                    await this.errorHandlingServiceLazy.Value.LogHandledExceptionAsync(ex);
                    unknownFileType = true;
                }
                catch (Exception ex)
                {
                    await this.errorHandlingServiceLazy.Value.LogHandledExceptionAsync(ex);
                    isConnectionError = ex is not ApiException;
                    success = false;
                }
                finally
                {
                    if (showWaiting)
                    {
                        await this.dialogServiceLazy.Value.DismissWaitAsync();
                    }
                }
            }

            // A cancelled open gets no viewer, delete, message or analytics.
            if (!cancelled)
            {
                await this.HandleDocumentAsync(showWaiting, success, isConnectionError, unknownFileType, item, stream);
            }

            return success;
        }

        /// <summary>
        /// Decides the result. A successful download opens the PDF, named from the description plus
        /// ".pdf", e.g. "Statement" gives "Statement.pdf". Otherwise a missing stream leads to a
        /// delete request, and then, only when feedback is wanted, a snackbar or an error dialog,
        /// each logged to analytics.
        /// </summary>
        private async Task HandleDocumentAsync(bool showWaiting, bool success, bool isConnectionError, bool unknownFileType, StatementDocument item, Stream? stream)
        {
            string description = item.DocumentStatementDescription;
            string fileName = description + ".pdf";
            if (success && stream != Stream.Null)
            {
                // Queued on the main thread without waiting; the stream goes to the PDF viewer and
                // is not disposed here.
                this.mainThreadServiceLazy.Value.BeginInvokeOnMainThread(() => this.fileUtilityServiceLazy.Value.OpenPdfInPreview(stream, fileName));
                this.analyticsServiceLazy.Value.LogEvent(StringTable.Text375, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text019, description),
                });
                return;
            }

            // After a failed or unknown-type download the stream is still Stream.Null, so the
            // document is passed to DeleteDocumentAsync before any message.
            if (stream == null || stream == Stream.Null)
            {
                await this.documentServiceLazy.Value.DeleteDocumentAsync(item);
            }

            // Both deep-link paths pass false, so they get no snackbar, dialog or failure event;
            // they only see the returned flag.
            if (!showWaiting)
            {
                return;
            }

            if (unknownFileType)
            {
                await this.mainThreadServiceLazy.Value.InvokeOnMainThreadAsync(() => this.dialogServiceLazy.Value.ShowSnackBar(AppResources.InboxUnknownFileTypeMessage, SnackBarStyle.Default));
                this.analyticsServiceLazy.Value.LogEvent(StringTable.Text376, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text019, description),
                    new KeyValuePair<string, string>(StringTable.Text014, AppResources.InboxUnknownFileTypeMessage),
                });
                return;
            }

            // For example, a timeout outside ApiException gives the no-internet title and
            // connect-to-network message; an ApiException gives the generic title and message.
            string title = isConnectionError ? AppResources.NoInternetConnection : AppResources.GenericErrorDialogTitle;
            string message = isConnectionError ? AppResources.ConnectToNetwork : AppResources.GenericErrorDialogMessage;
            await this.dialogServiceLazy.Value.ShowMessage(message, title);
            this.analyticsServiceLazy.Value.LogEvent(StringTable.Text376, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text019, description),
                new KeyValuePair<string, string>(StringTable.Text014, message),
            });
        }

        /// <summary>
        /// Membership updates without a complete suffix are ignored; others cancel, clear and
        /// reload the members.
        /// </summary>
        private void OnMembershipStateChanged(object recipient, MembershipState message)
        {
            if (!message.HasCompleteSuffix)
            {
                return;
            }

            this.ReloadMembers();
        }

        /// <summary>
        /// Empties the page without reloading; a later membership message or a new instance is
        /// needed to repopulate it.
        /// </summary>
        private void OnClearMessage(object recipient, PlainWrapper message)
        {
            this.ClearInbox();
        }

        /// <summary>
        /// The reset is queued on the main thread and not awaited; cancelling first stops a running
        /// refresh from refilling the lists afterwards.
        /// </summary>
        private void ClearInbox()
        {
            this.refreshCancellationToken?.Cancel();
            _ = this.mainThreadServiceLazy.Value.InvokeOnMainThreadAsync(this.ResetInbox);
        }

        /// <summary>
        /// Uses the logged-in person, not SelectedPerson. A non-numeric docId makes long.Parse
        /// throw FormatException, which is logged and gives false; "42" opens the item with Id 42.
        /// </summary>
        private async Task<bool> DeepLinkToDocumentIdAsync(string docId)
        {
            if (string.IsNullOrEmpty(docId))
            {
                return false;
            }

            try
            {
                long? personId = this.membershipServiceLazy.Value?.Membership?.LoggedInPerson?.PersonId;
                if (!personId.HasValue)
                {
                    return false;
                }

                long inboxId = long.Parse(docId);
                IList<StatementDocument>? inboxItems = await this.documentServiceLazy.Value.GetInboxItemsAsync(personId.Value, true);
                StatementDocument? item = inboxItems?.FirstOrDefault(d => d.Id == inboxId);

                // Cancels any running refresh or open so this open can take InboxLock next.
                this.refreshCancellationToken?.Cancel();
                this.refreshCancellationToken = new CancellationTokenSource();
                return await this.OpenInboxDocumentAsync(item!, false, this.refreshCancellationToken.Token);
            }
            catch (OperationCanceledException)
            {
                // cancellation requested, return silently
            }
            catch (Exception ex)
            {
                await this.errorHandlingServiceLazy.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }

            return false;
        }

        /// <summary>
        /// Enum.TryParse is case-sensitive here, so "TaxStatement" parses but "taxstatement"
        /// returns false. Unlike the ID path there is no try/catch, so a failing fetch propagates
        /// to ProcessUrlAsync's caller.
        /// </summary>
        private async Task<bool> DeepLinkToLatestDocumentAsync(string docType)
        {
            long? personId = this.membershipServiceLazy.Value?.Membership?.LoggedInPerson?.PersonId;
            if (!personId.HasValue)
            {
                return false;
            }

            if (!Enum.TryParse(docType, out DocumentType documentType))
            {
                return false;
            }

            IList<StatementDocument>? inboxItems = await this.documentServiceLazy.Value.GetInboxItemsAsync(personId.Value, true);
            // Takes the newest document of the requested type by received date. Returns false when
            // there is none of that type.
            StatementDocument? item = inboxItems?.Where(d => d.Type == documentType).OrderByDescending(d => d.ReceivedDate).FirstOrDefault();
            if (item == null)
            {
                return false;
            }

            // As in the ID path, replacing the source cancels any refresh or open still running.
            this.refreshCancellationToken?.Cancel();
            this.refreshCancellationToken = new CancellationTokenSource();
            return await this.OpenInboxDocumentAsync(item!, false, this.refreshCancellationToken.Token);
        }

        /// <summary>
        /// Must run on the main thread. It clears both lists, so IsEmpty always ends up true and
        /// old items are gone while loading.
        /// </summary>
        private void StartBusyLoader()
        {
            this.IsBusy = true;

            // clear collections if waiting
            this.realInboxItems.Clear();
            this.InboxItems.Clear();
            this.IsEmpty = !this.InboxItems.Any();
        }

        /// <summary>
        /// ShowEmptyMessage copies IsEmpty only here, after a load finishes.
        /// </summary>
        private void StopBusyLoader()
        {
            this.IsBusy = false;
            this.IsEmpty = !this.InboxItems.Any();
            this.ShowEmptyMessage = this.IsEmpty;
        }

        /// <summary>
        /// Clear then rebuild, since ShowItems only appends.
        /// </summary>
        private void ShowLoaderCompleted()
        {
            this.InboxItems.Clear();
            this.ShowItems(this.realInboxItems);
        }

        /// <summary>
        /// Thread-pool entry for ReloadMembers; it always shows the wait dialog and error dialog.
        /// </summary>
        private async Task LoadPersonsAsync()
        {
            await this.ReloadPersonsAsync(true);
        }

        /// <summary>
        /// Assumes loggedInPerson is set; PreselectMemberIfNeeded checks it before passing this
        /// method to FirstOrDefault.
        /// </summary>
        private bool IsLoggedInPerson(PersonDetails person)
        {
            return person.PersonId == this.loggedInPerson!.PersonId;
        }

        /// <summary>
        /// Empties members and both item lists but leaves SelectedPerson and ShowEmptyMessage as
        /// they were.
        /// </summary>
        private void ResetInbox()
        {
            this.realInboxItems.Clear();
            this.Members.Clear();
            this.InboxItems.Clear();
            this.IsBusy = false;
            this.IsEmpty = true;
        }
    }
}
