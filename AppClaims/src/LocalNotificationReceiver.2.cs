/*
 * Android broadcast receiver for a fired local notification. It reads the serialized
 * NotificationItem from the intent and deletes that item from the list kept in the secure key
 * store, holding a lock shared with NotificationJobService. It then posts a system notification
 * whose tap launches the app in a fresh task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    [BroadcastReceiver(Enabled = true, Label = "Local Notifications Plugin Broadcast Receiver")]
    public class LocalNotificationReceiver : BroadcastReceiver
    {
        public const string ChannelId = "LocalNotification";

        /// <summary>
        /// Resolution is deferred until first use, which in OnReceive comes only after
        /// MainApplication.EnsureInitialized has run.
        /// </summary>
        private readonly Lazy<ISecureKeyStore> secureKeyStore;

        public LocalNotificationReceiver()
        {
            this.secureKeyStore = new Lazy<ISecureKeyStore>(() => ContainerSetup.Container.Resolve<ISecureKeyStore>());
        }

        /// <summary>
        /// Constructor the Android runtime uses to wrap an existing Java-side instance; it sets up
        /// the same lazy store as the default one.
        /// </summary>
        public LocalNotificationReceiver(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this.secureKeyStore = new Lazy<ISecureKeyStore>(() => ContainerSetup.Container.Resolve<ISecureKeyStore>());
        }

        /// <summary>
        /// Being async void, this returns to its caller at the first await that does not complete
        /// synchronously, and the remaining steps run afterwards.
        /// </summary>
        public override async void OnReceive(Context context, Intent intent)
        {
            MainApplication.EnsureInitialized();
            var notificationString = intent.GetStringExtra(ResourceStrings.GetString(29613));
            var notification = NotificationSerializer.DeserializeItem(notificationString);
            // The item is removed from storage before anything is shown, so the stored list no
            // longer holds it once the notification appears.
            await this.RemoveNotification(notification);

            var channelId = Application.Context.GetString(Resource.String.local_notification_channel_id);
            Color color = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.local_notification_color));
            // SetSmallIcon takes an int, so Category must be a drawable resource id; the LEDs
            // blink 1000 ms on and 500 ms off in the accent color.
            var builder = new NotificationCompat.Builder(Application.Context, channelId)
                            .SetContentTitle(notification.Title)
                            .SetContentText(notification.Body)
                            .SetSmallIcon(notification.Category)
                            .SetAutoCancel(true)
                            .SetColor((int)color)
                            .SetStyle(new NotificationCompat.BigTextStyle().BigText(notification.Body))
                            .SetLights(color.ToArgb(), 1000, 500);
            var notifyIntent = NotificationService.CreateLaunchIntent();
            // NewTask plus ClearTask starts the launch activity in a new task, clearing any
            // existing one.
            notifyIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            AndroidX.Core.App.TaskStackBuilder stackBuilder = AndroidX.Core.App.TaskStackBuilder.Create(Application.Context);
            stackBuilder.AddNextIntent(notifyIntent);
            // With request code 0 and UpdateCurrent, every notification shares one PendingIntent
            // whose extras are replaced.
            var flags = PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.UpdateCurrent);
            PendingIntent resultPendingIntent =
                stackBuilder.GetPendingIntent(0, (int)flags);
            builder.SetContentIntent(resultPendingIntent);
            // Posting with an Id already shown replaces that notification.
            NotificationManagerCompat.From(Application.Context).Notify(notification.Id, builder.Build());
        }

        private async Task<List<NotificationItem>> LoadNotifications()
        {
            var keyListString = await this.secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(29585));
            return NotificationSerializer.DeserializeList(keyListString);
        }

        private async Task RemoveNotification(NotificationItem notification)
        {
            // The lock is released when this method ends, so the load, modify and save steps
            // cannot interleave with other holders.
            using var notificationsLock = await NotificationJobService.SharedConfig.LockAsync();
            var keyList = await this.LoadNotifications();
            // Contains uses NotificationItem equality; if no match is found, the list is saved
            // unchanged.
            if (keyList.Contains(notification))
            {
                keyList.Remove(notification);
            }

            await this.SaveNotifications(keyList);
        }

        private async Task SaveNotifications(List<NotificationItem> notifications)
        {
            var keyListString = NotificationSerializer.SerializeList(notifications);
            await this.secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(29661), keyListString);
        }
    }
}
