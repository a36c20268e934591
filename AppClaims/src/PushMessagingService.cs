/*
 * Handles Firebase Cloud Messaging callbacks as an Android service. New tokens are passed to the
 * registration service in the background, and incoming messages are routed by their shape.
 * Messages that carry a notification block are only logged. Data-only messages either go down the
 * personalization path, gated by a stored flag, or are parsed into a payload and alert pair that
 * is shown when the stored user hash allows it and is then reported to the status hub. Both
 * display paths end in SendNotification, which on API 26+ creates the channel chosen by the panel
 * state before posting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Autofac;
using Firebase.Messaging;
using Newtonsoft.Json;
using Exception = System.Exception;

namespace App.Claims
{
    /// <summary>
    /// Exported = false keeps other apps from starting the service, while the intent filter on the
    /// messaging event action lets Firebase deliver its callbacks here.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushMessagingService : FirebaseMessagingService
    {
        /// <summary>
        /// Notification ID.
        /// </summary>
#pragma warning disable SA1300 // Element should begin with upper-case letter
        public const int NotificationId = 8738;
#pragma warning restore SA1300 // Element should begin with upper-case letter
#pragma warning disable SA1203 // Constants should appear before fields
        private const string FirebaseLogFormat = "Push Notifications Log: ";
        // Both channels built in SendNotification get this importance, whichever panel state is
        // requested.
        private const NotificationImportance DefaultChannelImportance = NotificationImportance.Max;
#pragma warning restore SA1203 // Constants should appear before fields

        // Each Lazy resolves its service from the Autofac container only on first .Value, so
        // building the service resolves nothing, and a message path touches only the services it
        // uses.
        private readonly Lazy<FallbackStoreFactory> preferencesRepository;
        private readonly Lazy<IExceptionLogger> _logger;
        private readonly Lazy<IPushNotificationRegistration> pushNotificationRegistration;
        private readonly Lazy<IStatusHubLogger> _statusHubProvider;
        private readonly Lazy<IMessagingService> _messagingService;
        private readonly Lazy<IDeviceService> _deviceService;
        private readonly Lazy<IBackstackNavigationService> _navigationService;
        private readonly Lazy<IAnalyticsService> _analyticsService;
        private readonly Lazy<IStorageService> _storageService;

        public PushMessagingService()
        {
            preferencesRepository = new Lazy<FallbackStoreFactory>(() => ContainerBootstrap.Container.Resolve<FallbackStoreFactory>());
            _logger = new Lazy<IExceptionLogger>(() => ContainerBootstrap.Container.Resolve<IExceptionLogger>());
            pushNotificationRegistration = new Lazy<IPushNotificationRegistration>(() => ContainerBootstrap.Container.Resolve<IPushNotificationRegistration>());
            _statusHubProvider = new Lazy<IStatusHubLogger>(() => ContainerBootstrap.Container.Resolve<IStatusHubLogger>());
            _messagingService = new Lazy<IMessagingService>(() => ContainerBootstrap.Container.Resolve<IMessagingService>());
            _deviceService = new Lazy<IDeviceService>(() => ContainerBootstrap.Container.Resolve<IDeviceService>());
            _navigationService = new Lazy<IBackstackNavigationService>(() => ContainerBootstrap.Container.Resolve<IBackstackNavigationService>());
            _analyticsService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            _storageService = new Lazy<IStorageService>(() => ContainerBootstrap.Container.Resolve<IStorageService>());
        }

        // ReSharper disable once SimilarSimpleWrapperConstructors
        public PushMessagingService(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            // Must stay identical to the default constructor, because the runtime can create the
            // service through this JNI-handle constructor, and any field set only there would stay
            // null.
            preferencesRepository = new Lazy<FallbackStoreFactory>(() => ContainerBootstrap.Container.Resolve<FallbackStoreFactory>());
            _logger = new Lazy<IExceptionLogger>(() => ContainerBootstrap.Container.Resolve<IExceptionLogger>());
            pushNotificationRegistration = new Lazy<IPushNotificationRegistration>(() => ContainerBootstrap.Container.Resolve<IPushNotificationRegistration>());
            _statusHubProvider = new Lazy<IStatusHubLogger>(() => ContainerBootstrap.Container.Resolve<IStatusHubLogger>());
            _messagingService = new Lazy<IMessagingService>(() => ContainerBootstrap.Container.Resolve<IMessagingService>());
            _deviceService = new Lazy<IDeviceService>(() => ContainerBootstrap.Container.Resolve<IDeviceService>());
            _navigationService = new Lazy<IBackstackNavigationService>(() => ContainerBootstrap.Container.Resolve<IBackstackNavigationService>());
            _analyticsService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            _storageService = new Lazy<IStorageService>(() => ContainerBootstrap.Container.Resolve<IStorageService>());
        }

        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            // The returned task is discarded, so the callback returns at once and nothing here
            // waits for or inspects the registration result.
            _ = Task.Run(async () =>
            {
                await pushNotificationRegistration.Value.RegisterPnsHandleAsync(token);
            }).ConfigureAwait(false);
        }

        // ReSharper disable once CyclomaticComplexity
        public override async void OnMessageReceived(RemoteMessage message)
        {
            // Because the method is async void, Firebase regains control at the first await, and
            // this try/catch is the only handler for anything thrown later, so every failure ends
            // up in the exception logger.
            try
            {
                RemoteMessage.Notification remoteMessageNotification = message?.GetNotification();

                // Only data-only messages are processed further. For example, a null message gives
                // a null notification and null data, so it is logged as "received message without
                // data".
                if (remoteMessageNotification == null)
                {
                    if (message?.Data != null)
                    {
                        await ProcessMessageAsync(message);
                    }
                    else
                    {
                        await _logger.Value.LogHandledExceptionAsync(new Exception($"Push Notifications Log: received message without data {message}"));
                    }

                    return;
                }

                string remoteNotificationMessage = string.Empty;

                // If the key is missing, TryGetValue sets the out value to null, which the
                // IsNullOrEmpty check below treats the same as an empty body.
                message?.Data?.TryGetValue("gcm.notification.body", out remoteNotificationMessage);

                string notificationLog = string.IsNullOrEmpty(remoteNotificationMessage)
                    ? $"Push Notifications Log: receive push notification no body is present title is {remoteMessageNotification?.Title}"
                    : $"Push Notifications Log: receive push notification content: {remoteNotificationMessage}";

                // The content is logged through the exception logger as a handled exception; this
                // branch never displays anything itself.
                await _logger.Value.LogHandledExceptionAsync(new Java.Lang.Exception(notificationLog));
            }
            catch (Exception e)
            {
                await _logger.Value.LogHandledExceptionAsync(e);
            }
        }

        private async Task ProcessMessageAsync(RemoteMessage message)
        {
            // A message that matches the marker check never reaches payload parsing, dispatch or
            // status hub logging.
            if (IsTealiumPayload(message))
            {
                await HandleTealiumPushAsync();
            }
            else
            {
                await NewPushReceivedAsync(message);
            }
        }

        private async Task HandleTealiumPushAsync()
        {
            // If the stored flag is empty, the message is dropped without any log entry.
            if (await IsFlagSetAsync())
            {
                HandleTealiumPersonalization();
            }
        }

        private async Task NewPushReceivedAsync(RemoteMessage message)
        {
            // ParsePayload has already logged any failure and returned null, so an unparsable
            // message is dropped here.
            var notificationData = ParsePayload(message.Data);
            if (notificationData != null)
            {
                await DispatchNotificationAsync(notificationData);
            }
        }

        private async Task<bool> IsFlagSetAsync()
        {
            // Any non-empty stored value counts as set, so even a stored "false" enables the
            // personalization path.
            return !string.IsNullOrEmpty(await _storageService.Value.GetStringAsync("PushPersonalizationKey"));
        }

        private PlatformServices ParsePayload(IDictionary<string, string> data)
        {
            try
            {
                // The data map is copied into a Dictionary and serialized as one flat JSON object,
                // then deserialized twice, so PushPayload and PushAlert each take their own
                // properties from the same keys and ignore the rest.
                string json = JsonConvert.SerializeObject(data.ToDictionary(x => x.Key, x => x.Value));
                var dataPayload = JsonConvert.DeserializeObject<PushPayload>(json);
                var alert = JsonConvert.DeserializeObject<PushAlert>(json);
                // Extra data is passed on only when it is present and non-empty.
                if (!string.IsNullOrEmpty(dataPayload?.ExtraData))
                {
                    HandleExtraData(dataPayload.ExtraData);
                }

                return new PlatformServices { PrimaryDependency = dataPayload, SecondaryDependency = alert };
            }
            catch (Exception e)
            {
                _logger.Value.LogHandledException(e);
                return null;
            }
        }

        private void HandleExtraData(string extraData)
        {
        }

        private async Task DispatchNotificationAsync(PlatformServices notification)
        {
            // Silent notifications skip display but still reach the status hub call below; other
            // notifications are displayed only if ShouldShowNotificationAsync agrees.
            if (!notification.PrimaryDependency.IsSilentNotification)
            {
                if (await ShouldShowNotificationAsync(notification))
                {
                    ShowNotification(notification);
                }
            }

            // This runs whether or not a notification was displayed, so the status hub records
            // every parsed payload.
            await _statusHubProvider.Value.LogToStatusHubAsync(notification.PrimaryDependency, true, System.Threading.CancellationToken.None);
        }

        private async Task<bool> ShouldShowNotificationAsync(PlatformServices notification)
        {
            try
            {
                // This check runs before the targeting flag, so with no stored user hash nothing
                // is shown, not even untargeted payloads.
                var userHash = await ((IPreferenceStore)preferencesRepository.Value).GetStringAsync(StringTable3.GetString(39204));
                if (string.IsNullOrWhiteSpace(userHash))
                {
                    return false;
                }

                // This is is a flag that determines whether the current payload is for a targetted user.
                if (!notification.PrimaryDependency.IsTargetedToUser)
                {
                    return true;
                }

                // A targeted payload without a usable member hash is never shown.
                if (!TryGetMemberHash(notification, out var hash))
                {
                    return false;
                }

                // Checks to see if the notification payload hash matches that of the user logged in.
                if (StringHelper.EqualsIgnoreCase(userHash, hash))
                {
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                // A failure while reading preferences only suppresses the display, because
                // DispatchNotificationAsync goes on to log to the status hub.
                await _logger.Value.LogHandledExceptionAsync(e);
                return false;
            }
        }

        private bool TryGetMemberHash(PlatformServices notification, out string hash)
        {
            hash = null;
            var memberHash = notification.PrimaryDependency.MemberHash;
            // A whitespace-only hash such as "  " counts as absent: the method returns false and
            // hash stays null.
            if (string.IsNullOrWhiteSpace(memberHash))
            {
                return false;
            }

            hash = memberHash;
            return true;
        }

        private bool IsTealiumPayload(RemoteMessage message)
        {
            if (message.Data == null)
            {
                return false;
            }

            var data = message.Data;
            // One value containing the marker substring is enough to classify the whole message,
            // whatever its key; Contains here is an ordinal, case-sensitive match.
            return data.Values.Any(x => x.Contains("com.tealium.push"));
        }

        private void HandleTealiumPersonalization()
        {
            // On the login page nothing happens: no analytics event, no count change and no
            // notification.
            if (_navigationService.Value.CurrentPageKey == Constants.CurrentPageLoginLocator)
            {
                return;
            }

            _analyticsService.Value.LogEvent(StringTable.Text357, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text011, StringTable.Text369),
            }, false, false, null);

            // The pending count is raised before the foreground check, so it increases whether the
            // app is visible or not.
            _messagingService.Value.IncrementPendingMessagesCountAsync(true);

            var processInfo = new ActivityManager.RunningAppProcessInfo();
            // GetMyMemoryState fills processInfo for the current process; a Foreground or Visible
            // importance means the user is in the app, so a short vibration replaces the system
            // notification.
            ActivityManager.GetMyMemoryState(processInfo);

            if (processInfo.Importance == Importance.Foreground || processInfo.Importance == Importance.Visible)
            {
                // app is currently in foreground mode.
                _deviceService.Value.Vibrate(VibrationPattern.Short);
                return;
            }

            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // This action makes the intent differ from those built in ShowNotification, so the two
            // kinds of PendingIntent don't match and UpdateCurrent never overwrites one with the
            // other, even though both use request code 0.
            intent.SetAction("PersonalizedPushAction");
            intent.PutExtra("NotificationSource", "Personalized");
            PendingIntentFlags pendingIntentFlags = PendingIntentExtensions.WithImmutableFlag(PendingIntentFlags.UpdateCurrent);
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, pendingIntentFlags);

            string title = GetString(2131952760);
            string body = GetString(2131952759);
            // Expanded routes the notification to the immediate channel and to the fixed
            // NotificationId.
            SendNotification(title, body, pendingIntent, PanelState.Expanded);
        }

        private void ShowNotification(PlatformServices notification)
        {
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // The deep-link action and extras are added only when the redirect schema isn't blank;
            // otherwise the intent carries no action at all.
            if (!string.IsNullOrWhiteSpace(notification.PrimaryDependency?.AppRedirectToSchema))
            {
                HandleDeeplinkingIntent(notification, intent);
            }

            intent.PutExtra(Constants.NotificationCorrelationId, notification.PrimaryDependency?.CorrelationId ?? string.Empty);
            intent.PutExtra(Constants.NotificationCategoryId, notification.PrimaryDependency?.CategoryTag ?? string.Empty);
            // Invariant culture keeps the format of the received timestamp independent of the
            // device locale.
            intent.PutExtra(Constants.NotificationReceivedDate, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));

            // Need to use PendingIntent.FLAG_IMMUTABLE due to on Android 31 or higher app can be crashed.
            PendingIntentFlags pendingIntentFlags = PendingIntentExtensions.WithImmutableFlag(PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            // Request code 0 and the same target activity are used for every notification. With
            // equal action and data, PendingIntents match each other, so UpdateCurrent replaces the
            // extras of an older one that has not been tapped yet.
            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, pendingIntentFlags);

            // A missing alert gives an empty title and body, and the notification is still posted.
            SendNotification(notification.SecondaryDependency?.Title ?? string.Empty, notification.SecondaryDependency?.Body ?? string.Empty, pendingIntent);
        }

        private static void HandleDeeplinkingIntent(PlatformServices payload, Intent intent)
        {
            intent.SetAction(Constants.NotificationActionResumeApp);
            intent.PutExtra(Constants.NotificationDeeplinkingData, payload.PrimaryDependency.AppRedirectToSchema);
            intent.PutExtra(Constants.MemberHashKey, payload.PrimaryDependency.MemberHash);
        }

        private void SendNotification(string title, string body, PendingIntent pendingIntent, PanelState panelState = PanelState.Collapsed)
        {
            // This notification builder points to the default notification channel
            // and it is the app notification preferences
            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
            // The sound URI is applied only through the channel on API 26+; below that,
            // SetDefaults(DefaultAll) supplies the sound, vibration and lights.
            Android.Net.Uri defaultSoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            // Expanded selects the immediate channel ID and any other state the default one; the
            // same ID is used both for the builder and for the channel created below.
            string defaultChannelId = panelState == PanelState.Expanded
                ? GetString(MyBravavel.Prod.Resource.String.push_notification_immediate_channel_id)
                : GetString(MyBravavel.Prod.Resource.String.default_notification_channel_id);

            NotificationCompat.Builder builder = new NotificationCompat.Builder(this, defaultChannelId)
                .SetSmallIcon(MyBravavel.Prod.Resource.Drawable.ic_stat_b_notification_icon)
                .SetContentTitle(title)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(body))
                .SetContentText(body)
                .SetPriority(NotificationCompat.PriorityMax)
                .SetContentIntent(pendingIntent)
                .SetDefaults(NotificationCompat.DefaultAll)
                .SetVibrate(new long[0])
                .SetAutoCancel(true);

            // Notification channels exist only from API 26 (O), so older devices post with the
            // builder settings alone.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationChannel defaultNotificationChannel;
                // The two branches differ only in the name and description resources; lights,
                // vibration, sound and the other settings are shared below.
                if (panelState == PanelState.Expanded)
                {
                    defaultNotificationChannel = new NotificationChannel(defaultChannelId, GetString(MyBravavel.Prod.Resource.String.really_immediate_notification_channel_name), DefaultChannelImportance)
                    {
                        LightColor = (int)Color.Gray,
                    };
                    defaultNotificationChannel.Description = GetString(MyBravavel.Prod.Resource.String.notification_description_immediate);
                    builder.SetChannelId(defaultChannelId);
                }
                else
                {
                    defaultNotificationChannel = new NotificationChannel(defaultChannelId, GetString(MyBravavel.Prod.Resource.String.delayed_notification_channel_name), DefaultChannelImportance)
                    {
                        LightColor = (int)Color.Gray,
                    };
                    defaultNotificationChannel.Description = GetString(MyBravavel.Prod.Resource.String.notification_description_delayed);
                    builder.SetChannelId(defaultChannelId);
                }

                defaultNotificationChannel.EnableLights(true);
                defaultNotificationChannel.SetBypassDnd(true);
                defaultNotificationChannel.LockscreenVisibility = NotificationVisibility.Public;
                defaultNotificationChannel.SetShowBadge(true);
                defaultNotificationChannel.EnableVibration(true);
                // Android reads this as alternating off and on times in milliseconds: wait 100,
                // vibrate 200, wait 300, vibrate 400.
                defaultNotificationChannel.SetVibrationPattern(new long[] { 100, 200, 300, 400 });

                AudioAttributes audioAttributes = new AudioAttributes.Builder()
                    .SetContentType(AudioContentType.Sonification)
#pragma warning disable CA1416
#pragma warning disable IDE0004 // Cast is necessary
                   .SetUsage(AudioUsageKind.Notification)
#pragma warning restore IDE0004 // Cast is necessary
                   .Build();
                defaultNotificationChannel.SetSound(defaultSoundUri, audioAttributes);

                if (notificationManager != null)
                {
                    // Creating a channel whose ID already exists only updates its name and
                    // description; Android keeps the importance, sound, vibration and DND settings
                    // from first creation, so changes above reach only channels that don't exist
                    // yet.
                    notificationManager.CreateNotificationChannel(defaultNotificationChannel);
                }
            }

            // Notifying with an ID that is already posted replaces that notification, so at most
            // one expanded and one collapsed notification from this service are visible at a time.
            var notificationId = panelState == PanelState.Expanded ? NotificationId : 0;
            notificationManager?.Notify(notificationId, builder.Build());
        }
    }
}
