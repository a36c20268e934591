/*
 * Backs a contact screen. On construction it loads a local and an overseas phone number from
 * remote configuration on background threads, and switches the messaging flag off on the main
 * thread. A one-slot semaphore stays held until both number lookups finish. The call command
 * blocks on that semaphore before dialling, so it reads a number only after its lookup has
 * settled. A chat message from the shared messenger, or a reported error, also turns the messaging
 * flag off, and analytics events carry whatever context list was last assigned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
namespace App.Claims
{
    public sealed class ContactViewModel : DeactivatableBase
    {
        #region Execute And Deactivate
        public ContactViewModel(System.Lazy<INavigationService> navigationService,
         System.Lazy<IRemoteConfiguration> remoteConfiguration,
         System.Lazy<IDeviceCapabilities> deviceCapabilities,
         System.Lazy<IAnalyticsTracker> analyticsTracker,
         System.Lazy<IMainThreadDispatcher> mainThreadDispatcher,
         System.Lazy<Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessenger> messenger,
         System.Lazy<IChatService> chatService,
         System.Lazy<IExtendedDialogService> dialogService)
        {
            _navigationService = navigationService;
            _chatService = chatService;
            _remoteConfiguration = remoteConfiguration;
            _deviceCapabilities = deviceCapabilities;
            _analyticsTracker = analyticsTracker;
            _mainThreadDispatcher = mainThreadDispatcher;
            _messenger = messenger;
            _dialogService = dialogService;
            // Paired with the Unregister in OnDeactivated; until then every ChatMessage on the
            // messenger reaches OnChatMessage.
            _messenger.Value.Register<ChatMessage>(this, OnChatMessage);
            StartSetup();
        }
        protected override void OnDeactivated()
        {
            _messenger.Value.Unregister<ChatMessage>(this);
            base.OnDeactivated();
        }
        #endregion
        #region Setup

        private void StartSetup()
        {
            // The gate is taken synchronously on the constructing thread, before the background
            // task starts. If it were taken inside the task, a call arriving first could pass
            // WaitForSetup before the numbers were loaded.
            _setupLock.Wait();
            _ = Task.Run(StartupAsync);
        }
        async Task StartupAsync()
        {
            try
            {
                await RunSetupAsync();
            }
            finally
            {
                _setupLock.Release();
            }
        }
        /// <summary>
        /// The two number lookups and the chat switch-off run in parallel; WhenAll waits for the
        /// two lookups only, so the gate never waits on the main thread. If any one throws, the
        /// gate still opens and the exception stays on the discarded task.
        /// </summary>
        async Task RunSetupAsync()
        {
            var localNumberTask = Task.Run(LoadLocalNumberAsync);
            var overseasNumberTask = Task.Run(LoadOverseasNumberAsync);
            _ = Task.Run(StopMessagingAsync);
            await Task.WhenAll(localNumberTask, overseasNumberTask);
        }
        async Task LoadLocalNumberAsync()
        {
            LocalNumber = await _remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultPhoneNumber);
        }
        async Task LoadOverseasNumberAsync()
        {
            OverseasNumber = await _remoteConfiguration.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber);
        }
        async Task StopMessagingAsync()
        {
            await DisableMessagingAsync();
        }
        async Task DisableMessagingAsync()
        {
            // Setup and OnChatMessage both come through here, so the flag is only written from the
            // main thread on these paths.
            await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => IsMessagingAlive = false);
        }
        #endregion

        #region RouteToPhone
        /// <summary>
        /// Runs as CallCommand's action. WaitForSetup blocks the calling thread while setup holds
        /// the gate. A number whose lookup threw is never assigned and is still null here.
        /// </summary>
        private void OnCall(CallTarget target)
        {
            WaitForSetup();
            switch (target)
            {
                case CallTarget.Local:
                    _deviceCapabilities.Value.MakeACall(LocalNumber);
                    TrackEvent(AnalyticsEvents.CallLocalNumber);
                    break;
                case CallTarget.Overseas:
                    _deviceCapabilities.Value.MakeACall(OverseasNumber);
                    TrackEvent(AnalyticsEvents.CallOverseasNumber);
                    break;
                default:
                    // Any other value, such as an unnamed integer cast to CallTarget, throws
                    // instead of dialling.
                    throw new ArgumentOutOfRangeException(nameof(target), target, null);
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Takes and at once hands back the single slot. It returns immediately once StartupAsync
        /// has released, and blocks while it still holds the slot; releasing keeps the count at one
        /// for later callers.
        /// </summary>
        private void WaitForSetup()
        {
            _setupLock.Wait();
            _setupLock.Release();
        }
        private void TrackEvent(string eventName)
        {
            // Each event carries the current AnalyticsContextData, which stays null until
            // assigned.
            _analyticsTracker.Value.LogEvent(eventName, AnalyticsContextData, false, false, null);
        }
        #endregion
        #region Commands
        public string LocalNumber
        {
            get => _localNumber;
            private set => SetProperty(ref _localNumber, value);
        } public string OverseasNumber
        {
            get => _overseasNumber;
            private set => SetProperty(ref _overseasNumber, value);
        } public bool IsMessagingAlive
        {
            get => _isMessagingAlive;
            private set => SetProperty(ref _isMessagingAlive, value);
        }
        /// <summary>
        /// Both commands are built on first access; the same instance is returned afterwards.
        /// </summary>
        public RelayCommand ChatCommand => _chatCommand ??= new RelayCommand(OnChat);
        public RelayCommand<CallTarget> CallCommand => _callCommand ??= new RelayCommand<CallTarget>(OnCall);
        public List<KeyValuePair<string, string>> AnalyticsContextData
        {
            get => _analyticsContextData;
            set => _analyticsContextData = value;
        }
        #endregion
        #region Public Methods
        public void ReportError(OnboardingErrorViewModel.ErrorReason reason)
        {
            // Replaces rather than appends, so later TrackEvent calls, a call tap for example, are
            // logged with this single error-reason pair.
            AnalyticsContextData = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.LiveChatErrorReason, reason.ToString()), };
            // Not awaited, so ReportError returns before IsMessagingAlive changes.
            _ = _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => IsMessagingAlive = false);
        }
        public void TrackChatTapped()
        {
            TrackEvent(AnalyticsEvents.LiveChatTapped);
        }
        #endregion
        #region Inner Private Event Handlers

        /// <summary>
        /// Being async void, the command cannot await or observe failures here. LaunchLiveChat is
        /// logged only when the launch reports true.
        /// </summary>
        async void OnChat()
        {
            if (await _chatService.Value.InitialiseAndLaunchChatAsync(null))
            {
                TrackEvent(AnalyticsEvents.LaunchLiveChat);
            }
        }

        /// <summary>
        /// The message content is ignored; any ChatMessage turns messaging off.
        /// </summary>
        async void OnChatMessage(object sender,
       ChatMessage message)
        {
            await DisableMessagingAsync();
        }
        #endregion

        private readonly Lazy<INavigationService> _navigationService;
        private readonly Lazy<IDeviceCapabilities> _deviceCapabilities;
        private readonly Lazy<IRemoteConfiguration> _remoteConfiguration;
        private readonly Lazy<IAnalyticsTracker> _analyticsTracker;
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
        private readonly Lazy<ISharedMessenger> _messenger;
        private readonly Lazy<IChatService> _chatService;
        private readonly Lazy<IExtendedDialogService> _dialogService;
        public const string ScreenName = "onboarding.contact";
        private string _localNumber;
        private string _overseasNumber;
        private bool _isMessagingAlive;
        private RelayCommand _chatCommand;
        private RelayCommand<CallTarget> _callCommand;
        private List<KeyValuePair<string, string>> _analyticsContextData;
        /// <summary>
        /// The single slot is the setup gate taken in StartSetup and checked by WaitForSetup.
        /// </summary>
        private readonly SemaphoreSlim _setupLock = new SemaphoreSlim(1);
    }
}
