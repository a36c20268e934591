using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    /// <summary>
    /// The in-app messaging conversation: its state and the count of messages received while it is not shown.
    /// </summary>
    internal sealed class LivePersonMessagingService : IMessagingService
    {
        private readonly Lazy<IConfigurationService> configurationService;
        private int pendingMessagesCount;

        public LivePersonMessagingService(Lazy<IConfigurationService> configurationService)
        {
            this.configurationService = configurationService;
        }

        public bool IsInConversation { get; private set; }

        public async Task<bool> IsFeatureOnAsync()
        {
            var account = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.LivePersonAccountNumber).ConfigureAwait(false);
            return !string.IsNullOrWhiteSpace(account);
        }

        public Task CheckPendingMessagesAsync()
        {
            if (this.IsInConversation)
            {
                Interlocked.Exchange(ref this.pendingMessagesCount, 0);
            }

            return Task.CompletedTask;
        }

        public Task<bool> IncrementPendingMessagesCountAsync(bool isInForeground)
        {
            if (isInForeground && this.IsInConversation)
            {
                return Task.FromResult(false);
            }

            Interlocked.Increment(ref this.pendingMessagesCount);
            return Task.FromResult(true);
        }

        public Task RegisterMessagingPushNotificationsAsync(Func<Task> onRegistered)
        {
            return onRegistered?.Invoke() ?? Task.CompletedTask;
        }

        public async Task<bool> StartConversationAsync(Func<CancellationToken, Task> onStarted)
        {
            this.IsInConversation = true;
            Interlocked.Exchange(ref this.pendingMessagesCount, 0);
            if (onStarted != null)
            {
                await onStarted(CancellationToken.None).ConfigureAwait(false);
            }

            return true;
        }

        public Task StopConversionAsync(Action onStopped)
        {
            this.IsInConversation = false;
            onStopped?.Invoke();
            return Task.CompletedTask;
        }

        public Task LogoutMessagingAsync()
        {
            Interlocked.Exchange(ref this.pendingMessagesCount, 0);
            return this.StopConversionAsync(null);
        }

        public Task<bool> HasActiveConversationAsync()
        {
            return Task.FromResult(this.IsInConversation);
        }

        public Task GoBackAsync()
        {
            return this.StopConversionAsync(null);
        }

        public void RunInBackground()
        {
            this.IsInConversation = false;
        }

        public void Dispose()
        {
        }
    }
}
