/*
 * Schedules, shows and cancels local notifications on Android. A delayed notification is first
 * added to a list kept through the storage service, then serialized into a broadcast intent for
 * LocalNotificationReceiver that AlarmManager fires at the trigger time. Immediate notifications
 * are built with NotificationCompat on a channel ensured just before, and tapping them opens the
 * app's launch intent, optionally carrying a deep link. Alarm intents differ only by a per-id
 * action, so cancelling rebuilds the same intent for each id, and CancelNotificationsAsync reads
 * the stored list to find the ids of saved delayed notifications.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Bravavel.Mobile.GarvaRel.Droid;
using Application = Android.App.Application;
using TaskStackBuilder = AndroidX.Core.App.TaskStackBuilder;


namespace App.Claims
{
    /// <summary>
    /// Android implementation of <see cref="INotificationService"/>.
    /// </summary>
    public class NotificationPublisher : INotificationService
    {
        private const string ClaimExtraValue = "claim";
        private const string ClaimsHistoryExtraKey = "claims.history";
        /// <summary>
        /// Resolved on first use of Value, which happens only when a delayed notification is saved
        /// or all notifications are cancelled.
        /// </summary>
        private readonly Lazy<IStorageService> storageService;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationPublisher"/> class.
        /// </summary>
        /// <param name="storage">The storage service.</param>
        public NotificationPublisher(Lazy<IStorageService> storage)
        {
            this.storageService = storage;
        }

        /// <inheritdoc/>
        public bool CanNotify => true;

        /// <inheritdoc/>
        public Task<bool> AreNotificationsAllowedAsync()
        {
            // The enabled check is synchronous; it is wrapped in a completed task to fit the async
            // interface.
            return Task.FromResult(NotificationManagerCompat.From(Application.Context).AreNotificationsEnabled());
        }

        /// <inheritdoc/>
        public async Task PublishDelayedNotificationAsync(int notificationId, DateTime triggerTime, string title, string text)
        {
            Intent intent = CreateAlarmIntent(notificationId);

            var notification = new PendingNotification
            {
                NotificationTitle = title,
                NotificationBody = text,
                Id = notificationId,
                Delay = triggerTime,
                Category = Resource.Drawable.ic_logo_blue,
            };
            // Awaited before the alarm is set, so if saving throws no alarm is scheduled; the
            // saved entry is what CancelNotificationsAsync later uses to find this id.
            await SavePendingNotificationAsync(notification).ConfigureAwait(false);

            // Extras are ignored when Android matches intents, so this payload does not affect
            // which alarm a later cancel finds.
            intent.PutExtra(StringTable3.Get(6331), NotificationSerializer.SerializeEntry(notification));

            // Request code is always 0; CancelCurrent drops any earlier PendingIntent with the
            // same per-id action, so rescheduling an id replaces its previous alarm rather than
            // adding a second one.
            var pendingIntent = PendingIntent.GetBroadcast(
                Application.Context,
                0,
                intent,
                PendingIntentExtensions.WithImmutableFlag(PendingIntentFlags.CancelCurrent));
            var alarmTime = GetAlarmTime(notification.Delay);
            var alarmManager = GetAlarmManager();

            // Set is inexact on current Android, so delivery may be deferred; RtcWakeup takes
            // wall-clock milliseconds since the Unix epoch and wakes the device.
            alarmManager.Set(AlarmType.RtcWakeup, alarmTime, pendingIntent);
        }

        /// <inheritdoc/>
        public Task PublishNotificationAsync(int notificationId, string title, string message)
        {
            var context = Application.Context;
            var channelId = context.GetString(Resource.String.default_notification_channel_id);
            // Runs before every publish; creating a channel whose id already exists does not reset
            // the settings the user chose for it.
            EnsureNotificationChannel(channelId);

            // The resolved resource color is used both as the accent color and as the LED color,
            // blinking 1000 ms on and 500 ms off.
            var color = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.primary_500));

            var builder = new NotificationCompat.Builder(context, channelId)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetAutoCancel(true)
                .SetSmallIcon(Resource.Drawable.ic_logo_blue)
                .SetColor((int)color)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(message))
                .SetLights(color.ToArgb(), 1000, 500);

            Intent intent = CreateLaunchIntent();
            // NewTask with ClearTask makes a tap start the app in a fresh task, discarding
            // activities already open.
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            var stackBuilder = TaskStackBuilder.Create(Application.Context);
            stackBuilder.AddNextIntent(intent);
            // Request code 0 with UpdateCurrent means a later notification whose intent matches
            // this one updates the extras of the same PendingIntent instead of creating another.
            PendingIntent pendingIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentExtensions.WithImmutableFlag(PendingIntentFlags.UpdateCurrent));

            builder.SetContentIntent(pendingIntent);
            NotificationManagerCompat.From(Application.Context).Notify(notificationId, builder.Build());

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public Task PublishNotificationAsync(int notificationId, string title, string message, string deepLink)
        {
            var context = Application.Context;
            var channelId = context.GetString(Resource.String.default_notification_channel_id);
            EnsureNotificationChannel(channelId);

            var color = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.primary_500));

            var builder = new NotificationCompat.Builder(context, channelId)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetAutoCancel(true)
                .SetSmallIcon(Resource.Drawable.ic_logo_blue)
                .SetColor((int)color)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(message))
                .SetBadgeIconType(NotificationCompat.BadgeIconSmall)
                .SetLights(color.ToArgb(), 1000, 500);

            Intent intent = CreateLaunchIntent();
            // Uri.Parse returns a Uri for any non-null string, so in practice only a null deep
            // link skips the block below.
            var deepLinkUri = deepLink != null ? Android.Net.Uri.Parse(deepLink) : null;

            // The deep link is attached only when the string contains the marker; otherwise the
            // tap falls back to the plain launch intent used by the other overload.
            if (deepLinkUri != null && deepLink.Contains(StringTable3.Get(6496)))
            {
                intent.SetAction(StringTable3.Get(6520));
                intent.SetData(deepLinkUri);
                intent.PutExtra(StringTable3.Get(6469), StringTable3.Get(6493));
            }

            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            var stackBuilder = TaskStackBuilder.Create(Application.Context);
            stackBuilder.AddNextIntent(intent);
            PendingIntent pendingIntent = stackBuilder.GetPendingIntent(0, (int)PendingIntentExtensions.WithImmutableFlag(PendingIntentFlags.UpdateCurrent));
            builder.SetContentIntent(pendingIntent);
            NotificationManagerCompat.From(Application.Context).Notify(notificationId, builder.Build());

            return Task.CompletedTask;
        }

        /// <inheritdoc/>
        public async Task CancelNotificationsAsync()
        {
            // This intent has no action, so it matches only an alarm scheduled without one; alarms
            // from PublishDelayedNotificationAsync carry a per-id action and are cancelled below,
            // one for each saved notification.
            var intent = new Intent(Application.Context, typeof(LocalNotificationReceiver));
            var flags = PendingIntentExtensions.WithImmutableFlag(PendingIntentFlags.CancelCurrent);
            var pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, intent, flags);

            GetAlarmManager().Cancel(pendingIntent);

            // Reads the same stored list written by SavePendingNotificationAsync, so only delayed
            // notifications saved there get their alarms cancelled by id.
            var storedNotifications = await this.storageService.Value.GetStringAsync(StringTable3.Get(6416)).ConfigureAwait(false);
            foreach (var notification in NotificationSerializer.DeserializeList(storedNotifications))
            {
                await CancelNotificationAsync(notification.Id).ConfigureAwait(false);
            }

            // Also removes immediate notifications already on screen, which have no alarm.
            NotificationManagerCompat.From(Application.Context).CancelAll();
        }

        /// <inheritdoc/>
        public Task CancelNotificationAsync(params int[] notificationIds)
        {
            // An empty array, including a call with no arguments, does nothing.
            for (int index = 0; index < notificationIds.Length; index++)
            {
                int notificationId = notificationIds[index];
                Intent intent = CreateAlarmIntent(notificationId);
                var flags = PendingIntentExtensions.WithImmutableFlag(PendingIntentFlags.CancelCurrent);
                // The rebuilt intent has the same component and action as the scheduled one, which
                // is what lets AlarmManager.Cancel match the pending alarm.
                var pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, intent, flags);
                GetAlarmManager().Cancel(pendingIntent);
                // Also removes the notification from the screen if the alarm has already fired and
                // shown it.
                NotificationManagerCompat.From(Application.Context).Cancel(notificationId);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets the opened application intent.
        /// </summary>
        /// <returns>The opened application intent.</returns>
        internal static Intent CreateLaunchIntent()
        {
            var packageName = Application.Context.PackageName;
            return Application.Context.PackageManager.GetLaunchIntentForPackage(packageName);
        }

        private static Intent CreateAlarmIntent(int notificationId)
        {
            var intent = new Intent(Application.Context, typeof(LocalNotificationReceiver));
            // The id suffix is what keeps each alarm's intent distinct; for id 7 the action is the
            // prefix followed by 7.
            intent.SetAction(StringTable3.Get(6446) + notificationId.ToString());
            return intent;
        }

        private static void EnsureNotificationChannel(string channelId)
        {
            // Notification channels exist only from API 26; earlier versions need no channel.
            if ((int)Build.VERSION.SdkInt < 26)
            {
                return;
            }

            // The channel name is the id itself, so that is what users see in system settings.
            var channel = new NotificationChannelCompat.Builder(channelId, NotificationManagerCompat.ImportanceDefault)
                .SetName(channelId)
                .SetShowBadge(true)
                .Build();
            NotificationManagerCompat.From(Application.Context).CreateNotificationChannel(channel);
        }

        private AlarmManager GetAlarmManager()
        {
            return Application.Context.GetSystemService(StringTable3.Get(6430)) as AlarmManager;
        }

        private long GetAlarmTime(DateTime time)
        {
            // Ticks from year 1 to 1970-01-01, which is 62,135,596,800 seconds.
            var epochOffset = new DateTime(1970, 1, 1) - DateTime.MinValue;
            // Local and unspecified kinds are converted from the local zone; a UTC value passes
            // through unchanged.
            var utcTime = TimeZoneInfo.ConvertTimeToUtc(time);
            var epochSeconds = epochOffset.TotalSeconds;
            // Shifting back by the epoch offset makes the remaining ticks count from 1970; for
            // 1970-01-01 00:00:01 UTC this leaves 10,000,000 ticks, which divided by 10,000 ticks
            // per millisecond gives 1000.
            var unixTime = utcTime.AddSeconds(-epochSeconds);
            return unixTime.Ticks / TimeSpan.TicksPerMillisecond;
        }

        private async Task SavePendingNotificationAsync(PendingNotification notification)
        {
            var storedNotifications = await this.storageService.Value.GetStringAsync(StringTable3.Get(6416)).ConfigureAwait(false);

            var notifications = NotificationSerializer.DeserializeList(storedNotifications);

            // If an equal entry is already stored, the stored one is kept and this one is not
            // added, so repeated scheduling does not duplicate the list.
            if (!notifications.Contains(notification))
            {
                notifications.Add(notification);
            }

            storedNotifications = NotificationSerializer.SerializeList(notifications);
            await this.storageService.Value.SaveStringAsync(StringTable3.Get(6416), storedNotifications).ConfigureAwait(false);
        }
    }
}
