using Android.Content;
using AndroidX.Core.App;

namespace App.Claims
{
    /// <summary>
    /// Creates the app's notification channel at start-up; channels exist only from API 26.
    /// </summary>
    internal static class NotificationChannels
    {
        public static void Create(Context context, string channelId, string channelName)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt < 26)
            {
                return;
            }

            NotificationChannelCompat channel = new NotificationChannelCompat.Builder(channelId, 3).SetName(channelName).SetShowBadge(showBadge: true).Build();
            NotificationManagerCompat.From(context).CreateNotificationChannel(channel);
        }
    }
}
