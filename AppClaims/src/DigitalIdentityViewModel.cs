using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <inheritdoc />
    public sealed class DigitalIdentityViewModel : ViewModelBase
    {
        /// <summary>
        /// Analytics key of the digital identity onboarding screen.
        /// </summary>
        public const string DigitalIdentityKey = "bluekey.onboarding.digitalIdentity";

        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<ISessionService> sessionService;
        private readonly Lazy<IMessenger> messenger;

        private bool isAuthLoading;
        private readonly SemaphoreSlim authLock = new (1);
        private RelayCommand continueCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalIdentityViewModel"/> class.
        /// </summary>
        /// <param name="analyticsService">Analytics service.</param>
        /// <param name="sessionService">Session service.</param>
        /// <param name="messenger">Messenger.</param>
        public DigitalIdentityViewModel(
            Lazy<IAnalyticsService> analyticsService,
            Lazy<ISessionService> sessionService,
            Lazy<IMessenger> messenger)
        {
            this.analyticsService = analyticsService;
            this.sessionService = sessionService;
            this.messenger = messenger;
            // Registration happens at construction, so toggles are received before activation.
            this.messenger.Value.Register<ToggleMessage>(this, this.OnToggleMessage);
        }

        /// <summary>
        /// Gets a value indicating whether or not the authentication is in progress.
        /// </summary>
        public bool IsAuthLoading
        {
            get
            {
                return this.isAuthLoading;
            }

            private set
            {
                this.SetProperty(ref this.isAuthLoading, value, StringTable3.Get(24088));
            }
        }

        /// <summary>
        /// Gets the command used to continue past the onboarding screen.
        /// </summary>
        public RelayCommand ContinueCommand =>
            this.continueCommand ??= new RelayCommand(this.Continue);

        /// <summary>
        /// Method to support custom analytics events.
        /// </summary>
        public void LogOnboardingEvent()
        {
            this.analyticsService.Value.LogEvent(
                eventName: StringTable.Text047);
        }

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            // Pairs with the registration in the constructor so the messenger stops delivering
            // toggles to a deactivated screen.
            this.messenger.Value.Unregister<ToggleMessage>(this);
            base.OnDeactivated();
        }

        private async Task RunAuthFlowAsync()
        {
            // The one-slot semaphore queues repeated taps so only one registration runs at a time;
            // a second tap waits rather than starting a parallel RegisterAsync.
            await this.authLock.WaitAsync();
            try
            {
                this.IsAuthLoading = true;
                this.analyticsService.Value.LogEvent(
                    eventName: StringTable.Text046);
                await this.sessionService.Value.RegisterAsync();
            }
            finally
            {
                // Runs even when RegisterAsync throws, so the loading state is cleared and the
                // lock released; skipping the release would block every later Continue forever.
                this.IsAuthLoading = false;
                this.authLock.Release();
            }
        }

        private void OnToggleMessage(object recipient, ToggleMessage message)
        {
            // A message can flip the flag while a registration is running, and the flow's finally
            // block then sets it back to false regardless.
            this.IsAuthLoading = message.IsEnabled;
        }

        /// <summary>
        /// async void because RelayCommand takes a synchronous action; an exception from
        /// RegisterAsync is caught here so it does not surface on the calling context.
        /// </summary>
        private async void Continue()
        {
            try
            {
                await this.RunAuthFlowAsync();
            }
            catch (Exception)
            {
                // The flow has already cleared the loading state, so the user can tap continue again.
            }
        }
    }
}
