/*
 * Backs a contact screen that offers a call to a local or an overseas number and a way into web
 * chat. Construction registers for SlotCollection messages and starts a background load, which
 * fetches both numbers from configuration and checks the messaging feature at the same time. A
 * single-slot semaphore is held for the whole load, so a call request blocks until the numbers are
 * in place. Button taps go to analytics with whatever context data was last set, and deactivation
 * drops the message registration.
 */
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public sealed class ContactViewModel : ViewModelBase
    {
        public const string ScreenName = "onboarding.contact";
        private readonly Lazy<IBackstackNavigationService> navigationService;
        private readonly Lazy<IDeviceService> callService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<IMessagingService> featureService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IMessenger> messenger;
        /// <summary>
        /// Starts with one free slot. ReadConfiguration takes it and
        /// ReadNumbersFromConfigurationAsync gives it back, so the count is zero while the numbers
        /// load.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        private string localNumber;
        private string overseasNumber;
        private bool isMessagingAlive;
        private RelayCommand chatCommand;
        private RelayCommand<Outcome> callCommand;
        /// <summary>
        /// Stays null until ReportCallError or the setter assigns it; TrackButtonInteraction passes
        /// it to LogEvent as it stands.
        /// </summary>
        private List<KeyValuePair<string, string>> analyticsContextData;

        public ContactViewModel(
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IConfigurationService> configurationService,
            Lazy<IDeviceService> callService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IMessagingService> featureService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
        {
            this.navigationService = navigationService;
            this.configurationService = configurationService;
            this.callService = callService;
            this.analyticsService = analyticsService;
            this.featureService = featureService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;
            // Each SlotCollection message re-runs the messaging feature check; the registration
            // lasts until OnDeactivated.
            messenger.Value.Register<SlotCollection>(this, DeeplinkMessageReceived);
            ReadConfiguration();
        }

        public string LocalNumber
        {
            get => localNumber;
            private set
            {
                SetProperty(ref localNumber, value, "BravavelDefaultPhoneNumber");
            }
        }

        public string OverseasNumber
        {
            get => overseasNumber;
            private set
            {
                SetProperty(ref overseasNumber, value, "BravavelDefaultOverseasPhoneNumber");
            }
        }

        public bool IsMessagingAlive
        {
            get => isMessagingAlive;
            private set
            {
                SetProperty(ref isMessagingAlive, value, nameof(IsMessagingAlive));
            }
        }

        public RelayCommand ChatCommand => chatCommand ??= new RelayCommand(LaunchWebChat);

        public RelayCommand<Outcome> CallCommand => callCommand ??= new RelayCommand<Outcome>(CallSelectedType);

        public List<KeyValuePair<string, string>> AnalyticsContextData
        {
            get { return analyticsContextData; }
            set
            {
                analyticsContextData = value;
            }
        }

        public void ReportCallError(ErrorViewModel.ErrorReason error)
        {
            // Replaces any earlier context with one pair holding the error's enum name, so every
            // later button event carries that pair.
            AnalyticsContextData = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text024, error.ToString()) };
        }

        public void TrackCancel()
        {
            TrackButtonInteraction(StringTable.Text188);
        }

        protected override void OnDeactivated()
        {
            messenger.Value.Unregister<SlotCollection>(this);
            base.OnDeactivated();
        }

        private void ReadConfiguration()
        {
            // Taken synchronously on the constructor's thread before the load is queued, so a call
            // issued right after construction already finds the slot busy.
            semaphore.Wait();
            Task.Run(ReadNumbersFromConfigurationAsync);
        }

        private async Task RefreshAllAsync()
        {
            var localTask = Task.Run(LoadLocalNumberAsync);
            var overseasTask = Task.Run(LoadOverseasNumberAsync);
            var messagingTask = Task.Run(CheckMessagingAliveAsync);
            // The three loads run on the thread pool concurrently; if any of them throws, the
            // await rethrows only after all three have finished.
            await Task.WhenAll(localTask, overseasTask, messagingTask);
        }

        private void LaunchWebChat()
        {
            TrackButtonInteraction(StringTable.Text189);
            navigationService.Value.NavigateTo(Routes.ChangeChatRoute);
        }

        private void CallSelectedType(Outcome callType)
        {
            // Blocks the calling thread until the configuration read has finished, whether it
            // succeeded or failed.
            WaitForReadingNumber();

            switch (callType)
            {
                case Outcome.First:
                    callService.Value.MakeACall(LocalNumber);
                    TrackButtonInteraction(StringTable.Text184);
                    break;
                case Outcome.Second:
                    callService.Value.MakeACall(OverseasNumber);
                    TrackButtonInteraction(StringTable.Text185);
                    break;
                // Only First (the local number) and Second (the overseas number) are handled; any
                // other value throws before a call is placed or an event is logged.
                default:
                    throw new ArgumentOutOfRangeException(nameof(callType), callType, null);
            }
        }

        private void WaitForReadingNumber()
        {
            semaphore.Wait();
            // Released at once so the slot stays free for later calls; the wait serves only as a
            // barrier.
            semaphore.Release();
        }

        private void TrackButtonInteraction(string label)
        {
            analyticsService.Value.LogEvent(label, AnalyticsContextData, false, false, null);
        }

        private async Task CheckIsMessagingAlive()
        {
            var isAlive = await featureService.Value.IsFeatureOnAsync();

            // The property change is posted to the main thread and not awaited, so this method can
            // finish before IsMessagingAlive updates.
            _ = mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => IsMessagingAlive = isAlive);
        }

        /// <summary>
        /// Declared async void to match the messenger's handler signature, so the sender never
        /// awaits the check.
        /// </summary>
        private async void DeeplinkMessageReceived(object recipient, SlotCollection message)
        {
            await CheckIsMessagingAlive();
        }

        private async Task ReadNumbersFromConfigurationAsync()
        {
            try
            {
                await RefreshAllAsync();
            }
            finally
            {
                // Placed in finally so a failed load still frees the slot; without it, every later
                // call request would wait forever.
                semaphore.Release();
            }
        }

        private async Task LoadLocalNumberAsync()
        {
            // The number setters are private, so these two loads are the only places that write
            // the numbers.
            LocalNumber = await configurationService.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultPhoneNumber);
        }

        private async Task LoadOverseasNumberAsync()
        {
            OverseasNumber = await configurationService.Value.GetStringAsync(ConfigurationKeys.BravavelDefaultOverseasPhoneNumber);
        }

        private async Task CheckMessagingAliveAsync()
        {
            await CheckIsMessagingAlive();
        }
    }
}
