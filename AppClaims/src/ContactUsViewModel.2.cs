/*
 * Backs the contact-us screen: it works out which phone numbers, nearest centre, corporate email
 * and live-chat availability to show, and turns taps into calls, map navigation or a chat launch.
 * The constructor subscribes to account-linked, refresh and chat messages and starts a background
 * initialisation. A refresh with a connection cancels the pending run and starts another, and a
 * semaphore keeps runs from overlapping. Initialisation waits for the membership service and
 * remote configuration, then sets the bound properties on the main thread, where phone numbers are
 * chosen from remote configuration by cover type and location. Deactivation cancels initialisation
 * and drops the message subscriptions.
 */
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Local.Strings;

    /// <summary>
    /// Contact us view model
    /// </summary>
    public sealed class ContactUsViewModel : DeactivatableBase
    {
        /// <summary>
        /// Page key constant
        /// </summary>
        public const string PageKey = "contactus";

        /// <summary>
        /// Allows one initialisation run at a time, so a restarted run waits for the previous one
        /// to release it before loading again.
        /// </summary>
        private readonly SemaphoreSlim initialisationLock = new (1);
        /// <summary>
        /// Serialises dialling so repeated call taps are handled one after another rather than
        /// overlapping.
        /// </summary>
        private readonly SemaphoreSlim callLock = new (1);
        /// <summary>
        /// Every dependency is held lazily, so each service is resolved only when its Value is
        /// first read.
        /// </summary>
        private readonly System.Lazy<IDeviceCapabilities> deviceCapabilities;
        private readonly System.Lazy<IMapLauncher> mapLauncher;
        private readonly System.Lazy<MembershipService> membershipService;
        private readonly System.Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<INearestCentreService> nearestCentreService;
        private readonly Lazy<LocationClassifier> locationClassifier;
        private readonly Lazy<INavigationService> navigationService;
        private readonly System.Lazy<ILoggingService> loggingService;
        private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly System.Lazy<ISharedMessenger> sharedMessenger;
        private readonly System.Lazy<IChatService> chatService;
        private readonly System.Lazy<IExtendedDialogService> dialogService;
        /// <summary>
        /// Replaced on each restart, and cancelled by both RestartInitialisation and OnDeactivated.
        /// </summary>
        private CancellationTokenSource? initialisationCancellation;
        private string? primaryNumber;
        private string? primaryOverseasNumber;
        private string? healthAdviceNumber;
        private string? googleEmailAddress;
        private bool isOshc;
        private bool isLocatedInAustralia;
        private bool isLivePersonAlive;
        private CoverType infoType;
        /// <summary>
        /// Commands are created on first access to their properties and reused afterwards.
        /// </summary>
        private RelayCommand<CallTarget>? callCommand;
        private RelayCommand? navigateCommand;
        private RelayCommand? startMessagingCommand;
        private BravavelCentre? nearestBravavelCentre;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactUsViewModel"/> class.
        /// </summary>
        /// <param name="deviceCapabilities">Injected dependency</param>
        /// <param name="mapLauncher">Injected dependency</param>
        /// <param name="membershipService">Injected dependency</param>
        /// <param name="remoteConfiguration">Injected dependency</param>
        /// <param name="analyticsTracker">Injected dependency</param>
        /// <param name="nearestCentreService">Injected dependency</param>
        /// <param name="locationClassifier">Injected dependency</param>
        /// <param name="navigationService">Injected dependency</param>
        /// <param name="loggingService">Injected dependency</param>
        /// <param name="mainThreadDispatcher">Injected dependency</param>
        /// <param name="sharedMessenger">Injected dependency</param>
        /// <param name="chatService">Injected dependency</param>
        /// <param name="dialogService">Injected dependency</param>
        public ContactUsViewModel(
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<IMapLauncher> mapLauncher,
            Lazy<MembershipService> membershipService,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<INearestCentreService> nearestCentreService,
            Lazy<LocationClassifier> locationClassifier,
            Lazy<INavigationService> navigationService,
            Lazy<ILoggingService> loggingService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<ISharedMessenger> sharedMessenger,
            Lazy<IChatService> chatService,
            Lazy<IExtendedDialogService> dialogService)
        {
            this.deviceCapabilities = deviceCapabilities;
            this.mapLauncher = mapLauncher;
            this.membershipService = membershipService;
            this.remoteConfiguration = remoteConfiguration;
            this.analyticsTracker = analyticsTracker;
            this.nearestCentreService = nearestCentreService;
            this.locationClassifier = locationClassifier;
            this.navigationService = navigationService;
            this.loggingService = loggingService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.sharedMessenger = sharedMessenger;
            this.chatService = chatService;
            this.dialogService = dialogService;

            // Subscriptions use this instance as the recipient, and OnDeactivated removes all
            // three, so a deactivated model stops reacting to these messages.
            this.sharedMessenger.Value.Register<AccountLinkedMessage>(
                this,
                OnAccountLinked);

            this.sharedMessenger.Value.Register<RefreshRequestedMessage>(
                this,
                OnRefreshRequested);

            this.sharedMessenger.Value.Register<ChatMessage>(
                this,
                OnChatMessage);

            // Initialisation runs in the background, so the constructor returns before any contact
            // details are loaded.
            this.RestartInitialisation();
        }

        /// <summary>
        /// Gets InfoType
        /// </summary>
        public CoverType InfoType
        {
            get => this.infoType;

            private set => this.SetProperty(ref this.infoType, value);
        }

        /// <summary>
        /// Gets a value indicating whether Client is on OSHC
        /// </summary>
        public bool IsOshc
        {
            get => this.isOshc;

            private set => this.SetProperty(ref this.isOshc, value);
        }

        /// <summary>
        /// Gets primary number
        /// </summary>
        public string? PrimaryNumber
        {
            get => this.primaryNumber;

            private set => this.SetProperty(ref this.primaryNumber, value);
        }

        /// <summary>
        /// Gets primary overseas number
        /// </summary>
        public string? PrimaryOverseasNumber
        {
            get => this.primaryOverseasNumber;

            private set => this.SetProperty(ref this.primaryOverseasNumber, value);
        }

        /// <summary>
        /// Gets Health advice number
        /// </summary>
        public string? HealthAdviceNumber
        {
            get => this.healthAdviceNumber;

            private set => this.SetProperty(ref this.healthAdviceNumber, value);
        }

        /// <summary>
        /// Gets a value indicating whether we are currently locate within Australia.
        /// </summary>
        public bool IsLocatedInAustralia
        {
            get => this.isLocatedInAustralia;

            private set
            {
                // Phone numbers depend on location for some cover types, so a real change of
                // location reloads them. Task.Run only queues the call, which itself posts the
                // load to the main thread.
                if (this.SetProperty(ref this.isLocatedInAustralia, value))
                {
                    _ = Task.Run(this.LoadPhoneNumbers);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether is LivePerson service alive.
        /// </summary>
        public bool IsLivePersonAlive
        {
            get => this.isLivePersonAlive;

            private set => this.SetProperty(ref this.isLivePersonAlive, value);
        }

        /// <summary>
        /// Gets Nearest Bravavel Centre
        /// </summary>
        public BravavelCentre? NearestBravavelCentre
        {
            get => this.nearestBravavelCentre;

            private set
            {
                if (!this.SetProperty(ref this.nearestBravavelCentre, value))
                {
                    return;
                }

                // The distance text is computed from this property, so bindings to it are told to
                // refresh whenever the centre changes.
                this.OnPropertyChanged(nameof(this.NearestBravavelCentreDistance));
                this.OnPropertyChanged("NearestBravavelCentreName");
            }
        }

        /// <summary>
        /// Gets Google Email Address
        /// </summary>
        public string? GoogleEmailAddress
        {
            get => this.googleEmailAddress;

            private set => this.SetProperty(ref this.googleEmailAddress, value);
        }

        /// <summary>
        /// Gets NearestBravavelCentreDistance string
        /// </summary>
        public string NearestBravavelCentreDistance
        {
            get
            {
                var lastLocation = this.nearestCentreService.Value.LastKnownLocation;
                var nearestBravavelCentre = this.NearestBravavelCentre;

                // No distance is shown unless the last known location is classified as inside
                // Australia.
                if (!this.locationClassifier.Value.IsLocatedInAustralia(lastLocation))
                {
                    return string.Empty;
                }

                // Either value may still be missing while the service is searching or after a
                // reset, giving an empty string rather than a distance.
                if (lastLocation is null || nearestBravavelCentre is null)
                {
                    return string.Empty;
                }

                // The value is treated as kilometres. Below 1 it is shown in metres, rounded to
                // the nearest metre; up to 10 it is shown with two decimals; above that as whole
                // kilometres. For example, 0.4567 becomes 457 with the metres label, 3.14159
                // becomes 3.14 and 12.6 becomes 13 with the km label. Math.Round's default
                // midpoint rule rounds 12.5 to 12.
                var distance = lastLocation.DistanceTo(nearestBravavelCentre.Location);
                if (distance < 1)
                {
                    return $"{Math.Round(distance, 3) * 1000}{SharedLabels.ResourceManager.GetString("Meters")}";
                }

                if (distance <= 10)
                {
                    return $"{Math.Round(distance, 2)}{SharedLabels.ResourceManager.GetString("Km")}";
                }

                return $"{Math.Round(distance)}{SharedLabels.ResourceManager.GetString("Km")}";
            }
        }

        /// <summary>
        /// Gets call command
        /// </summary>
        public RelayCommand<CallTarget> CallCommand
            => this.callCommand ??= new RelayCommand<CallTarget>(this.OnCallRequested);

        /// <summary>
        /// Gets navigate command
        /// </summary>
        public RelayCommand NavigateCommand
            => this.navigateCommand ??= new RelayCommand(this.OnNavigate);

        /// <summary>
        /// Gets start messaging command
        /// </summary>
        public RelayCommand StartMessagingCommand
            => this.startMessagingCommand ??= new RelayCommand(this.OnStartMessaging);

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Stops any initialisation that is still queued, waiting or running. A cancelled run
            // ends quietly through the OperationCanceledException handler in
            // RunInitialisationAsync.
            this.initialisationCancellation?.Cancel();

            this.sharedMessenger.Value.Unregister<AccountLinkedMessage>(this);
            this.sharedMessenger.Value.Unregister<ChatMessage>(this);
            this.sharedMessenger.Value.Unregister<RefreshRequestedMessage>(this);

            base.OnDeactivated();
        }

        private void OnNavigate()
        {
            // The event is logged on every tap, even when no centre is known and nothing is
            // launched.
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.NavigateToNearestCentre, null);

            // The centre comes from the service rather than from NearestBravavelCentre, so a tap
            // while the property is still empty can still navigate if the service has already
            // found one.
            var nearestBravavelCentre = this.nearestCentreService.Value.LastFoundNearestCentre;
            if (nearestBravavelCentre is null)
            {
                return;
            }

            // Navigation uses the centre's full address rather than its location.
            this.mapLauncher.Value.NavigateTo(nearestBravavelCentre.FullAddress);
        }

        private async void OnStartMessaging()
        {
            // The launch event is logged only when the chat service reports that the chat was
            // launched.
            if (await this.chatService.Value.InitialiseAndLaunchChatAsync(null))
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.LiveChatLaunched, null);
            }
        }

        private void RestartInitialisation()
        {
            // Cancelling the previous source first means a queued run that has not started is
            // skipped, and a run still waiting on the lock gives up its wait.
            this.initialisationCancellation?.Cancel();
            this.initialisationCancellation = new CancellationTokenSource();

            _ = Task.Run(
                this.RunInitialisationAsync,
                this.initialisationCancellation.Token);
        }

        private async Task RunInitialisationAsync()
        {
            var lockTaken = false;

            try
            {
                // The wait can end by cancellation before the lock is taken, which is why
                // lockTaken guards the release in finally.
                await this.initialisationLock.WaitAsync(this.initialisationCancellation?.Token ?? CancellationToken.None);
                lockTaken = true;

                (this.initialisationCancellation?.Token ?? CancellationToken.None).ThrowIfCancellationRequested();
                await this.InitialiseContactAsync();
                (this.initialisationCancellation?.Token ?? CancellationToken.None).ThrowIfCancellationRequested();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                // Any other failure, including a faulted membership or configuration task, is
                // logged and swallowed, so the background run never surfaces an exception.
                // Properties keep whatever values had been set before the failure.
                await this.loggingService.Value.LogHandledExceptionAsync(exception);
            }
            finally
            {
                if (lockTaken)
                {
                    this.initialisationLock.Release();
                }
            }
        }

        private async Task InitialiseContactAsync()
        {
            // Both requests are started before either is awaited, so they run concurrently. If
            // either faults, WhenAll throws and the whole initialisation ends in
            // RunInitialisationAsync's handler.
            var isReadyTask = this.membershipService.Value.IsReadyAsync();
            var googleEmailAddressTask = this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.GoogleCorporateEmail);

            await Task.WhenAll(isReadyTask, googleEmailAddressTask);

            // When membership is not ready, the details are reset on the main thread, but the
            // centre and email below are still filled in.
            if (!await isReadyTask)
            {
                this.ResetContactDetailsOnMainThread();
            }

            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
            {
                // The centre and email are set whatever the membership state, since neither
                // depends on the readiness result.
                this.NearestBravavelCentre = this.nearestCentreService.Value.LastFoundNearestCentre;
                this.GoogleEmailAddress = await googleEmailAddressTask;
                // An unready session keeps the reset's cover type and empty numbers.
                if (!await isReadyTask)
                {
                    return;
                }

                // InfoType must be set before IsLocatedInAustralia, because that setter may reload
                // phone numbers and the load reads InfoType.
                this.InfoType = await this.membershipService.Value.GetCoverTypeAsync();
                this.IsLocatedInAustralia = this.locationClassifier.Value.IsLocatedInAustralia(this.nearestCentreService.Value.LastKnownLocation);
                this.IsOshc = this.membershipService.Value.IsOshcMember;

                // Called explicitly because the location setter reloads numbers only when the
                // location actually changes.
                this.LoadPhoneNumbers();
            });

            // Chat availability is checked even when membership is not ready.
            await this.CheckLivePersonAsync();
        }

        private async Task CheckLivePersonAsync()
        {
            // The feature flag is fetched off the main thread, and only the property assignment is
            // marshalled to it.
            var isFeatureOn = await this.chatService.Value.IsFeatureOnAsync();

            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                this.IsLivePersonAlive = isFeatureOn;
                return isFeatureOn;
            });
        }

        private void ResetContactDetailsOnMainThread()
        {
            // The reset is queued on the main thread and not awaited.
            _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.ResetContactDetails);
        }

        private void OnRefreshRequested(object sender, RefreshRequestedMessage message)
        {
            // Only refreshes that report a connection restart loading; others are ignored.
            if (message.IsConnected)
            {
                this.RestartInitialisation();
            }
        }

        private async void OnChatMessage(object sender, ChatMessage message)
        {
            // Any chat message rechecks whether the chat feature is on, so the messaging option
            // follows the service's current state.
            await this.CheckLivePersonAsync();
        }

        private async Task DialNumberAsync(CallTarget callTarget)
        {
            try
            {
                // No cancellation token is passed, so the wait ends only once a previous dial has
                // released the lock.
                await this.callLock.WaitAsync();

                string phoneNumber;
                string actionEvent;

                switch (callTarget)
                {
                    case CallTarget.Primary:
                        phoneNumber = this.PrimaryNumber ?? string.Empty;
                        actionEvent = AnalyticsEvents.CallPrimaryNumber;
                        break;

                    case CallTarget.Overseas:
                        phoneNumber = this.PrimaryOverseasNumber ?? string.Empty;
                        actionEvent = AnalyticsEvents.CallOverseasNumber;
                        break;

                    case CallTarget.HealthAdvice:
                        phoneNumber = this.HealthAdviceNumber ?? string.Empty;
                        actionEvent = AnalyticsEvents.CallHealthAdviceNumber;
                        break;

                    default:
                        phoneNumber = string.Empty;
                        actionEvent = string.Empty;
                        break;
                }

                // An unknown target, or a missing or blank configured number, makes the tap a
                // no-op: nothing is logged and no call is placed. For example, Overseas for a
                // corporate member dials nothing, because that cover leaves the overseas number
                // empty.
                if (!string.IsNullOrWhiteSpace(phoneNumber))
                {
                    this.analyticsTracker.Value.LogEvent(actionEvent, null);
                    this.deviceCapabilities.Value.MakeACall(phoneNumber);
                }
            }
            finally
            {
                this.callLock.Release();
            }
        }

        private void LoadPhoneNumbers()
        {
            // The load runs on the main thread so the number properties change there, and its
            // completion is not awaited.
            _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.LoadPhoneNumbersAsync);
        }

        private void ResetContactDetails()
        {
            // Restores the state of a member with no known cover, clearing the numbers, location
            // flag and nearest centre.
            this.InfoType = CoverType.Unknown;
            this.PrimaryNumber = string.Empty;
            this.PrimaryOverseasNumber = string.Empty;
            this.HealthAdviceNumber = string.Empty;
            this.IsLocatedInAustralia = false;
            this.NearestBravavelCentre = null;
            this.IsOshc = false;
        }

        private async Task LoadPhoneNumbersAsync()
        {
            // Numbers come from remote configuration keyed by cover type. Each branch sets all
            // three properties, using an empty string for any number that cover does not offer.
            switch (this.InfoType)
            {
                case CoverType.Corporate:
                case CoverType.CorporateFamily:
                    this.PrimaryNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.GoogleCorporatePhoneNumber);
                    this.PrimaryOverseasNumber = string.Empty;
                    this.HealthAdviceNumber = string.Empty;
                    break;

                case CoverType.ExtrasOnly:
                case CoverType.HospitalAndExtras:
                    this.PrimaryNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultPhoneNumber);

                    this.PrimaryOverseasNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber);

                    // Inside Australia the health advice line is the default number; outside it is
                    // the OSHC number. For example, a HospitalAndExtras member abroad gets the
                    // OSHC number. It is fetched for ExtrasOnly too but then blanked below.
                    var healthAdviceNumber = await this.remoteConfiguration.Value.GetStringAsync(
                        this.IsLocatedInAustralia
                        ? ConfigurationKeys.BravavelDefaultPhoneNumber
                        : ConfigurationKeys.BravavelOshcPhoneNumber);

                    this.HealthAdviceNumber = this.InfoType == CoverType.ExtrasOnly
                        ? string.Empty
                        : healthAdviceNumber;

                    break;

                case CoverType.Oshc:
                    this.PrimaryNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelOshcPhoneNumber);

                    this.PrimaryOverseasNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelOshcOverseasPhoneNumber);
                    this.HealthAdviceNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.OSHCAdviceLineNumber);
                    break;

                case CoverType.Ovhc:
                    this.PrimaryNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultPhoneNumber);

                    this.PrimaryOverseasNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber);
                    // Same location rule as the extras covers, but here the result is always kept.
                    this.HealthAdviceNumber = await this.remoteConfiguration.Value.GetStringAsync(
                        this.IsLocatedInAustralia
                        ? ConfigurationKeys.BravavelDefaultPhoneNumber
                        : ConfigurationKeys.BravavelOshcPhoneNumber);
                    break;

                // Unknown and any other cover get the default numbers with no health advice line.
                default:
                    this.PrimaryNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultPhoneNumber);
                    this.PrimaryOverseasNumber = await this.remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber);
                    this.HealthAdviceNumber = string.Empty;
                    break;
            }

            this.OnPropertyChanged(nameof(this.mapLauncher));
        }

        private async void OnCallRequested(CallTarget callTarget)
        {
            // Bridges the synchronous command callback to the awaited dial; the command does not
            // wait for it to finish.
            await this.DialNumberAsync(callTarget);
        }

        private void OnAccountLinked(object sender, AccountLinkedMessage message)
        {
            _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
            {
                // The centre carried by the message replaces the current one on the main thread,
                // even when it is null.
                this.NearestBravavelCentre = message.NearestCentre;
                return message.NearestCentre;
            });
        }
    }
}
