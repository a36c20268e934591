/*
 * Backs a contact screen that shows the member's phone numbers, an email address, the nearest
 * centre with its distance, and whether chat is available. The constructor subscribes to three
 * messenger messages and starts a background load. Membership-state messages restart that load,
 * centre messages replace the shown centre, and slot messages re-query chat availability. Each
 * load runs under a one-slot semaphore and waits for the session and a configured email. It then
 * sets the cover type, location flag and OSHC flag on the main thread before choosing the numbers
 * for that cover type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// Contact Us ViewModel.
    /// </summary>
    public sealed class ContactUsViewModel : ViewModelBase
    {
        /// <summary>
        /// The contact us key.
        /// </summary>
        public const string ContactUsKey = "contactus";
        private readonly Lazy<IDeviceService> phoneService;
        private readonly Lazy<IBackstackNavigationService> navigationService;
        private readonly Lazy<IAnalyticsService> monitoringService;
        private readonly Lazy<IMapNavigator> mapNavigator;
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<ILocationService> locationService;
        private readonly Lazy<INearestBranchService> nearestBranchService;
        private readonly Lazy<IMembershipSession> membershipSession;
        private readonly Lazy<IMessagingService> messagingService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        /// <summary>
        /// One-slot gate so that at most one LoadData runs at a time; a reload started while
        /// another is running waits here until the earlier one releases it.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);
        /// <summary>
        /// One-slot gate that serialises CallNumber, so quick repeated taps place calls one after
        /// another rather than overlapping.
        /// </summary>
        private readonly SemaphoreSlim callSemaphoreSlim = new SemaphoreSlim(1);
        private readonly Lazy<IMessenger> messenger;
        /// <summary>
        /// Replaced on every LoadNearestBravavelCentre call after the previous source is cancelled;
        /// OnDeactivated cancels the current one.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private string primaryNumber;
        private string googleEmailAddress;
        private string primaryOverseasNumber;
        private string healthAdviceNumber;
        private bool isOshc;
        private bool isLocatedInAustralia;
        private bool isLivePersonAlive;
        private CoverType infoType;
        private RelayCommand<Outcome> callCommand;
        private RelayCommand navigateCommand;
        private RelayCommand startMessagingCommand;
        private BravavelCentre nearestBravavelCentre;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactUsViewModel"/> class.
        /// </summary>
        /// <param name="phoneService">Device service used to place calls.</param>
        /// <param name="mapNavigator">Map navigator.</param>
        /// <param name="membershipSession">Membership session.</param>
        /// <param name="configurationService">Configuration service.</param>
        /// <param name="monitoringService">Analytics service.</param>
        /// <param name="nearestBranchService">Nearest branch service.</param>
        /// <param name="locationService">Location Service.</param>
        /// <param name="messagingService">Messaging service.</param>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="exceptionLogger">Exception logger.</param>
        /// <param name="mainThreadDispatcher">Main thread dispatcher.</param>
        /// <param name="messenger">Messenger.</param>
        public ContactUsViewModel(
            Lazy<IDeviceService> phoneService,
            Lazy<IMapNavigator> mapNavigator,
            Lazy<IMembershipSession> membershipSession,
            Lazy<IConfigurationService> configurationService,
            Lazy<IAnalyticsService> monitoringService,
            Lazy<INearestBranchService> nearestBranchService,
            Lazy<ILocationService> locationService,
            Lazy<IMessagingService> messagingService,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
        {
            this.phoneService = phoneService;
            this.mapNavigator = mapNavigator;
            this.membershipSession = membershipSession;
            this.configurationService = configurationService;
            this.monitoringService = monitoringService;
            this.nearestBranchService = nearestBranchService;
            this.locationService = locationService;
            this.messagingService = messagingService;
            this.navigationService = navigationService;
            this.exceptionLogger = exceptionLogger;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;
            // All three subscriptions are made before the first load starts, so a message that
            // arrives during that load is still handled; OnDeactivated removes them again.
            this.messenger.Value.Register<CentreHolder>(this, this.ContactInformationReadyMessageReceived);
            this.messenger.Value.Register<MembershipState>(this, this.MembershipStateReceived);
            this.messenger.Value.Register<SlotCollection>(this, this.LivePersonStatusMessage);
            // Runs in the background and returns at once, so the properties start at their
            // defaults and fill in later.
            this.LoadNearestBravavelCentre();
        }

        /// <summary>
        /// Gets the cover type of the contact info.
        /// </summary>
        public CoverType InfoType
        {
            get => this.infoType;
            private set => this.SetProperty(ref this.infoType, value);
        }

        /// <summary>
        /// Gets a value indicating whether the person is OSHC member.
        /// </summary>
        public bool IsOshc
        {
            get => this.isOshc;
            private set => this.SetProperty(ref this.isOshc, value);
        }

        /// <summary>
        /// Gets the Primary Number to call pased on contact type.
        /// </summary>
        public string PrimaryNumber
        {
            get => this.primaryNumber;
            private set => this.SetProperty(ref this.primaryNumber, value);
        }

        /// <summary>
        /// Gets the Primary Number to call from overseas based on contact type.
        /// </summary>
        public string PrimaryOverseasNumber
        {
            get => this.primaryOverseasNumber;
            private set => this.SetProperty(ref this.primaryOverseasNumber, value);
        }

        /// <summary>
        /// Gets the Health Advice Number to call based on contact type.
        /// </summary>
        public string HealthAdviceNumber
        {
            get => this.healthAdviceNumber;
            private set => this.SetProperty(ref this.healthAdviceNumber, value);
        }

        /// <summary>
        /// Gets a value indicating whether to person is located in Australia.
        /// </summary>
        public bool IsLocatedInAustralia
        {
            get => this.isLocatedInAustralia;
            private set
            {
                if (this.SetProperty(ref this.isLocatedInAustralia, value))
                {
                    // The numbers depend on this flag through the OVC keys, so any real change
                    // re-runs number selection for whatever InfoType is current at that moment;
                    // this is not awaited.
                    _ = Task.Run(this.UpdatePhoneNumbersOnMainThread);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether livePerson is alive or not.
        /// </summary>
        public bool IsLivePersonAlive
        {
            get => this.isLivePersonAlive;
            private set => this.SetProperty(ref this.isLivePersonAlive, value);
        }

        /// <summary>
        /// Gets the Nearest Bravavel Centre.
        /// </summary>
        public BravavelCentre NearestBravavelCentre
        {
            get => this.nearestBravavelCentre;
            private set
            {
                // SetProperty returns false when the new centre equals the stored one, and then no
                // notifications are raised.
                if (!this.SetProperty(ref this.nearestBravavelCentre, value))
                {
                    return;
                }

                // The distance is computed on read and has no backing field, so bindings only
                // refresh it when it is announced here.
                this.OnPropertyChanged(nameof(this.NearestBravavelCentreDistance));
                this.OnPropertyChanged(nameof(this.NearestBravavelCentre));
            }
        }

        /// <summary>
        /// Gets the Bravavel email address for Google.
        /// </summary>
        public string GoogleEmailAddress
        {
            get => this.googleEmailAddress;
            private set => this.SetProperty(ref this.googleEmailAddress, value);
        }

        /// <summary>
        /// Gets the Last Nearest Bravavel Centre Distance.
        /// </summary>
        public string NearestBravavelCentreDistance
        {
            get
            {
                var currentLocation = this.nearestBranchService.Value.LastKnownLocation;
                var nearestBravavelCentreLocation = this.NearestBravavelCentre;

                // A location outside Australia shows no distance at all, whatever the centre is.
                if (!this.locationService.Value.IsLocatedInAustralia(currentLocation))
                {
                    return string.Empty;
                }

                if (currentLocation == null || nearestBravavelCentreLocation == null)
                {
                    return string.Empty;
                }

                // The result is treated as kilometres by the formatting below.
                var distanceInKms = currentLocation.DistanceTo(
                    nearestBravavelCentreLocation.Location);

                // Under one kilometre the value is shown in metres after rounding to three
                // decimals; for example, 0.5 becomes 0.5 × 1000 = "500 m".
                if (distanceInKms < 1.0)
                {
                    return $"{Math.Round(distanceInKms, 3) * 1000} m";
                }

                // Up to and including 10 km, two decimals are kept (3.456 gives "3.46 km", 10.0
                // gives "10 km"). Beyond 10 km the value is rounded to a whole number with
                // Math.Round's default to-even rule, so 12.6 gives "13 km" and 12.5 gives "12 km".
                return distanceInKms <= 10.0
                    ? $"{Math.Round(distanceInKms, 2)} km"
                    : $"{Math.Round(distanceInKms)} km";
            }
        }

        /// <summary>
        /// Gets the Call command.
        /// </summary>
        public RelayCommand<Outcome> CallCommand => this.callCommand ??= new RelayCommand<Outcome>(this.Call);

        /// <summary>
        /// Gets the Navigate command.
        /// </summary>
        public RelayCommand NavigateCommand => this.navigateCommand ??= new RelayCommand(this.Navigate);

        /// <summary>
        /// Get the StartMessagingCommand.
        /// </summary>
        public RelayCommand StartMessagingCommand => this.startMessagingCommand ??= new RelayCommand(this.StartMessaging);

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            // Cancels a load that has not yet finished; a load that is already inside LoadData is
            // only stopped at its next token check.
            this.cancellationTokenSource?.Cancel();
            this.messenger.Value.Unregister<MembershipState>(this);
            this.messenger.Value.Unregister<CentreHolder>(this);
            this.messenger.Value.Unregister<SlotCollection>(this);
            base.OnDeactivated();
        }

        private void Navigate()
        {
            // The event is logged before the null check, so it is recorded even when there is no
            // centre to open.
            this.monitoringService.Value.LogEvent(StringTable.Text187, null);
            // Reads the centre straight from the branch service, not from NearestBravavelCentre,
            // so this can differ from the one on screen after a CentreHolder message.
            var nearestBravavelCentre = this.nearestBranchService.Value.LastFoundNearestCentre;
            if (nearestBravavelCentre == null)
            {
                return;
            }

            this.mapNavigator.Value.NavigateTo(nearestBravavelCentre.FullAddress);
        }

        private void StartMessaging()
        {
            // Navigation happens first and the analytics event is logged afterwards.
            this.navigationService.Value.NavigateTo("ContactUsChat");
            this.monitoringService.Value.LogEvent(StringTable.Text364);
        }

        private void LoadNearestBravavelCentre()
        {
            // Cancelling the previous source lets an older load that is still queued or waiting on
            // the semaphore give up instead of overwriting newer data.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            // Fire-and-forget: exceptions are handled inside the lambda, and if the token is
            // already cancelled when Task.Run schedules the work, the lambda does not run.
            _ = Task.Run(
                async () =>
                {
                    // Set only after WaitAsync succeeds, so a cancelled wait never releases a slot
                    // it did not take.
                    var acquired = false;
                    try
                    {
                        try
                        {
                            // Cancellation while waiting throws OperationCanceledException, which
                            // the first catch swallows.
                            await this.semaphoreSlim.WaitAsync(this.cancellationTokenSource.Token);
                            acquired = true;
                            // Checked again after the wait, because the token may have been
                            // cancelled while this load was queued behind another.
                            this.cancellationTokenSource.Token.ThrowIfCancellationRequested();
                            await this.LoadData();
                            this.cancellationTokenSource.Token.ThrowIfCancellationRequested();
                        }
                        catch (OperationCanceledException)
                        {
                            // Ignore these exceptions.
                        }
                        catch (Exception ex)
                        {
                            // Any other failure, including one from the session or configuration
                            // calls, is logged and the load simply ends with whatever values had
                            // already been set.
                            await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                        }
                    }
                    finally
                    {
                        // The semaphore is released whether LoadData succeeded, was cancelled or
                        // threw, so the next load is never blocked forever.
                        if (acquired)
                        {
                            this.semaphoreSlim.Release();
                        }
                    }
                },
                this.cancellationTokenSource.Token);
        }

        private async Task LoadLivePersonAvailability()
        {
            // The feature check runs off the main thread; only the property assignment is
            // marshalled to the main thread, because it raises change notifications.
            var isAlive = await this.messagingService.Value.IsFeatureOnAsync();
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.IsLivePersonAlive = isAlive);
        }

        private async Task LoadData()
        {
            // Both tasks are started before either is awaited, so the session check and the
            // configuration read run at the same time.
            var isReadyTask = this.membershipSession.Value.IsReadyAsync();
            var googleEmailTask = this.configurationService.Value.GetStringAsync(ConfigurationKeys.GoogleCorporateEmail);
            // If either task faults, the exception propagates to the catch in
            // LoadNearestBravavelCentre.
            await Task.WhenAll(isReadyTask, googleEmailTask);
            // If the session is not ready, the screen is reset to Travel with empty numbers, and
            // the steps below keep them.
            if (!await isReadyTask)
            {
                this.UpdateData();
            }

            // The centre and email are set even when the session is not ready; only the
            // member-specific values below are skipped.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
            {
                this.NearestBravavelCentre = this.nearestBranchService.Value.LastFoundNearestCentre;
                var googleEmail = await googleEmailTask;
                this.GoogleEmailAddress = googleEmail;
                if (!await isReadyTask)
                {
                    return;
                }

                var coverType = await this.membershipSession.Value.GetCoverTypeAsync();
                this.InfoType = coverType;
                // When the computed flag differs from the stored one, this setter also queues a
                // number update of its own, so numbers may be chosen twice for the same load.
                this.IsLocatedInAustralia = this.locationService.Value.IsLocatedInAustralia(this.nearestBranchService.Value.LastKnownLocation);
                this.IsOshc = this.membershipSession.Value.IsOshcMember;
                // InfoType is set above, so the numbers are chosen for the cover type that
                // was just loaded.
                this.UpdatePhoneNumbersOnMainThread();
            });
            // Availability is loaded last and whatever the session state, after the main-thread
            // work above has completed.
            await this.LoadLivePersonAvailability();
        }

        private void UpdatePhoneNumbersOnMainThread()
        {
            // The dispatcher task is not awaited, so callers return before the numbers are
            // assigned.
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.UpdatePhoneNumbers);
        }

        private async Task UpdatePhoneNumbers()
        {
            // Each branch reads its numbers from configuration; a cover type without its own case,
            // such as Travel, falls to the default branch.
            switch (this.InfoType)
            {
                case CoverType.Extras:
                case CoverType.Combined:
                    this.PrimaryNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.GoogleCorporatePhoneNumber);
                    this.PrimaryOverseasNumber = string.Empty;
                    this.HealthAdviceNumber = string.Empty;
                    break;
                case CoverType.Basic:
                case CoverType.Premium:
                    var primaryBravavelNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.BravavelDefaultPhoneNumber);
                    this.PrimaryNumber = primaryBravavelNumber;
                    var primaryBravavelOverseasNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber);
                    this.PrimaryOverseasNumber = primaryBravavelOverseasNumber;
                    // Inside Australia the health advice number comes from OvcNumber, elsewhere
                    // from OvcNumberOverseas.
                    var keyAccess = this.IsLocatedInAustralia ? ConfigurationKeys.OvcNumber : ConfigurationKeys.OvcNumberOverseas;
                    var healthAdviceNumber = await this.configurationService.Value
                        .GetStringAsync(keyAccess);

                    // Basic and Premium share the lookups above, but Basic always ends with an
                    // empty health advice number, so its third call option does nothing.
                    this.HealthAdviceNumber = this.InfoType == CoverType.Basic
                        ? string.Empty
                        : healthAdviceNumber;
                    break;
                // Hospital cover uses the OSHC-specific primary, overseas and advice-line keys,
                // none of which depend on location.
                case CoverType.Hospital:
                    var primaryBravavelOshcNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.BravavelOshcPhoneNumber);
                    this.PrimaryNumber = primaryBravavelOshcNumber;
                    var overseasBravavelOshcNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.BravavelOshcOverseasPhoneNumber);
                    this.PrimaryOverseasNumber = overseasBravavelOshcNumber;
                    var healthAdviceLineNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.OSHCAdviceLineNumber);
                    this.HealthAdviceNumber = healthAdviceLineNumber;
                    break;
                // Ancillary uses the same primary and overseas keys as the default branch, plus
                // the location-dependent OVC number.
                case CoverType.Ancillary:
                    var primaryOshcNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.BravavelDefaultPhoneNumber);
                    this.PrimaryNumber = primaryOshcNumber;
                    var overseasOshcNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber);
                    this.PrimaryOverseasNumber = overseasOshcNumber;
                    var ancillaryKeyAccess = this.IsLocatedInAustralia ? ConfigurationKeys.OvcNumber : ConfigurationKeys.OvcNumberOverseas;
                    var ancillaryHealthAdviceNumber = await this.configurationService.Value
                        .GetStringAsync(ancillaryKeyAccess);
                    this.HealthAdviceNumber = ancillaryHealthAdviceNumber;
                    break;
                default:
                    var defaultNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.BravavelDefaultPhoneNumber);
                    this.PrimaryNumber = defaultNumber;
                    var defaultOverseasNumber = await this.configurationService.Value
                        .GetStringAsync(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber);
                    this.PrimaryOverseasNumber = defaultOverseasNumber;
                    this.HealthAdviceNumber = string.Empty;
                    break;
            }

            // Raised even when the number is unchanged, so bindings on PrimaryNumber refresh after
            // every update.
            this.OnPropertyChanged(nameof(PrimaryNumber));
        }

        /// <summary>
        /// async void because the relay command takes a synchronous action; any exception thrown by
        /// CallNumber is not returned to the command.
        /// </summary>
        private async void Call(Outcome phoneType)
        {
            await this.CallNumber(phoneType);
        }

        private async Task CallNumber(Outcome phoneType)
        {
            try
            {
                // Waits for any earlier call to finish before reading the numbers, so each call
                // sees the values current when its turn comes.
                await this.callSemaphoreSlim.WaitAsync();
                var number = string.Empty;
                var eventKey = string.Empty;
                // An Outcome outside the three cases leaves the number empty, so nothing is logged
                // or dialled.
                switch (phoneType)
                {
                    case Outcome.First:
                        number = this.PrimaryNumber;
                        eventKey = StringTable.Text184;
                        break;
                    case Outcome.Second:
                        number = this.PrimaryOverseasNumber;
                        eventKey = StringTable.Text185;
                        break;
                    case Outcome.Third:
                        number = this.HealthAdviceNumber;
                        eventKey = StringTable.Text186;
                        break;
                }

                // Blank numbers, for example the empty health advice number for Basic or Travel
                // cover, skip both the analytics event and the call.
                if (!string.IsNullOrWhiteSpace(number))
                {
                    this.monitoringService.Value.LogEvent(eventKey);
                    this.phoneService.Value.MakeACall(number);
                }
            }
            finally
            {
                this.callSemaphoreSlim.Release();
            }
        }

        private void ContactInformationReadyMessageReceived(object recipient, CentreHolder message)
        {
            // The assignment runs on the main thread and is not awaited; the setter then raises
            // notifications for both the centre and its distance.
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.NearestBravavelCentre = message.Centre);
        }

        private void MembershipStateReceived(object recipient, MembershipState message)
        {
            // Only membership states with HasCompleteSuffix trigger a reload, and each reload
            // cancels the one before it.
            if (message.HasCompleteSuffix)
            {
                this.LoadNearestBravavelCentre();
            }
        }

        private async void LivePersonStatusMessage(object recipient, SlotCollection message)
        {
            // The message content is not used; it only triggers a fresh query of chat
            // availability.
            await this.LoadLivePersonAvailability();
        }

        private void UpdateData()
        {
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                // Resets everything shown on screen; this runs on the main thread and is not
                // awaited by LoadData.
                this.InfoType = CoverType.Travel;
                this.PrimaryNumber = string.Empty;
                this.PrimaryOverseasNumber = string.Empty;
                this.HealthAdviceNumber = string.Empty;
                // If the flag was true, this change also queues a number update for the current
                // InfoType.
                this.IsLocatedInAustralia = false;
                this.NearestBravavelCentre = null;
                this.IsOshc = false;
            });
        }
    }
}
