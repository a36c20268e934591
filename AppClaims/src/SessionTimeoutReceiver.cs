using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Xamarin.LivePerson.Api;

namespace App.Claims
{
    /// <summary>
    /// Turns SDK broadcasts into the outcome of a pending logout prompt: true when cancelled, false
    /// when shown, dismissed or timed out.
    /// </summary>
    internal class SessionTimeoutReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Held weakly so this receiver does not keep the messaging service alive.
        /// </summary>
        private readonly System.WeakReference<LivePersonMessagingService> managerReference;
        private CancellationTokenSource cts;
        private TaskCompletionSource<bool> taskCompletionSourceUserForcedLogouted;

        public SessionTimeoutReceiver(LivePersonMessagingService messagingService) =>
            this.managerReference = new System.WeakReference<LivePersonMessagingService>(messagingService);

        public SessionTimeoutReceiver(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Null until the arming broadcast arrives; the timeout only starts once this is true.
        /// </summary>
        public bool? TimeoutArmed { get; private set; }

        public Task AwaitCompletion()
        {
            // Each call replaces the pending source, so only the most recent awaiter is completed
            // by later broadcasts.
            this.taskCompletionSourceUserForcedLogouted = new TaskCompletionSource<bool>();

            return this.taskCompletionSourceUserForcedLogouted.Task;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            switch (intent.Action)
            {
                case "CONTINUOUS_CALL_ACTION":
                case "CALLING_NOTIFICATION_ACTION":
                    LivePersonIntents.GetErrorType(intent);
                    break;

                case "LOGOUT_WARNING_ALERT_SHOW_ACTION":
                case "LOGOUT_ALERT_SHOW_DISMISSED_ACTION":
                    this.taskCompletionSourceUserForcedLogouted?.TrySetResult(false);
                    break;

                case "UPDATE_NUM_UNREAD_MESSAGES_ACTION":
                    // A new unread count stops a running timeout before it can resolve the prompt.
                    this.cts?.Cancel();
                    break;

                case "MOVE_TO_BACKGROUND_ACTION":
                    this.UpdateActivityHandlerForActivityStatusChange();
                    break;

                case "LOGOUT_ALERT_SHOW_CANCEL_ACTION":
                    this.taskCompletionSourceUserForcedLogouted?.TrySetResult(true);
                    break;

                case "RECEIVER_NOT_EXPORTED_PERMISSION_ACTION":
                    this.TimeoutArmed = true;
                    break;

                case "RECEIVER_NOT_EXPORTED_ACTION":
                    if (this.TimeoutArmed == true)
                    {
                        // A repeat broadcast cancels the earlier timer, so only one timeout runs
                        // at a time.
                        this.cts?.Cancel();
                        this.cts = new CancellationTokenSource();

                        var cancellationToken = this.cts.Token;
                        Task.Run(() =>
                        {
                            return this.RunTimeoutAsync(cancellationToken);
                        }, cancellationToken);
                    }

                    break;
            }
        }

        private async Task RunTimeoutAsync(CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(TimeSpan.FromSeconds(1), cancellationToken);
                // Guards the case where cancellation lands just as the delay finishes.
                cancellationToken.ThrowIfCancellationRequested();

                // After one second without cancellation, the prompt resolves as false.
                this.taskCompletionSourceUserForcedLogouted?.TrySetResult(false);
            }
            catch (OperationCanceledException)
            {
            }
        }

        private void UpdateActivityHandlerForActivityStatusChange()
        {
            // Does nothing if the service has been collected.
            this.managerReference.TryGetTarget(out var messagingService);

            messagingService?.RunInBackground();
        }
    }
}
