/*
 * A view model for an extras benefits screen. It lists the people covered by the membership and,
 * for the selected person, loads extras usage on background tasks. It then fills Items with
 * benefit rows, sets the busy, empty and claims-authority flags, and picks a header banner and a
 * service-selection message kind. Construction subscribes to messenger messages and starts
 * PostUnhide. That call runs ReloadDataAsync, which rebuilds Members and may pick a default
 * person, and the SelectedPerson setter then calls LoadData and LoadExtraUsageData. Loads and the
 * command handlers share reloadSemaphore. A hide message or deactivation cancels both token
 * sources and resets the model on the main thread.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.GarvaRel.Core.Maui.Features.Member.Models;
    using Bravavel.Mobile.GarvaRel.Core.Maui.Navigation;
    using Bravavel.Mobile.GarvaRel.Core.Maui.Services;
    using Bravavel.Mobile.GarvaRel.Core.Maui.Services.Data;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.GarvaRel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;
    using Newtonsoft.Json;

    /// <summary>
    /// ViewModel for flExtras.
    /// </summary>
    public sealed class ExtrasViewModel : MessengerViewModelBase, ISelectableMembers, INotifyPropertyChanged, IClaimListViewModel
    {
        /// <summary>
        /// The extras root parameter.
        /// </summary>
        public const string RootPageKey = "extrasroot";
        /// <summary>
        /// Opened only by ShowContactUs; ShowProductSheet opens the cover PDF from the membership
        /// instead.
        /// </summary>
        private static readonly Uri ProductSheetUrl = new Uri("https://www.insurer.example/health-extras-services", UriKind.Absolute);
        /// <summary>
        /// Every dependency is wrapped in Lazy, so each service is resolved only when its Value is
        /// first read, not when the view model is built.
        /// </summary>
        private readonly Lazy<IMembershipSession> memberService;
        private readonly Lazy<IAnalyticsService> loggingService;
        private readonly Lazy<IExtrasUsageService> flextrasService;
        private readonly Lazy<IPdfViewer> pdfService;
        private readonly Lazy<IDeviceService> deviceService;
        private readonly Lazy<IStorageService> applicationSettings;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IConfigurationService> localConfiguration;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<ISavedClaimStore> savedClaimStore;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IDateFormatter> dateFormatter;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IMessenger> messenger;
        /// <summary>
        /// Turns Service2 entries and bonus limits into BenefitViewModel rows appended to Items.
        /// </summary>
        private readonly ServiceItemBuilder serviceItemBuilder;
        /// <summary>
        /// Initial count 1, so it acts as a lock. LoadExtraUsageData holds it while it changes
        /// bound UI state, and the cover-document and seen-message commands also take it, so those
        /// commands wait for a load's UI update to finish.
        /// </summary>
        private readonly SemaphoreSlim reloadSemaphore = new(1);
        /// <summary>
        /// Refreshed by each ReloadDataAsync and read by SetDefaultInsured to prefer the signed-in
        /// person.
        /// </summary>
        private PersonDetails? loggedInPerson;
        /// <summary>
        /// LoadData cancels this before replacing it, so only the newest load keeps a live token;
        /// CancelTasks also cancels it.
        /// </summary>
        private CancellationTokenSource? loadCancellationTokenSource;
        /// <summary>
        /// Replaced on each PostUnhide after the old one is cancelled; HandlePostUnhideAsync reads
        /// the token from this field when it runs.
        /// </summary>
        private CancellationTokenSource? postUnhideCancellationTokenSource;
        /// <summary>
        /// Starts true so the screen shows as loading until the first load publishes its result.
        /// </summary>
        private bool isBusy = true;
        private bool isEmpty = true;
        private PersonDetails? selectedPerson;
        /// <summary>
        /// Copied from the selected person's PersonId (0 when that id is null) and kept when
        /// SelectedPerson is later cleared; AddArgs and LaunchClaimFormAsync use it.
        /// </summary>
        private long? selectedFlextrasPersonItemId;
        private bool showCoverHasNotStartedYet;
        private DialogMessage? headerMessage;
        private bool? hasClaimsAuthority;
        /// <summary>
        /// The value CanExecuteSeen returns. Only the Sixth message path sets it to true, and a
        /// load without claims authority sets it back to false.
        /// </summary>
        private bool serviceSelectionMessageSeen;
        private ReferralKind serviceSelectionMessageType;
        private string? footerMessage;
        private readonly RelayCommand refreshDataCommand;
        private readonly RelayCommand showProductSheetCommand;
        private readonly RelayCommand showContactUsCommand;
        private readonly RelayCommand serviceSelectionMessageSeenCommand;
        private readonly RelayCommand<string> makeClaimCommand;
        private readonly RelayCommand<int> navigateToChildCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtrasViewModel"/> class.
        /// </summary>
        /// <param name="userFeedbackService">The user feedback service.</param>
        /// <param name="memberService">The membership session.</param>
        /// <param name="flextrasService">The extras usage service.</param>
        /// <param name="loggingService">The analytics service.</param>
        /// <param name="pdfService">The pdf viewer.</param>
        /// <param name="deviceService">The device service.</param>
        /// <param name="applicationSettings">The storage service.</param>
        /// <param name="exceptionLogger">The exception logger.</param>
        /// <param name="localConfiguration">The configuration service.</param>
        /// <param name="savedClaimStore">The saved claim store.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="dateFormatter">The date formatter.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="messenger">The messenger.</param>
        public ExtrasViewModel(
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IMembershipSession> memberService,
            Lazy<IExtrasUsageService> flextrasService,
            Lazy<IAnalyticsService> loggingService,
            Lazy<IPdfViewer> pdfService,
            Lazy<IDeviceService> deviceService,
            Lazy<IStorageService> applicationSettings,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IConfigurationService> localConfiguration,
            Lazy<ISavedClaimStore> savedClaimStore,
            Lazy<INavigationService> navigationService,
            Lazy<IDateFormatter> dateFormatter,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
        {
            this.memberService = memberService;
            this.flextrasService = flextrasService;
            this.loggingService = loggingService;
            this.pdfService = pdfService;
            this.deviceService = deviceService;
            this.applicationSettings = applicationSettings;
            this.exceptionLogger = exceptionLogger;
            this.localConfiguration = localConfiguration;
            this.userFeedbackService = userFeedbackService;
            this.savedClaimStore = savedClaimStore;
            this.navigationService = navigationService;
            this.dateFormatter = dateFormatter;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;

            // The commands are built after every service field is assigned. SubscribeToMessages
            // runs last because it starts a background reload that uses those services and
            // collections.
            this.serviceItemBuilder = new ServiceItemBuilder();
            this.refreshDataCommand = new RelayCommand(this.RefreshData);
            this.showProductSheetCommand = new RelayCommand(this.ShowProductSheet);
            // The seen command is enabled only through CanExecuteSeen. RelayCommand rechecks it
            // only when NotifyCanExecuteChanged is raised, which GetServiceSelectionInformation
            // does after setting the flag.
            this.serviceSelectionMessageSeenCommand = new RelayCommand(this.ServiceSelectionMessageSeen, this.CanExecuteSeen);
            this.showContactUsCommand = new RelayCommand(this.ShowContactUs);
            this.makeClaimCommand = new RelayCommand<string>(this.MakeClaim);
            this.navigateToChildCommand = new RelayCommand<int>(this.NavigateToChild);
            this.SubscribeToMessages();
        }

        /// <summary>
        /// Gets the refreshdata command.
        /// </summary>
        public RelayCommand RefreshDataCommand
        {
            get => this.refreshDataCommand;
        }

        /// <summary>
        /// Gets the show productsheet command.
        /// </summary>
        public RelayCommand ShowProductSheetCommand
        {
            get => this.showProductSheetCommand;
        }

        /// <summary>
        /// Gets the show contact us command.
        /// </summary>
        public RelayCommand ShowContactUsCommand
        {
            get => this.showContactUsCommand;
        }

        /// <summary>
        /// Gets the servicesselectionmessageseencommand.
        /// </summary>
        public RelayCommand ServiceSelectionMessageSeenCommand
        {
            get => this.serviceSelectionMessageSeenCommand;
        }

        /// <summary>
        /// Gets the make claim command.
        /// </summary>
        public RelayCommand<string> MakeClaimCommand
        {
            get => this.makeClaimCommand;
        }

        /// <summary>
        /// Gets the NavigateToChild command.
        /// </summary>
        public RelayCommand<int> NavigateToChildCommand
        {
            get => this.navigateToChildCommand;
        }

        /// <summary>
        /// Gets the list of members.
        /// </summary>
        public ObservableCollection<PersonDetails> Members { get; } = new ObservableCollection<PersonDetails>();

        /// <summary>
        /// Gets the list of items.
        /// </summary>
        public ObservableCollection<BenefitViewModel> Items { get; } = new ObservableCollection<BenefitViewModel>();

        /// <summary>
        /// Gets the header message.
        /// </summary>
        public DialogMessage? HeaderMessage
        {
            get => this.headerMessage;

            private set
            {
                this.SetProperty(ref this.headerMessage, value);
            }
        }

        /// <summary>
        /// Gets or sets the selected person.
        /// </summary>
        public PersonDetails? SelectedPerson
        {
            get
            {
                return this.selectedPerson;
            }

            set
            {
                // The previous person is captured before SetProperty so a first selection can be
                // told from a switch. An unchanged value or null returns early; ResetModel relies
                // on null to clear without starting a load. Switching from person A to person B
                // clears Items, logs an event and loads B. A first selection from null goes
                // straight to LoadData.
                var previousPerson = this.SelectedPerson;

                if (!this.SetProperty(ref this.selectedPerson, value))
                {
                    return;
                }

                if (value == null)
                {
                    return;
                }

                // A null PersonId is stored as 0 here; LoadData then sees the null id and does not
                // start a load.
                this.selectedFlextrasPersonItemId = this.SelectedPerson.PersonId.GetValueOrDefault();

                if (previousPerson != null)
                {
                    // This writes the backing field, so no change notification is raised here; the
                    // load publishes IsEmpty through the property later.
                    this.isEmpty = false;
                    this.IsBusy = false;
                    this.Items.Clear();

                    // Logs only when either person has a PersonSuffix above 0. Switching from
                    // suffix 0 to suffix 1 logs; switching from 0 to 0 does not.
                    if (previousPerson.PersonSuffix > 0 || this.SelectedPerson?.PersonSuffix > 0)
                    {
                        this.loggingService.Value.LogEvent(StringTable.Text080);
                    }
                }

                // Passes forceReload false to the usage service; the refresh command passes true
                // instead.
                this.LoadData(false);
            }
        }

        /// <summary>
        /// Gets the status of whether the user has authority to create claims against the selected person.
        /// Is null until determined.
        /// </summary>
        public bool? HasClaimsAuthority
        {
            get => this.hasClaimsAuthority;

            private set
            {
                this.SetProperty(ref this.hasClaimsAuthority, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel is busy or not.
        /// </summary>
        public bool IsBusy
        {
            get => this.isBusy;

            private set
            {
                this.SetProperty(ref this.isBusy, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the ViewModel has any data to display or not.
        /// </summary>
        public bool IsEmpty
        {
            get => this.isEmpty;

            private set
            {
                this.SetProperty(ref this.isEmpty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether we should show cover has not started yet UI state.
        /// </summary>
        public bool ShowCoverHasNotStartedYet
        {
            get => this.showCoverHasNotStartedYet;

            private set
            {
                this.SetProperty(ref this.showCoverHasNotStartedYet, value);
            }
        }

        /// <summary>
        /// Gets the Service Selection Feature.
        /// </summary>
        public ServiceSelection? ServiceSelectionFeature { get; private set; }

        /// <summary>
        /// Gets the value to determine which ServiceSelectionMessageType should be display on the Flextras list.
        /// </summary>
        public ReferralKind ServiceSelectionMessageType
        {
            get => this.serviceSelectionMessageType;

            private set
            {
                this.SetProperty(ref this.serviceSelectionMessageType, value);
            }
        }

        /// <summary>
        /// Gets the footer message.
        /// </summary>
        public string? FooterMessage
        {
            get => this.footerMessage;

            private set
            {
                this.SetProperty(ref this.footerMessage, value);
            }
        }

        /// <summary>
        /// Shows the learn more dialog of the top up bonus.
        /// </summary>
        public void ShowLearnMore()
        {
            // Runs the dialog on the thread pool without keeping the task, so the caller never
            // sees errors from the dialog.
            Task.Run(this.ShowLearnMoreDialogAsync);
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Unregistering stops membership and hide messages from starting or cancelling work
            // while inactive. CancelTasks then stops pending loads and clears the bound state
            // before the base class deactivates.
            this.messenger.Value.Unregister<MembershipState>(this);
            this.messenger.Value.Unregister<PlainWrapper>(this);
            this.CancelTasks();
            base.OnDeactivated();
        }

        private void SubscribeToMessages()
        {
            // MembershipState messages can start a reload, and PlainWrapper messages act as the
            // hide signal that cancels work. The final PostUnhide loads members as soon as the
            // instance exists.
            this.messenger.Value.Register<MembershipState>(this, this.OnMembershipStateMessage);
            this.messenger.Value.Register<PlainWrapper>(this, this.OnHideMessage);
            this.PostUnhide();
        }

        private void OnHideMessage(object recipient, PlainWrapper message)
        {
            this.CancelTasks();
        }

        private void OnMembershipStateMessage(object recipient, MembershipState message)
        {
            // Only a message reporting a complete suffix starts a reload; any other membership
            // state is ignored.
            if (!message.HasCompleteSuffix)
            {
                return;
            }

            this.PostUnhide();
        }

        private void CancelTasks()
        {
            // Both sources are cancelled but not replaced. ResetModel is sent to the main thread
            // because it touches bound collections, and the returned task is not awaited, so this
            // method returns before the reset runs.
            this.loadCancellationTokenSource?.Cancel();
            this.postUnhideCancellationTokenSource?.Cancel();
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ResetModel);
        }

        private void PostUnhide()
        {
            // Cancelling first makes an older reload stop at its next token check. The token given
            // to Task.Run only stops the task from starting if it is already cancelled.
            this.postUnhideCancellationTokenSource?.Cancel();
            this.postUnhideCancellationTokenSource = new CancellationTokenSource();

            _ = Task.Run(this.HandlePostUnhideAsync, this.postUnhideCancellationTokenSource.Token);
        }

        private async Task ReloadDataAsync(CancellationToken cancellationToken)
        {
            // If the membership session is not ready, this returns without touching Members, so
            // the existing list and selection stay as they were.
            if (!await this.memberService.Value.IsReadyAsync())
            {
                return;
            }

            // Throws OperationCanceledException after the readiness wait when a newer PostUnhide
            // or CancelTasks has cancelled; HandlePostUnhideAsync swallows it.
            cancellationToken.ThrowIfCancellationRequested();

            this.loggedInPerson = this.memberService.Value.Membership?.LoggedInPerson?.ToPersonSummary();

            var persons = this.memberService.Value.GetPersonsCovered();

            // Members is rebuilt on the main thread because it is a bound ObservableCollection. If
            // the current person is still listed (by Contains), no new load starts here. Otherwise
            // a default is chosen, and its setter starts the load.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                this.Members.Clear();

                foreach (var person in persons)
                {
                    this.Members.Add(person);
                }

                if (this.SelectedPerson == null || !this.Members.Contains(this.SelectedPerson))
                {
                    this.SetDefaultInsured();
                }
            });
        }

        private void SetDefaultInsured()
        {
            // Prefers the covered person whose PersonId matches the signed-in person, else the
            // first member. With members ids 5 and 7 and signed-in id 7, id 7 is chosen. With
            // signed-in id 9, the match is null, so id 5 is chosen. With no members nothing is
            // selected and no load runs.
            if (this.loggedInPerson != null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault(person => person.PersonId == this.loggedInPerson.PersonId);
            }

            if (this.SelectedPerson == null)
            {
                this.SelectedPerson = this.Members.FirstOrDefault();
            }
        }

        private void LoadData(bool forceReload = false)
        {
            // The running load is cancelled even when this call then returns for a missing id, so
            // clearing the selection still stops old work.
            this.loadCancellationTokenSource?.Cancel();

            if (this.SelectedPerson?.PersonId == null)
            {
                return;
            }

            this.loadCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = this.loadCancellationTokenSource.Token;

            try
            {
                // The load runs fire-and-forget. The catch only covers a synchronous throw from
                // Task.Run itself; errors inside the load are handled in LoadExtraUsageData.
                _ = Task.Run(() => this.LoadExtraUsageData(forceReload, cancellationToken), cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private async Task HandlePostUnhideAsync()
        {
            try
            {
                // Reads the token from the field at run time. Cancellation is swallowed, and any
                // other exception is logged rather than rethrown, so the discarded task does not
                // end faulted.
                await this.ReloadDataAsync(this.postUnhideCancellationTokenSource!.Token);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                await this.exceptionLogger.Value.LogHandledExceptionAsync(e);
            }
        }

        /// <summary>
        /// Three stages. First, under the semaphore, the UI is reset to a loading state on the main
        /// thread. Next, claims authority is checked; a person without authority gets an empty
        /// list. Otherwise usage is fetched and the footer, not-started state, rows and
        /// service-selection kind are set. The finally block always runs and publishes the final
        /// flags and banner unless cancelled.
        /// </summary>
        private async Task LoadExtraUsageData(bool forceReload, CancellationToken cancellationToken)
        {
            if (this.SelectedPerson?.PersonId == null)
            {
                return;
            }

            // hasAuthority stays false on every early exit, so the finally block then publishes
            // HasClaimsAuthority as false. semaphoreHeld records whether this call still owns a
            // permit.
            var hasAuthority = false;
            var semaphoreHeld = false;

            try
            {
                try
                {
                    // If cancelled while waiting, this throws before semaphoreHeld is set, so the
                    // finally block releases nothing extra.
                    await this.reloadSemaphore.WaitAsync(cancellationToken);
                    semaphoreHeld = true;

                    cancellationToken.ThrowIfCancellationRequested();

                    // The permit is released inside the dispatched action's finally. It is
                    // returned as soon as the reset has run on the main thread, even if a property
                    // setter throws.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        try
                        {
                            this.IsBusy = true;
                            this.Items.Clear();
                            this.IsEmpty = true;
                            this.HeaderMessage = null;
                            this.ShowCoverHasNotStartedYet = false;
                            this.HasClaimsAuthority = null;
                            // The footer is reset to the base renewal text here;
                            // UpdateFooterMessage may append an updated-on time later.
                            this.FooterMessage = AppResources.ExtrasRenewalDateMessage;
                        }
                        finally
                        {
                            this.reloadSemaphore.Release();
                            semaphoreHeld = false;
                        }
                    });

                    // A selection cleared meanwhile makes this check person id 0.
                    hasAuthority = await this.memberService.Value.IsInClaimsAuthorityAsync(this.SelectedPerson?.PersonId ?? 0);

                    if (!hasAuthority)
                    {
                        // Without authority, the seen flag is cleared and the rows are removed.
                        // After the return, the finally block still recomputes IsEmpty from Items
                        // and sets IsBusy false.
                        this.serviceSelectionMessageSeen = false;

                        await this.reloadSemaphore.WaitAsync(cancellationToken);
                        semaphoreHeld = true;

                        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                        {
                            try
                            {
                                this.IsBusy = false;
                                this.Items.Clear();
                                this.IsEmpty = false;
                                this.ShowCoverHasNotStartedYet = false;
                            }
                            finally
                            {
                                this.reloadSemaphore.Release();
                                semaphoreHeld = false;
                            }
                        });

                        return;
                    }

                    // Reset before fetching, so a load that exits early leaves the kind as First
                    // and the feature as null.
                    this.ServiceSelectionMessageType = ReferralKind.First;
                    this.ServiceSelectionFeature = null;

                    // The usage is requested by PersonSuffix, with 0 when the selection was
                    // cleared, and the load's token is passed through.
                    var data = await this.flextrasService.Value.GetExtrasUsageAsync(this.SelectedPerson?.PersonSuffix ?? 0, forceReload, cancellationToken);

                    cancellationToken.ThrowIfCancellationRequested();

                    // With no data or no services, nothing is added, so the finally block
                    // publishes IsEmpty true and the footer keeps the base text.
                    if (data == null || !data.Services.Any())
                    {
                        return;
                    }

                    this.UpdateFooterMessage(data.LastUpdatedOn);

                    var service = data.Services.FirstOrDefault();

                    // Only the first period of the first service is checked. If it is
                    // NotCoveredYet, the not-started state is shown and no rows are added.
                    if (service != null && service.Periods?.FirstOrDefault()?.LevelOfCover == LevelOfCoverType.NotCoveredYet)
                    {
                        await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.ShowCoverHasNotStartedYet = true);
                        return;
                    }

                    // The services are copied to a list before the rows are built on the main
                    // thread; the bonus row, if any, goes first.
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.AddServiceItems(data.Services.ToList(), data.Bonus));

                    // Complex products skip the service-selection logic, leaving the feature null
                    // and the kind First.
                    if (this.memberService.Value.IsComplexProduct.GetValueOrDefault())
                    {
                        return;
                    }

                    if (data.ServiceSelectionFeature == null)
                    {
                        return;
                    }

                    await this.GetServiceSelectionInformation(data.ServiceSelectionFeature, data.Services);

                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(e);
                }
            }
            finally
            {
                // Releases once more after the try, so a path that returns while still holding the
                // semaphore gives it back before the wait below. If the inner releases already
                // ran, nothing is released here.
                if (semaphoreHeld)
                {
                    this.reloadSemaphore.Release();
                }

                // The permit is taken again so the final banner lookup and UI publication do not
                // interleave with another load or a command.
                await this.reloadSemaphore.WaitAsync(cancellationToken);

                // The banner is chosen from the rows now in Items, so an empty list gives no
                // header.
                var header = await this.GetBonusAdsServiceItemAsync(this.Items);

                // A cancelled load only releases the permit. It publishes nothing, so it cannot
                // overwrite state from the newer load that replaced it.
                if (!cancellationToken.IsCancellationRequested)
                {
                    await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                    {
                        try
                        {
                            this.IsEmpty = !this.Items.Any();
                            this.IsBusy = false;
                            this.HeaderMessage = header;
                            this.HasClaimsAuthority = hasAuthority;
                        }
                        finally
                        {
                            // The semaphore acquired before the banner lookup is released inside
                            // the dispatched action, or below when the load was cancelled.
                            this.reloadSemaphore.Release();
                        }
                    });
                }
                else
                {
                    this.reloadSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// With a timestamp, the footer becomes the renewal text, a space, then
        /// ExtrasCacheUpdatedOn filled with the short date and short time as its two format
        /// arguments. Without one, only the renewal text is shown.
        /// </summary>
        private void UpdateFooterMessage(DateTime? lastUpdatedOn)
        {
            if (lastUpdatedOn.HasValue)
            {
                this.FooterMessage = AppResources.ExtrasRenewalDateMessage + " " + string.Format(
                    AppResources.ExtrasCacheUpdatedOn,
                    this.dateFormatter.Value.FormatDate(lastUpdatedOn.Value, DateFormat2.Short),
                    this.dateFormatter.Value.FormatTime(lastUpdatedOn.Value, TimeFormat.Short));
                return;
            }

            this.FooterMessage = AppResources.ExtrasRenewalDateMessage;
        }

        /// <summary>
        /// Each service is passed to the builder in order with Items as the target, so rows appear
        /// in the service list's order.
        /// </summary>
        private void AddServices(List<Service2> services)
        {
            foreach (var service in services)
            {
                this.serviceItemBuilder.CollectItems(service, this.Items, null, true);
            }
        }

        /// <summary>
        /// The bonus row is added before the service rows; WrapItem may return null, in which case
        /// there is no bonus row.
        /// </summary>
        private void AddServiceItems(List<Service2> services, BenefitLimit? bonus)
        {
            if (bonus != null)
            {
                var bonusItem = this.serviceItemBuilder.WrapItem(bonus);

                if (bonusItem != null)
                {
                    this.Items.Add(bonusItem);
                }
            }

            this.AddServices(services);
        }

        private async Task<DialogMessage?> GetBonusAdsServiceItemAsync(IReadOnlyCollection<BenefitViewModel>? items)
        {
            // An empty row list yields no banner without reading configuration.
            if (items != null && !items.Any())
            {
                return null;
            }

            string? banners;

            // Complex products read a different configuration key for the banner JSON.
            if (this.memberService.Value.IsComplexProduct.GetValueOrDefault())
            {
                banners = await this.localConfiguration.Value.GetStringAsync(ConfigurationKeys.FlextrasBannerMessages);
            }
            else
            {
                banners = await this.localConfiguration.Value.GetStringAsync(ConfigurationKeys.ExtrasBannerMessages);
            }

            if (string.IsNullOrEmpty(banners))
            {
                return null;
            }

            try
            {
                // The banner setting is a JSON array of NoticeContent. Malformed JSON raises
                // JsonException, which is swallowed below, so no banner is shown.
                var banner = JsonConvert.DeserializeObject<List<NoticeContent>>(banners!);

                if (banner == null)
                {
                    return null;
                }

                var currentDate = DateTime.UtcNow.Date;
                // Keeps only ads whose EndDate is strictly after today's UTC date, so an ad ending
                // at midnight today is already dropped and ads without an end date are never
                // shown.
                var bonusAds = banner.Where(b => b.EndDate.HasValue && b.EndDate.Value > currentDate).ToArray();

                if (bonusAds.Any())
                {
                    var model = this.GetBonusAdItem(bonusAds, items!);

                    if (model != null)
                    {
                        // The banner link calls OnBonusAdLinkClicked, which reuses the product
                        // sheet command.
                        return new DialogMessage(model.Title, model.Message, model.LinkText, this.OnBonusAdLinkClicked, model.AccessibilityHint);
                    }
                }
            }
            catch (JsonException)
            {
            }

            return null;
        }

        /// <summary>
        /// Searches depth-first. For each row, its own Code is checked against every ad's
        /// EntitlementIds before its children, and the first match wins. With rows X (child Y code
        /// b) and Z (code c), and ads ad1 for c and ad2 for b, ad2 is returned through Y before Z
        /// is ever reached.
        /// </summary>
        private NoticeContent? GetBonusAdItem(IList<NoticeContent>? bonusAds, IEnumerable<BenefitViewModel> items)
        {
            // Copies the rows to an array once so the emptiness check and the loop do not
            // enumerate the source twice.
            var itemArray = items as BenefitViewModel[] ?? items.ToArray();

            if (bonusAds == null || !itemArray.Any())
            {
                return null;
            }

            foreach (var item in itemArray)
            {
                var bonusAd = bonusAds.FirstOrDefault(ad => ad.EntitlementIds != null && ad.EntitlementIds.Contains(item.Data.Code));

                if (bonusAd != null)
                {
                    return bonusAd;
                }

                if (item.HasChildren)
                {
                    bonusAd = this.GetBonusAdItem(bonusAds, item.Items);
                }

                if (bonusAd != null)
                {
                    return bonusAd;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the message kind. No services or no feature gives First. Exactly 4 services with
        /// one flagged natural-therapies-removed gives Sixth, unless the stored seen flag is set,
        /// in which case the earlier First stays. Fewer than 4 gives Fourth and more than 4 gives
        /// Fifth. Otherwise it is Second if the next selection date is still ahead in local time,
        /// else Third.
        /// </summary>
        private async Task GetServiceSelectionInformation(ServiceSelection? feature, IEnumerable<Service2> services)
        {
            this.ServiceSelectionFeature = feature;

            var serviceArray = services as Service2[] ?? services.ToArray();

            if (!serviceArray.Any() || feature == null)
            {
                this.ServiceSelectionMessageType = ReferralKind.First;

                return;
            }

            // The count must be exactly 4, so 3 services with the flag fall through to Fourth.
            if (serviceArray.Any(HasNaturalTherapiesRemoved) && serviceArray.Count() == 4)
            {
                var seen = await this.applicationSettings.Value.GetBoolAsync(ApplicationSettings.ServiceSelection4NaturalTherapiesSeen);

                if (seen.GetValueOrDefault())
                {
                    return;
                }

                // Sixth is set through the dispatcher and the seen command is re-notified, so its
                // button becomes enabled once the flag is true.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.ServiceSelectionMessageType = ReferralKind.Sixth);
                this.serviceSelectionMessageSeen = true;
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.serviceSelectionMessageSeenCommand.NotifyCanExecuteChanged());
                return;
            }

            if (serviceArray.Count() < 4)
            {
                this.ServiceSelectionMessageType = ReferralKind.Fourth;
                return;
            }

            if (serviceArray.Count() > 4)
            {
                this.ServiceSelectionMessageType = ReferralKind.Fifth;
                return;
            }

            // Non-null here because the feature was assigned above and a null feature already
            // returned.
            var nextSelectionDate = this.ServiceSelectionFeature!.NextSelectionDate;

            this.ServiceSelectionMessageType = nextSelectionDate.HasValue && nextSelectionDate.Value > DateTime.Now
                ? ReferralKind.Second
                : ReferralKind.Third;
        }

        /// <summary>
        /// Checks whether the service carries a natural therapies removed message.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <returns>True if the natural therapies removed message is present.</returns>
        internal static bool HasNaturalTherapiesRemoved(Service2 service)
        {
            // A service with no active message list counts as not flagged.
            var messages = service.GetActiveMessages();

            if (messages != null)
            {
                return messages.Any(message => message.MessageType == ServiceMessageType.NaturalTherapiesRemovedGroup);
            }

            return false;
        }

        private async Task SaveServiceSelectionMessageSeenAsync()
        {
            // Waits for the shared permit, without a token, so saving does not interleave with a
            // load's UI update.
            await this.reloadSemaphore.WaitAsync();
            try
            {
                // The flag is stored only while the Sixth message is shown, so later loads with 4
                // flagged services stop showing it.
                if (this.ServiceSelectionMessageType == ReferralKind.Sixth)
                {
                    await this.applicationSettings.Value.SaveBoolAsync(ApplicationSettings.ServiceSelection4NaturalTherapiesSeen, true);
                }
            }
            finally
            {
                this.reloadSemaphore.Release();
            }
        }

        private async Task OpenCoverDocumentAsync()
        {
            await this.reloadSemaphore.WaitAsync();
            try
            {
                // A missing or relative URL fails TryCreate, and nothing is opened or reported;
                // the permit is held across the download and view.
                var url = this.memberService.Value.Membership?.Cover?.ProductDetailsForCover?.AncillaryProduct?.UrlToPdf;

                if (Uri.TryCreate(url, UriKind.Absolute, out var documentUri))
                {
                    await this.pdfService.Value.DownloadAndViewPdfAsync(documentUri, AppResources.GenericDownloadFailMessage);
                }
            }
            finally
            {
                this.reloadSemaphore.Release();
            }
        }

        private void ShowContactUs()
        {
            this.deviceService.Value.ShowWebPage(ProductSheetUrl, false);
        }

        private void MakeClaim(string? category)
        {
            // The category is sent as the value of an analytics property and may be null; the
            // claim check then runs on the main thread and is not awaited.
            this.loggingService.Value.LogEvent(StringTable.Text081, new List<KeyValuePair<string, string?>> { new (StringTable.Text082, category) });

            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.LaunchClaimFormAsync);
        }

        private void NavigateToChild(int idx)
        {
            // Indices at or beyond the row count are ignored.
            if (this.Items.Count <= idx)
            {
                return;
            }

            var item = this.Items[idx];
            // Rows whose ServiceLimitType is GenderChoice.Third do not navigate.
            if (item == null || item.ServiceLimitType == GenderChoice.Third)
            {
                return;
            }

            this.AddArgs(item);
        }

        private void AddArgs(BenefitViewModel item)
        {
            // Rows without Data and top-up bonus rows open no detail page.
            if (item.Data == null || item is TopUpBonusLimit)
            {
                return;
            }

            // Uses the stored person id first, falling back to the current selection.
            var personId = this.selectedFlextrasPersonItemId ?? this.SelectedPerson!.PersonId.GetValueOrDefault();
            var args = new BookingRequest { Service = item, ServiceName = item.ExtrasTitle, SelectedPersonId = personId };

            // Rows with children open the category page; other rows open the single-service page.
            var page = item.HasChildren ? NavigationConstants.FlextrasCategoryServicePage : NavigationConstants.FlextrasServicePage;

            this.navigationService.Value.NavigateTo(page, args);
        }

        private void RefreshData()
        {
            // Same path as a selection change, but with forceReload true passed to the usage
            // service.
            this.LoadData(true);
        }

        /// <summary>
        /// async void because RelayCommand takes a plain action, so the task is never returned to
        /// the command.
        /// </summary>
        private async void ShowProductSheet()
        {
            await this.OpenCoverDocumentAsync();
        }

        private async void ServiceSelectionMessageSeen()
        {
            await this.SaveServiceSelectionMessageSeenAsync();
        }

        private bool CanExecuteSeen()
        {
            // Reads the flag set by GetServiceSelectionInformation and cleared by loads without
            // authority.
            return this.serviceSelectionMessageSeen;
        }

        private async Task ShowLearnMoreDialogAsync()
        {
            await this.userFeedbackService.Value.ShowMessageBox(AppResources.TopUpBonusLearnMoreDialogMessage, AppResources.TopUpBonusLearnMoreDialogTitle);
        }

        private void ResetModel()
        {
            // Clears the lists and flags. Setting SelectedPerson to null last starts no load
            // because the setter returns on null. HeaderMessage, FooterMessage and IsEmpty keep
            // their values.
            this.Members.Clear();
            this.Items.Clear();
            this.HasClaimsAuthority = null;
            this.IsBusy = false;
            this.SelectedPerson = null;
        }

        private void OnBonusAdLinkClicked()
        {
            // Goes through the command so the banner link and the product sheet button share the
            // same cover-document path.
            this.ShowProductSheetCommand.Execute(null);
        }

        private async Task LaunchClaimFormAsync()
        {
            // Passes the stored person id, which is still null if no person has ever been
            // selected.
            await this.savedClaimStore.Value.CheckExistingClaimAsync(this.selectedFlextrasPersonItemId);
        }
    }
}
