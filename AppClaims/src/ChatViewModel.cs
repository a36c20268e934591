/*
 * A view model drives a chat screen. Its commands start, end or leave a conversation through a
 * lazily resolved messaging service, report progress through LoadingStatus and log analytics
 * events. When it is built, it registers for PairHolder messages and sends an ObjectRequest. A
 * PairHolder that arrives sets a flag and stores a visitor record, and these later decide where
 * ending or leaving the chat navigates. Starts run one at a time through a single-slot semaphore,
 * and failures go to the exception logger instead of propagating.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public sealed class ChatViewModel : ViewModelBase
    {
        public const string MessagingScope = "messaging";
        private readonly Lazy<IMessagingService> _messagingService;
        private readonly Lazy<IAnalyticsService> _logger;
        private readonly Lazy<IBackstackNavigationService> _navigationService;
        private readonly Lazy<IExceptionLogger> _exceptionService;
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
        private readonly Lazy<IMessenger> _messenger;
        private RelayCommand<Func<CancellationToken, Task>> _startChatCommand;
        private RelayCommand<Action> _endChatCommand;
        private RelayCommand<Action> _goBackCommand;
        private ContactMethod2 _loadingStatus;

        /// <summary>
        /// With a single slot, a second start waits until the first one releases the slot in its
        /// finally block.
        /// </summary>
        private readonly SemaphoreSlim _concurrencyLimiter = new(1);
        /// <summary>
        /// Only HandleViewStateChange sets this, and nothing here resets it, so once it is true
        /// every later end or leave takes the reopen path.
        /// </summary>
        private bool _shouldReopenChatAfterCallback = false;
        /// <summary>
        /// Whether this is null or not decides between health hub and policy navigation in
        /// SetupEndCallback.
        /// </summary>
        private MembershipRecord _lastUsedVisitorInfo;

        public ChatViewModel(
            Lazy<IMessagingService> messagingService,
            Lazy<IAnalyticsService> logger,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IExceptionLogger> exceptionService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
        {
            _messagingService = messagingService;
            _logger = logger;
            _navigationService = navigationService;
            _exceptionService = exceptionService;
            _mainThreadDispatcher = mainThreadDispatcher;
            _messenger = messenger;
            // Registration for PairHolder happens right before this send, so a PairHolder that
            // arrives in response to it reaches this instance.
            _messenger.Value.Register<PairHolder>(this, HandleViewStateChange);
            _messenger.Value.Send(new ObjectRequest(this));
        }

        public string Title => AppResources.MessagingTitle;

        public string EndChatButtonTitle => AppResources.MessagingEndChat;

        public ContactMethod2 LoadingStatus
        {
            get => _loadingStatus;
            private set =>
                SetProperty(ref _loadingStatus, value);
        }

        public RelayCommand<Func<CancellationToken, Task>> StartChatCommand
        {
            get
            {
                // The command is created on first access and then reused. RelayCommand runs the
                // async lambda as async void, so exceptions are caught inside
                // StartConversationAsync rather than here.
                return _startChatCommand ??= new RelayCommand<Func<CancellationToken, Task>>(async (getVisitorInfo) =>
                {
                    await StartConversationAsync(getVisitorInfo);
                });
            }
        }

        public RelayCommand<Action> EndChatCommand
        {
            get
            {
                return _endChatCommand ??= new RelayCommand<Action>(async (callback) =>
                {
                    await StopConversationAsync(callback);
                });
            }
        }

        public RelayCommand<Action> GoBackCommand
        {
            get
            {
                return _goBackCommand ??= new RelayCommand<Action>(async (callback) =>
                {
                    await DismissConversationAsync(callback);
                });
            }
        }

        protected override void OnDeactivated()
        {
            // After deactivation the messenger stops delivering PairHolder messages to this
            // instance.
            _messenger.Value.Unregister<PairHolder>(this);
            base.OnDeactivated();
        }

        private async Task StartConversationAsync(Func<CancellationToken, Task> getVisitorInfo)
        {
            try
            {
                // The slot is taken before the inner try, so the finally only releases a slot that
                // was actually acquired.
                await _concurrencyLimiter.WaitAsync();

                LoadingStatus = ContactMethod2.First;

                var chatWasOpened = false;

                try
                {
                    chatWasOpened = await _messagingService.Value.StartConversationAsync(getVisitorInfo);
                }
                finally
                {
                    // Setting the status in the finally moves it off First even when the service
                    // throws. A throw leaves chatWasOpened false, which gives Third and logs
                    // Text082, and the exception then reaches the outer catches. If the service
                    // returns true, the status is Second and Text081 is logged.
                    LoadingStatus =
                        chatWasOpened ? ContactMethod2.Second : ContactMethod2.Third;

                    if (LoadingStatus == ContactMethod2.Second)
                    {
                        _logger.Value.LogEvent(
                            StringTable2.Text081, null, true, false, null);
                    }
                    else if (LoadingStatus == ContactMethod2.Third)
                    {
                        _logger.Value.LogEvent(
                            StringTable2.Text082, null, true, false, null);
                    }

                    // Releasing here keeps a failed start from blocking all later starts.
                    _concurrencyLimiter.Release();
                }
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }
            catch (Exception ex)
            {
                // The catch above swallows cancellation, and any other exception is logged here,
                // so the command always finishes without throwing.
                await _exceptionService.Value.LogHandledExceptionAsync(ex);
            }
        }

        private void NavigateToHealthHub()
        {
            // This is used when a PairHolder arrived but carried no visitor record.
            _navigationService.Value.NavigateTo(PageId.MyHealth, ErrorViewModel.ErrorReason.NoActivePolicies);
        }

        private async Task NavigateToPolicyAsync()
        {
            // Opens the Policy page through backstack-aware navigation, with no string arguments.
            await _navigationService.Value.NavigateToWithBackstackAsync(
                PageId.Policy,
                Enumerable.Empty<string>(),
                PageId.Policy,
                null);
        }

        private void HandleViewStateChange(object recipient, PairHolder message)
        {
            _shouldReopenChatAfterCallback = true;
            // A PairHolder whose Second is null still sets the flag, which sends SetupEndCallback
            // to the health hub.
            _lastUsedVisitorInfo = message.Second;
        }

        /// <summary>
        /// There are three outcomes. With no PairHolder received, movePageAction runs on the main
        /// thread. With one received and a null record, the app goes to the health hub. With a
        /// record, it goes to the policy page. In the last two cases movePageAction never runs.
        /// </summary>
        private async Task SetupEndCallback(Action movePageAction)
        {
            if (!_shouldReopenChatAfterCallback)
            {
                await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(movePageAction);
                return;
            }

            if (_lastUsedVisitorInfo == null)
            {
                NavigateToHealthHub();
                return;
            }

            await NavigateToPolicyAsync();
        }

        private async Task StopConversationAsync(Action movePageAction)
        {
            try
            {
                // SetupEndCallback is handed to StopConversionAsync as a callback, so when or
                // whether it runs depends on that service.
                await _messagingService.Value.StopConversionAsync(async () => await SetupEndCallback(movePageAction));
            }
            catch (Exception ex)
            {
                await _exceptionService.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                // Text368 is logged in the finally, so it is recorded whether stopping succeeds or
                // fails.
                _logger.Value.LogEvent(StringTable.Text368, null, false, false, null);
            }
        }

        private async Task DismissConversationAsync(Action movePageAction)
        {
            var messagingService = _messagingService.Value;

            // Leaving navigates first, then tells the service; a failure in either step is logged
            // and does not stop the steps after it.
            try
            {
                await SetupEndCallback(movePageAction);
            }
            catch (Exception ex)
            {
                await _exceptionService.Value.LogHandledExceptionAsync(ex);
            }

            try
            {
                // This runs even when SetupEndCallback failed, because that failure was caught and
                // logged above.
                await messagingService.GoBackAsync();
            }
            catch (Exception ex)
            {
                await _exceptionService.Value.LogHandledExceptionAsync(ex);
            }

            // Text367 is logged after both steps no matter how they went, since each step catches
            // its own exception.
            _logger.Value.LogEvent(StringTable.Text367, null, false, false, null);
        }
    }
}
