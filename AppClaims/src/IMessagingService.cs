/*
 * Manages a disposable messaging feature: a feature check, pending-message counts, push
 * registration, conversations started or stopped through callbacks, and logout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IMessagingService
        : IDisposable
    {
        bool IsInConversation { get; }

        Task<bool> IsFeatureOnAsync();

        Task CheckPendingMessagesAsync();

        Task<bool> IncrementPendingMessagesCountAsync(bool isInForeground);

        Task RegisterMessagingPushNotificationsAsync(Func<Task> onRegistered);

        /// <summary>
        /// StartConversationAsync hands its callback a CancellationToken, while the callback for
        /// StopConversionAsync takes none.
        /// </summary>
        Task<bool> StartConversationAsync(Func<CancellationToken, Task> onStarted);

        Task StopConversionAsync(Action onStopped);

        Task LogoutMessagingAsync();

        Task<bool> HasActiveConversationAsync();

        Task GoBackAsync();
    }
}
