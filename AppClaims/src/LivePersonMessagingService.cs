/*
 * Drives one messaging conversation through the SDK's callback APIs. Each callback object is
 * handed a TaskCompletionSource whose task is then awaited, so start, stop and logout read as
 * sequential steps. Configuration, token issuing, main-thread dispatch and messaging are reached
 * through Lazy wrappers and resolved on first use. The pending count and the conversation flag are
 * static and shared by every instance. After a count change, other than at logout,
 * SendPendingMessagesCount broadcasts either a zero payload or the count. Foreground messages stop
 * being counted only after StartConversationAsync succeeds and before RunInBackground or a stop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.ApplicationModel;
using Xamarin.LivePerson.Messaging.Sdk.Api;

namespace App.Claims
{
    /// <summary>
    /// The in-app messaging conversation through the messaging SDK: it is initialised with the app's account and
    /// application id, asks for an engagement, authenticates the member with a JWT from the app's token service and
    /// shows the conversation in the chat screen; it also keeps the count of messages received while it is not shown.
    /// </summary>
    internal sealed class LivePersonMessagingService : IMessagingService
    {
        /// <summary>
        /// Each dependency is resolved only on first .Value access, so constructing the service
        /// touches none of them.
        /// </summary>
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<ISiblingTokenIssuer> siblingTokenIssuer;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IMessenger> messenger;
        // The SDK's conversation is one for the app, so its state is kept for every instance of the service.
        private static int pendingMessagesCount;
        /// <summary>
        /// Volatile so a write on one thread is seen by reads on others without a lock; the count
        /// uses Interlocked instead.
        /// </summary>
        private static volatile bool isInConversation;

        public LivePersonMessagingService(
            Lazy<IConfigurationService> configurationService,
            Lazy<ISiblingTokenIssuer> siblingTokenIssuer,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
        {
            this.configurationService = configurationService;
            this.siblingTokenIssuer = siblingTokenIssuer;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.messenger = messenger;
        }

        public bool IsInConversation
        {
            get => isInConversation;
            private set => isInConversation = value;
        }

        public async Task<bool> IsFeatureOnAsync()
        {
            // The feature counts as on when the configured account number is not null, empty or
            // whitespace.
            var account = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.LivePersonAccountNumber).ConfigureAwait(false);
            return !string.IsNullOrWhiteSpace(account);
        }

        public Task CheckPendingMessagesAsync()
        {
            // The count is cleared only while a conversation is shown. Either way the current
            // count is broadcast without announcement; for example, 3 pending with no conversation
            // shown rebroadcasts 3.
            if (this.IsInConversation)
            {
                Interlocked.Exchange(ref pendingMessagesCount, 0);
            }

            this.SendPendingMessagesCount(false);
            return Task.CompletedTask;
        }

        public Task<bool> IncrementPendingMessagesCountAsync(bool isInForeground)
        {
            // A message arriving in the foreground while the conversation is shown is not counted
            // and gives false. Otherwise the count rises and is broadcast, announced only in the
            // foreground; for example, in the background a count of 2 becomes 3 and the result is
            // true.
            if (isInForeground && this.IsInConversation)
            {
                return Task.FromResult(false);
            }

            Interlocked.Increment(ref pendingMessagesCount);
            this.SendPendingMessagesCount(isInForeground);
            return Task.FromResult(true);
        }

        public Task RegisterMessagingPushNotificationsAsync(Func<Task> onRegistered)
        {
            // No registration happens here. The callback is just invoked, and a null callback or a
            // null returned task both give a completed task.
            return onRegistered?.Invoke() ?? Task.CompletedTask;
        }

        public async Task<bool> StartConversationAsync(Func<CancellationToken, Task> onStarted)
        {
            // Any exception from configuration, the SDK callbacks, token issuing or dispatch
            // returns false and leaves the flag and count unchanged.
            try
            {
                // Account and application id are read on every start rather than cached.
                var account = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.LivePersonAccountNumber).ConfigureAwait(false);
                var applicationId = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.LivePersonApplicationId).ConfigureAwait(false);

                var initialised = new TaskCompletionSource<bool>();
                LivePerson.Initialize(Application.Context, account, applicationId, new InitCallback(initialised));
                // Awaiting holds the flow until the init callback completes the source, so the
                // engagement request comes after initialisation.
                await initialised.Task.ConfigureAwait(false);

                var engagement = new TaskCompletionSource<MessagingParameters>();
                LivePerson.Monitoring.GetEngagement(Application.Context, new EngagementCallback(engagement));
                var parameters = await engagement.Task.ConfigureAwait(false);

                // The secondary token becomes the JWT in the SDK's authentication parameters,
                // issued with no cancellation.
                var jwt = await this.siblingTokenIssuer.Value.IssueSiblingTokenAsync(SiblingTokenKind.Secondary, CancellationToken.None).ConfigureAwait(false);
                // Fragment work runs on the main thread. It returns false when the current
                // activity is not MainActivity, no chat fragment has the tag, or the SDK gives no
                // conversation fragment; a null chat skips the SDK call.
                var shown = await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    var chat = (Platform.CurrentActivity as MainActivity)?.SupportFragmentManager.FindFragmentByTag(ChatFragment.TAG) as ChatFragment;
                    var conversation = chat == null ? null : LivePerson.GetConversationFragment(
                        new LPAuthenticationParams(jwt),
                        new CampaignInfo(parameters.CampaignId, parameters.EngagementId, parameters.ContextId, parameters.SessionId, parameters.VisitorId));
                    if (conversation == null)
                    {
                        return false;
                    }

                    chat.ShowChildFragment(conversation);
                    return true;
                }).ConfigureAwait(false);
                if (!shown)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            // State changes only after the fragment is shown: the flag is set, the count is reset
            // to zero and a zero payload is broadcast.
            this.IsInConversation = true;
            Interlocked.Exchange(ref pendingMessagesCount, 0);
            this.SendPendingMessagesCount(false);
            // onStarted runs on the main thread after the state update. It sits outside the try,
            // so an exception from it reaches the caller.
            if (onStarted != null)
            {
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => onStarted(CancellationToken.None)).ConfigureAwait(false);
            }

            return true;
        }

        public async Task StopConversionAsync(Action onStopped)
        {
            // A conversation the SDK could not resolve is ended by logging out of messaging.
            var resolved = new TaskCompletionSource<bool>();
            LivePerson.ResolveConversation(new ActionCallback(resolved, this.LogoutMessagingAsync));
            // The conversation flag is cleared and onStopped invoked only after the resolve
            // callback completes, so onStopped sees IsInConversation as false.
            await resolved.Task.ConfigureAwait(false);
            this.IsInConversation = false;
            onStopped?.Invoke();
        }

        public async Task LogoutMessagingAsync()
        {
            // Count and flag are cleared before any await, so they stay reset even if reading
            // configuration or the logout callback then fails. Unlike other count changes, nothing
            // is broadcast here.
            Interlocked.Exchange(ref pendingMessagesCount, 0);
            this.IsInConversation = false;
            var account = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.LivePersonAccountNumber).ConfigureAwait(false);
            var applicationId = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.LivePersonApplicationId).ConfigureAwait(false);
            var loggedOut = new TaskCompletionSource<bool>();
            LivePerson.LogOut(Application.Context, account, applicationId, new LogoutCallback(loggedOut));
            await loggedOut.Task.ConfigureAwait(false);
        }

        public Task<bool> HasActiveConversationAsync()
        {
            // Answers from the SDK's own state, not from IsInConversation.
            return Task.FromResult(LivePerson.IsConversationOpen);
        }

        public Task GoBackAsync()
        {
            // Leaving the screen keeps the conversation open in the SDK; it is just no longer shown.
            this.RunInBackground();
            return Task.CompletedTask;
        }

        public void RunInBackground()
        {
            // Only the shown flag is cleared; the count is kept, and later messages are counted
            // again.
            this.IsInConversation = false;
        }

        /// <summary>
        /// Empty: disposing neither resets the static count and flag nor touches the lazy
        /// dependencies.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// A count of zero sends a PayloadMessage carrying only the sender; any other count sends
        /// an IndexedMessage with the count and the announce flag. Volatile.Read picks up the
        /// latest value written through Interlocked.
        /// </summary>
        private void SendPendingMessagesCount(bool announce)
        {
            var count = Volatile.Read(ref pendingMessagesCount);
            if (count == 0)
            {
                this.messenger.Value.Send(new PayloadMessage(this));
            }
            else
            {
                this.messenger.Value.Send(new IndexedMessage(this, count, announce));
            }
        }
    }
}
