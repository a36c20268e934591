/*
 * Drives a messaging screen through three lazily created relay commands that start a conversation,
 * end it, or leave the screen. Each command calls an async void handler that awaits a
 * Task-returning method. Starts are serialized by a one-slot semaphore, and their progress is
 * reported through LoadingStatus. The constructor sends a PayloadMessage carrying this instance
 * and registers for ChatReadyMessage, whose handler records readiness and the policy.
 * OpenChatAsync later uses those two values to choose the error screen, the start screen, or
 * running the caller's action on the main thread, and deactivation unregisters the handler.
 */
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims {
    /// <summary>
    /// View model for the messaging view.
    /// </summary>
    public sealed class ChatViewModel : DeactivatableBase
    {
        public const string ChannelKey = "messaging";

        private readonly System.Lazy<IConversationService> conversationService;
        private readonly System.Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly System.Lazy<INavigationService> navigationService;
        private readonly System.Lazy<ILoggingService> loggingService;
        private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly System.Lazy<ISharedMessenger> messenger;
        /// <summary>
        /// The initial count of one lets only one ConnectChatAsync call run StartConversationAsync
        /// at a time, while later callers wait asynchronously for the slot.
        /// </summary>
        private readonly SemaphoreSlim connectLock = new SemaphoreSlim(1);

        private RelayCommand<Func<CancellationToken, Task>> startChatCommand;
        private RelayCommand<Action> endChatCommand;
        private RelayCommand<Action> goBackCommand;
        private ChatLoadingStatus loadingStatus;
        /// <summary>
        /// Set only by OnChatReady together with policy, and stays false until a ChatReadyMessage
        /// is received.
        /// </summary>
        private bool isChatReady;
        private Policy2 policy;

        protected override void OnDeactivated()
        {
            // Unregistering here keeps OnChatReady from changing isChatReady or policy once the
            // view model is deactivated.
            this.messenger.Value.Unregister<ChatReadyMessage>(this);
            base.OnDeactivated();
        }

        /// <summary>
        /// Starts the conversation, one at a time.
        /// </summary>
        /// <returns>Returns the task.</returns>
        private async Task ConnectChatAsync(Func<CancellationToken, Task> chatFunc)
        {
            try
            {
                // The lock is taken before the inner try, so the finally releases a slot only
                // after this call has acquired it.
                await this.connectLock.WaitAsync();
                this.LoadingStatus = ChatLoadingStatus.Starting;
                // Stays false if StartConversationAsync throws, so the finally then reports
                // Failed2 rather than Connected.
                bool flag = false;
                try
                {
                    flag = await this.conversationService.Value.StartConversationAsync(chatFunc);
                }
                finally
                {
                    // Runs even when the start throws. A thrown exception leaves flag false, the
                    // status becomes Failed2 and Text083 is logged, and the exception then
                    // propagates. Only an OperationCanceledException is swallowed, by the outer
                    // catch.
                    this.LoadingStatus = flag ? ChatLoadingStatus.Connected : ChatLoadingStatus.Failed2;
                    if (this.LoadingStatus == ChatLoadingStatus.Connected)
                    {
                        this.analyticsTracker.Value.LogEvent(StringTable.Text082, null, true);
                    }
                    else if (this.LoadingStatus == ChatLoadingStatus.Failed2)
                    {
                        this.analyticsTracker.Value.LogEvent(StringTable.Text083, null, true);
                    }

                    // Released after the status and analytics updates, so a waiting caller starts
                    // only once the previous attempt has finished its reporting.
                    this.connectLock.Release();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// End chat button command handler.
        /// </summary>
        /// <returns>Returns the task.</returns>
        private async Task EndChatAsync(Action chatAction)
        {
            try
            {
                try
                {
                    // The callback handed to the service wraps OpenChatAsync, so the ready check
                    // and navigation run when the service invokes the callback rather than
                    // directly here.
                    await this.conversationService.Value.StopConversionAsync(async () => await this.OpenChatAsync(chatAction));
                }
                catch (Exception ex)
                {
                    // Any failure, including one thrown from the callback, is logged and not
                    // rethrown.
                    await this.loggingService.Value.LogHandledExceptionAsync(ex);
                }
            }
            finally
            {
                // Placed in finally so the EndChat event is still logged if logging the exception
                // itself throws.
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.EndChat);
            }
        }

        private async Task GoBackAsync(Action chatAction)
        {
            // Resolved once up front and reused for the second step.
            IConversationService service = this.conversationService.Value;
            // A failure in this step is logged, and GoBackAsync and the analytics event still run.
            try
            {
                await this.OpenChatAsync(chatAction);
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }

            try
            {
                await service.GoBackAsync();
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }

            // Logged after both steps whatever their outcome, because each step catches its own
            // exceptions.
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.GoBack);
        }

        private async Task OpenChatAsync(Action chatAction)
        {
            // Example: after a ChatReadyMessage with a non-null policy, this branch awaits
            // navigation to the start screen. Before any such message arrives, chatAction runs on
            // the main thread instead.
            if (this.isChatReady)
            {
                if (this.policy == null)
                {
                    this.NavigateToError();
                }
                else
                {
                    await this.NavigateToStartAsync();
                }
            }
            else
            {
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(chatAction);
            }
        }

        /// <summary>
        /// Performs navigation to the error screen.
        /// </summary>
        private void NavigateToError()
        {
            ((NavigationService)this.navigationService.Value).NavigateTo(ResourceStrings.GetString(11125), OnboardingErrorViewModel.ErrorReason.NoActivePolicies);
        }

        /// <returns>Returns the task.</returns>
        private async Task NavigateToStartAsync()
        {
            await this.navigationService.Value.NavigateToWithBackstackAsync(ResourceStrings.GetString(11244), Enumerable.Empty<string>(), ResourceStrings.GetString(11244), null);
        }

        /// <summary>
        /// Handles the chat ready message.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="message">The chat ready message.</param>
        private void OnChatReady(object sender, ChatReadyMessage message)
        {
            this.isChatReady = true;
            this.policy = message.Policy;
        }

        /// <summary>
        /// Declared async void so it fits the RelayCommand delegate. An exception not handled
        /// inside ConnectChatAsync surfaces here, where there is no returned task for a caller to
        /// observe it.
        /// </summary>
        private async void StartChat(Func<CancellationToken, Task> chatFunc)
        {
            await this.ConnectChatAsync(chatFunc);
        }

        private async void EndChat(Action chatAction)
        {
            await this.EndChatAsync(chatAction);
        }

        private async void GoBack(Action chatAction)
        {
            await this.GoBackAsync(chatAction);
        }

        public string Title => AppResources.MessagingTitle;

        public string EndChatButtonTitle => AppResources.MessagingEndChat;

        public RelayCommand<Func<CancellationToken, Task>> StartChatCommand
        {
            get
            {
                // Created on first access and reused on every later access; EndChatCommand and
                // GoBackCommand follow the same pattern.
                return this.startChatCommand ?? (this.startChatCommand = new RelayCommand<Func<CancellationToken, Task>>(StartChat));
            }
        }

        public RelayCommand<Action> EndChatCommand
        {
            get
            {
                return this.endChatCommand ?? (this.endChatCommand = new RelayCommand<Action>(EndChat));
            }
        }

        public RelayCommand<Action> GoBackCommand
        {
            get
            {
                return this.goBackCommand ?? (this.goBackCommand = new RelayCommand<Action>(GoBack));
            }
        }

        public ChatLoadingStatus LoadingStatus
        {
            get
            {
                return this.loadingStatus;
            }
            private set
            {
                // The setter is private, so in this class only ConnectChatAsync changes the
                // status, always through the base SetProperty with the name "LoadingStatus".
                base.SetProperty(ref this.loadingStatus, value, "LoadingStatus");
            }
        }

        public ChatViewModel(System.Lazy<IConversationService> conversationService, System.Lazy<IAnalyticsTracker> analyticsTracker, System.Lazy<INavigationService> navigationService, System.Lazy<ILoggingService> loggingService, System.Lazy<IMainThreadDispatcher> mainThreadDispatcher, System.Lazy<ISharedMessenger> messenger)
        {
            this.conversationService = conversationService;
            this.analyticsTracker = analyticsTracker;
            this.navigationService = navigationService;
            this.loggingService = loggingService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;
            // Announces the instance first and registers OnChatReady second. isChatReady and
            // policy then stay unset until a ChatReadyMessage is delivered to that registration.
            this.messenger.Value.Send(new PayloadMessage(this));
            this.messenger.Value.Register<ChatReadyMessage>(this, OnChatReady);
        }
    }
}
