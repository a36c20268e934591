/*
 * Shows local notifications at once, or schedules them as AlarmManager broadcasts to
 * LocalNotificationReceiver, and cancels both kinds by id. A scheduled item is first appended to a
 * serialized list in the secure key store, then serialized into the alarm intent's extras. Each
 * alarm's PendingIntent is matched by a receiver intent whose action ends in the id, so rebuilding
 * that intent for the same id finds the alarm again. CancelNotificationsAsync reads the stored
 * list to learn which ids were scheduled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims;

public class NotificationService : INotificationService2
{
    private const string ClaimKey = "claim";

    private const string HistoryKey = "claims.history";

    /// <summary>
    /// Resolved on first use. Only the scheduling and cancel-all paths read or write the stored
    /// list.
    /// </summary>
    private readonly Lazy<ISecureKeyStore> secureKeyStore;

    public bool CanNotify => true;

    public NotificationService(Lazy<ISecureKeyStore> keyStore)
    {
        secureKeyStore = keyStore;
    }

    public Task<bool> AreNotificationsAllowedAsync()
    {
        return Task.FromResult(NotificationManagerCompat.From(Application.Context).AreNotificationsEnabled());
    }

    public async Task PublishDelayedNotificationAsync(int id, DateTime delayTime, string title, string body)
    {
        Intent intent = NotificationService.CreateReceiverIntent(id);
        PendingNotification item = new PendingNotification
        {
            NotificationTitle = title,
            NotificationBody = body,
            Id = id,
            Delay = delayTime,
            Category = 2131231578
        };
        // The item is saved before the alarm is armed, so if saving throws, the call ends and no
        // alarm is set.
        await SaveToHistoryAsync(item).ConfigureAwait(continueOnCapturedContext: false);
        string serializedItem = NotificationSerializer.SerializeEntry(item);
        intent.PutExtra(ResourceStrings.GetString(29471), serializedItem);
        // CancelCurrent drops any earlier PendingIntent for the same id's action, so scheduling an
        // id again replaces its alarm and extras. The request code is always 0, so only the action
        // tells ids apart.
        PendingIntent broadcast = PendingIntent.GetBroadcast(Application.Context, 0, intent, PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.CancelCurrent));
        // The delay is an absolute time, not an interval. It becomes epoch milliseconds for the
        // wall-clock RtcWakeup alarm, which can wake the device.
        long triggerAtMillis = ToUnixMilliseconds(item.Delay);
        GetAlarmManager().Set(AlarmType.RtcWakeup, triggerAtMillis, broadcast);
    }

    public Task PublishNotificationAsync(int id, string title, string body)
    {
        string channelId = Application.Context.GetString(2131951689);
        EnsureChannel(channelId);
        Android.Graphics.Color color = new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099733));
        NotificationCompat.Builder builder = new NotificationCompat.Builder(Application.Context, channelId).SetContentTitle(title).SetContentText(body).SetAutoCancel(autoCancel: true).SetSmallIcon(2131231578).SetColor(color.ToArgb()).SetStyle(new NotificationCompat.BigTextStyle().BigText(body)).SetLights(color.ToArgb(), 1000, 500);
        Intent intent = NotificationService.CreateLaunchIntent();
        // Tapping opens the app's launch activity in a fresh task, clearing whatever task the app
        // had.
        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
        AndroidX.Core.App.TaskStackBuilder taskStackBuilder = AndroidX.Core.App.TaskStackBuilder.Create(Application.Context);
        taskStackBuilder.AddNextIntent(intent);
        PendingIntentFlags flags = PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.UpdateCurrent);
        // With request code 0 and UpdateCurrent, notifications whose launch intents match share
        // one PendingIntent, and the latest call replaces its extras.
        PendingIntent contentIntent = taskStackBuilder.GetPendingIntent(0, (int)flags);
        builder.SetContentIntent(contentIntent);
        NotificationManagerCompat.From(Application.Context).Notify(id, builder.Build());
        return Task.CompletedTask;
    }

    /// <summary>
    /// Builds the notification like the three-argument overload, but may also point the launch
    /// intent at the given URL.
    /// </summary>
    public Task PublishNotificationAsync(int id, string title, string body, string imageUrl)
    {
        string channelId = Application.Context.GetString(2131951689);
        EnsureChannel(channelId);
        Android.Graphics.Color color = new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, 2131099733));
        NotificationCompat.Builder builder = new NotificationCompat.Builder(Application.Context, channelId).SetContentTitle(title).SetContentText(body).SetAutoCancel(autoCancel: true).SetSmallIcon(2131231578)
            .SetColor(color.ToArgb())
            .SetStyle(new NotificationCompat.BigTextStyle().BigText(body))
            .SetBadgeIconType(1)
            .SetLights(color.ToArgb(), 1000, 500);
        Intent intent = NotificationService.CreateLaunchIntent();
        Android.Net.Uri uri = Android.Net.Uri.Parse(imageUrl);
        if (uri != null)
        {
            // Only a URL containing the resource-defined marker sets the intent's action, data and
            // extra; any other URL leaves the plain launch intent. Because action and data then
            // differ, that intent gets its own PendingIntent.
            if (imageUrl.Contains(ResourceStrings.GetString(29235)))
            {
                intent.SetAction(ResourceStrings.GetString(29237));
                intent.SetData(uri);
                intent.PutExtra(ResourceStrings.GetString(29264), ResourceStrings.GetString(29272));
            }
        }

        intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
        AndroidX.Core.App.TaskStackBuilder taskStackBuilder = AndroidX.Core.App.TaskStackBuilder.Create(Application.Context);
        taskStackBuilder.AddNextIntent(intent);
        PendingIntentFlags flags = PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.UpdateCurrent);
        PendingIntent contentIntent = taskStackBuilder.GetPendingIntent(0, (int)flags);
        builder.SetContentIntent(contentIntent);
        NotificationManagerCompat.From(Application.Context).Notify(id, builder.Build());
        return Task.CompletedTask;
    }

    /// <summary>
    /// The plain receiver intent here matches only an alarm armed with that same intent, so the
    /// per-id alarms of the items saved in history are cancelled as well; shown
    /// notifications are all removed.
    /// </summary>
    public async Task CancelNotificationsAsync()
    {
        Intent intent = new Intent(Application.Context, typeof(LocalNotificationReceiver));
        PendingIntent broadcast = PendingIntent.GetBroadcast(Application.Context, 0, intent, PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.CancelCurrent));
        GetAlarmManager().Cancel(broadcast);
        // The stored list is only read here and stays as it was after the call.
        string serializedHistory = await secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(29313)).ConfigureAwait(continueOnCapturedContext: false);
        foreach (PendingNotification item in NotificationSerializer.DeserializeList(serializedHistory))
        {
            await CancelNotificationAsync(item.Id).ConfigureAwait(continueOnCapturedContext: false);
        }

        NotificationManagerCompat.From(Application.Context).CancelAll();
    }

    /// <summary>
    /// An empty ids array does nothing. For each id, the receiver intent is rebuilt exactly as at
    /// scheduling, so the matching alarm is cancelled and any shown notification posted under that
    /// id is removed.
    /// </summary>
    public Task CancelNotificationAsync(params int[] ids)
    {
        for (int index = 0; index < ids.Length; index++)
        {
            int id = ids[index];
            Intent intent = CreateReceiverIntent(id);
            PendingIntent broadcast = PendingIntent.GetBroadcast(Application.Context, 0, intent, PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.CancelCurrent));
            GetAlarmManager().Cancel(broadcast);
            NotificationManagerCompat.From(Application.Context).Cancel(id);
        }

        return Task.CompletedTask;
    }

    internal static Intent CreateLaunchIntent()
    {
        string packageName = Application.Context.PackageName;
        return Application.Context.PackageManager.GetLaunchIntentForPackage(packageName);
    }

    private static Intent CreateReceiverIntent(int id)
    {
        // The id is appended to a fixed prefix, so id 42 gives the prefix followed by 42. Android
        // ignores extras when matching PendingIntents, so the action keeps each id's alarm
        // distinct.
        return new Intent(Application.Context, typeof(LocalNotificationReceiver)).SetAction(ResourceStrings.GetString(29291) + id);
    }

    private static void EnsureChannel(string channelId)
    {
        // Notification channels exist only from API 26. Creating a channel whose id already exists
        // does not duplicate it, so calling this before every post is allowed.
        if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
        {
            NotificationChannelCompat channel = new NotificationChannelCompat.Builder(channelId, 3).SetName(channelId).SetShowBadge(showBadge: true).Build();
            NotificationManagerCompat.From(Application.Context).CreateNotificationChannel(channel);
        }
    }

    private AlarmManager GetAlarmManager()
    {
        // The service name comes from a string resource, and the as-cast yields null if the result
        // is not an AlarmManager.
        return Application.Context.GetSystemService(ResourceStrings.GetString(29311)) as AlarmManager;
    }

    private long ToUnixMilliseconds(DateTime time)
    {
        // Local and unspecified times are treated as local and shifted to UTC; UTC times pass
        // unchanged.
        DateTime dateTime = TimeZoneInfo.ConvertTimeToUtc(time);
        // The span from DateTime.MinValue to the epoch is 62,135,596,800 seconds. Subtracting it
        // leaves ticks since the epoch, and dividing by 10,000 ticks per millisecond gives
        // milliseconds: one second past the epoch is 10,000,000 ticks, so 1000. A time before the
        // epoch makes AddSeconds throw.
        TimeSpan timeSpan = new DateTime(1970, 1, 1) - DateTime.MinValue;
        double totalSeconds = timeSpan.TotalSeconds;
        DateTime sinceEpoch = dateTime.AddSeconds(0.0 - totalSeconds);
        return sinceEpoch.Ticks / 10000;
    }

    private async Task SaveToHistoryAsync(PendingNotification item)
    {
        string serializedHistory = await secureKeyStore.Value.GetStringAsync(ResourceStrings.GetString(29313)).ConfigureAwait(continueOnCapturedContext: false);
        List<PendingNotification> history = NotificationSerializer.DeserializeList(serializedHistory);
        // An item that is already in the list is not added again. Equality here depends on how
        // PendingNotification defines it.
        if (!history.Contains(item))
        {
            history.Add(item);
        }

        serializedHistory = NotificationSerializer.SerializeList(history);
        await secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(29313), serializedHistory).ConfigureAwait(continueOnCapturedContext: false);
    }
}
