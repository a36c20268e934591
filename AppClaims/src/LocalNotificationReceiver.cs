/*
 * Handles the broadcast for a scheduled local notification. It reads the serialized entry from the
 * intent, removes that entry from the stored pending list, then builds and posts a system
 * notification that opens the app when tapped. Storage is reached through a lazily resolved
 * service, so the container is first used after the application initialisation call in OnReceive.
 */
namespace App.Claims
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using AndroidX.Core.App;
    using AndroidX.Core.Content;
    using Autofac;

    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Plugin Broadcast Receiver")]
    public class LocalNotificationReceiver : BroadcastReceiver
    {
        public const string ChannelName = "LocalNotification";
        /// <summary>
        /// Lazy defers the container lookup from construction until the first load or save, which
        /// runs after OnReceive has called EnsureInitialised.
        /// </summary>
        private readonly System.Lazy<IStorageService> storageService;

        public LocalNotificationReceiver()
        {
            this.storageService = new System.Lazy<IStorageService>(() => ContainerBootstrap.Container.Resolve<IStorageService>());
        }

        /// <summary>
        /// Runtime-facing constructor for wrapping an existing Java instance; it sets up the same
        /// lazy lookup so both paths share behaviour.
        /// </summary>
        public LocalNotificationReceiver(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
        : base(javaReference, transfer)
        {
            this.storageService = new System.Lazy<IStorageService>(() => ContainerBootstrap.Container.Resolve<IStorageService>());
        }

        public override async void OnReceive(Context context, Intent intent)
        {
            ProviderFinderApplication.EnsureInitialised();

            var payload = intent
                .GetStringExtra(StringTable3.Get(6940));

            var notification = NotificationSerializer
                .DeserializeEntry(payload);

            // Awaited before the notification is built, so the stored pending list is updated
            // before anything is shown.
            await this
                .RemoveNotificationAsync(notification);

            var channelId = Application.Context.GetString(2131951685);

            var color = new Color(ContextCompat
                .GetColor(Application.Context, 2131099733));

            // Lights use the same colour as the notification accent, blinking 1000 ms on and 500
            // ms off.
            var builder = new NotificationCompat
                .Builder(Application.Context, channelId)
                .SetContentTitle(notification.NotificationTitle)
                .SetContentText(notification.NotificationBody)
                .SetSmallIcon(notification.Category)
                .SetAutoCancel(true)
                .SetColor(color
                    .ToArgb())
                .SetStyle(new NotificationCompat
                    .BigTextStyle()
                    .BigText(notification.NotificationBody))
                .SetLights(color
                        .ToArgb(),
                    1000,
                    500);

            var launchIntent = NotificationPublisher
                .CreateLaunchIntent();

            // NewTask with ClearTask starts the launch activity in a fresh task, clearing any
            // existing task, when the notification is tapped.
            launchIntent
                .SetFlags(ActivityFlags
                    .NewTask | ActivityFlags
                    .ClearTask);

            var stackBuilder = AndroidX.Core.App.TaskStackBuilder
                .Create(Application.Context);

            stackBuilder
                .AddNextIntent(launchIntent);

            var flags = PendingIntentExtensions
                .WithImmutableFlag(PendingIntentFlags.UpdateCurrent);

            // Request code 0 with UpdateCurrent means a later pending intent matching this one
            // updates its extras instead of adding another.
            var pendingIntent = stackBuilder
                .GetPendingIntent(0, (int)flags);

            builder
                .SetContentIntent(pendingIntent);

            // The entry's Id is the notify id, so posting an entry whose Id is already on screen
            // replaces that notification.
            NotificationManagerCompat
                .From(Application.Context)
                .Notify(notification.Id, builder
                    .Build());
        }

        /// <summary>
        /// Load, edit and save all run inside one lock, so another writer holding that lock cannot
        /// interleave its changes. The list is saved back even when the entry was not found.
        /// Contains and Remove rely on PendingNotification equality.
        /// </summary>
        private async Task RemoveNotificationAsync(PendingNotification notification)
        {
            using (await NotificationJobService.ConfigLoader.LockAsync())
            {
                var notifications = await this.LoadNotificationsAsync();

                if (notifications
                    .Contains(notification))
                {
                    notifications.Remove(notification);
                }

                await this.SaveNotificationsAsync(notifications);
            }
        }

        private async Task<List<PendingNotification>> LoadNotificationsAsync()
        {
            var value = await this
                .storageService
                .Value
                .GetStringAsync(StringTable3.Get(6983));

            return NotificationSerializer
                .DeserializeList(value);
        }

        private async Task SaveNotificationsAsync(List<PendingNotification> notifications)
        {
            var value = NotificationSerializer
                .SerializeList(notifications);

            await this
                .storageService
                .Value
                .SaveStringAsync(StringTable3
                    .Get(6826), value
                    .ToString());
        }
    }
}
