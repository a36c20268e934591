/*
 * Handles Firebase Cloud Messaging callbacks on Android. A refreshed token is passed to a
 * registrar. Each incoming message is logged if it carries a notification payload, routed by its
 * data payload if it has one, and otherwise logged as unusable. Data messages with a marker string
 * in any value take a chat path, gated on a stored key and on whether the chat or the app is
 * visible; all other data messages must pass a silence check and a recipient check. Both paths
 * parse the data map, build a HostActivity intent with redirect and tracking extras, post it on
 * one of two channels and report to the status hub.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Firebase.Messaging;
using Newtonsoft.Json;
using Exception = System.Exception;

namespace App.Claims
{
    /// <summary>
    /// Not exported, so only the system's Firebase messaging event, and not other apps, can start
    /// this service.
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class PushMessagingService : FirebaseMessagingService
    {
        // Static, so all service instances share it; it holds the id of the most recently posted
        // notification and is overwritten on each post.
        private static int notificationId;

        private const string SchemeSeparator = "://";

        // Gives every tap intent its own request code, so notifications never share one.
        private static int pendingIntentRequestCode;

        /// <summary>
        /// Gets the Notification ID
        /// </summary>
        public static int NotificationId
        {
            get
            {
                return notificationId;
            }

            // Writable only inside the class: PostNotification sets it just before Notify, so
            // readers always see the id of the last posted notification.
            private set
            {
                notificationId = value;
            }
        }

        private const string LogPrefix = "Push Notifications Log: ";

        // Both channels use this importance; once Android has created a channel, creating it again
        // with the same id does not change the importance the device already keeps for it.
        private const NotificationImportance NotificationChannelImportance = NotificationImportance.Max;

        // Each dependency is wrapped in Lazy, so the shared container is queried only when a
        // callback first needs that service, not when Android constructs the service.
        private readonly Lazy<IAppLifetimeSharedKeystore> appLifetimeKeystore;

        private readonly Lazy<ILoggingService> loggingService;

        private readonly Lazy<IPnsHandleRegistrar> pnsHandleRegistrar;

        private readonly Lazy<IStatusHub> statusHub;

        private readonly Lazy<IChatService> chatService;

        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;

        private readonly Lazy<INavigationService> navigationService;

        private readonly Lazy<IAnalyticsTracker> analyticsTracker;

        private readonly Lazy<ISecureKeyStore> secureKeyStore;

        // Android uses this constructor when it starts the service.
        public PushMessagingService() : base()
        {
            appLifetimeKeystore = new Lazy<IAppLifetimeSharedKeystore>(() => ContainerSetup.Container.Resolve<IAppLifetimeSharedKeystore>());
            loggingService = new Lazy<ILoggingService>(() => ContainerSetup.Container.Resolve<ILoggingService>());
            pnsHandleRegistrar = new Lazy<IPnsHandleRegistrar>(() => ContainerSetup.Container.Resolve<IPnsHandleRegistrar>());
            statusHub = new Lazy<IStatusHub>(() => ContainerSetup.Container.Resolve<IStatusHub>());
            chatService = new Lazy<IChatService>(() => ContainerSetup.Container.Resolve<IChatService>());
            deviceCapabilities = new Lazy<IDeviceCapabilities>(() => ContainerSetup.Container.Resolve<IDeviceCapabilities>());
            navigationService = new Lazy<INavigationService>(() => ContainerSetup.Container.Resolve<INavigationService>());
            analyticsTracker = new Lazy<IAnalyticsTracker>(() => ContainerSetup.Container.Resolve<IAnalyticsTracker>());
            secureKeyStore = new Lazy<ISecureKeyStore>(() => ContainerSetup.Container.Resolve<ISecureKeyStore>());
        }

        // The runtime uses this constructor when it wraps an existing Java instance; readonly
        // fields can only be set in a constructor, so both constructors set up the same resolvers.
        public PushMessagingService(IntPtr javaReference, JniHandleOwnership transfer) :
 base(javaReference, transfer)
        {
            appLifetimeKeystore = new Lazy<IAppLifetimeSharedKeystore>(() => ContainerSetup.Container.Resolve<IAppLifetimeSharedKeystore>());
            loggingService = new Lazy<ILoggingService>(() => ContainerSetup.Container.Resolve<ILoggingService>());
            pnsHandleRegistrar = new Lazy<IPnsHandleRegistrar>(() => ContainerSetup.Container.Resolve<IPnsHandleRegistrar>());
            statusHub = new Lazy<IStatusHub>(() => ContainerSetup.Container.Resolve<IStatusHub>());
            chatService = new Lazy<IChatService>(() => ContainerSetup.Container.Resolve<IChatService>());
            deviceCapabilities = new Lazy<IDeviceCapabilities>(() => ContainerSetup.Container.Resolve<IDeviceCapabilities>());
            navigationService = new Lazy<INavigationService>(() => ContainerSetup.Container.Resolve<INavigationService>());
            analyticsTracker = new Lazy<IAnalyticsTracker>(() => ContainerSetup.Container.Resolve<IAnalyticsTracker>());
            secureKeyStore = new Lazy<ISecureKeyStore>(() => ContainerSetup.Container.Resolve<ISecureKeyStore>());
        }

        // Returns at once; registration of the token runs on the thread pool and its result is not
        // awaited here.
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            Task.Run(async () =>
            {
                await this.pnsHandleRegistrar.Value.RegisterPnsHandleAsync(token);
            }).ConfigureAwait(false);
        }

        // An async void override, so every step is wrapped in try/catch and failures are logged
        // rather than left to escape the callback.
        public override async void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                var notification = message?.GetNotification();
                // Messages with a notification payload are only logged here; this code does not
                // show them.
                if (notification is not null)
                {
                    string entryId = string.Empty;
                    // On a missed key, TryGetValue writes null into entryId; the empty starting
                    // value survives only when Data is null and the call is skipped.
                    message?.Data?.TryGetValue(ResourceStrings.GetString(30058), out entryId);

                    string detail = !string.IsNullOrEmpty(entryId)
                        ? ResourceStrings.GetString(30069) + message?.GetNotification()?.Title
                        : ResourceStrings.GetString(30085) + entryId;

                    // Records receipt as a handled exception, with the detail text in the wrapped
                    // Java exception's message.
                    await this.loggingService.Value.LogHandledExceptionAsync(new Java.Lang.Exception(ResourceStrings.GetString(30101) + detail));
                }
                else if (message?.Data is not null)
                {
                    await this.RouteMessageAsync(message);
                }
                else
                {
                    // Reached when the message has neither a notification nor data; the message's
                    // ToString output is kept in the log text.
                    await this.loggingService.Value.LogHandledExceptionAsync(new Exception($"{ResourceStrings.GetString(30203)}{message}"));
                }
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
            }
        }

        // The marker test picks the chat path (DispatchMessageAsync) or the generic path
        // (ProcessMessageAsync), and the two are never both taken.
        private async Task RouteMessageAsync(RemoteMessage message)
        {
            if (this.ContainsMarker(message))
            {
                await this.DispatchMessageAsync(message);
            }
            else
            {
                await this.ProcessMessageAsync(message);
            }
        }

        private async Task ProcessMessageAsync(RemoteMessage message)
        {
            // A null context means parsing failed and was already logged, so the message is
            // dropped.
            var context = this.ParseNotification(message.Data);
            if (context != null)
            {
                await this.HandleNotificationAsync(context);
            }
        }

        private async Task<bool> HasStoredValueAsync()
        {
            // The cast reaches GetStringAsync through IDataStore; a missing or empty value under
            // this key makes the result false.
            var storedValue = await ((IDataStore)this.secureKeyStore.Value).GetStringAsync(ResourceStrings.GetString(30008));
            return !string.IsNullOrEmpty(storedValue);
        }

        // Serializes the data map to JSON once and reads that JSON into two types, each taking the
        // keys that match its own properties. For example, one map produces both Source and Target
        // from the same keys. Any serialization error is logged and gives null.
        private RatingContext ParseNotification(IDictionary<string, string> data)
        {
            try
            {
                // Copying into a Dictionary gives Json.NET a plain key/value map, which it writes
                // as one JSON object whose property names are the data keys.
                string json = JsonConvert.SerializeObject(data.ToDictionary(pair => pair.Key, pair => pair.Value));
                PushNotificationData source = JsonConvert.DeserializeObject<PushNotificationData>(json);
                NotificationContent target = JsonConvert.DeserializeObject<NotificationContent>(json);

                if (source is not null && !string.IsNullOrEmpty(source.ExtraData))
                {
                    this.HandleExtraData(source.ExtraData);
                }

                return new RatingContext
                {
                    Source = source,
                    Target = target
                };
            }
            catch (System.Exception ex)
            {
                this.loggingService.Value.LogHandledException(ex);
                return null;
            }
        }

        private void HandleExtraData(string extraData)
        {
        }

        // Drops silent notifications and those not meant for the current user. The notification is
        // posted before the status hub report, so a failed post skips the report; the outer try
        // also covers failures in the checks themselves.
        private async Task HandleNotificationAsync(
            RatingContext context)
        {
            try
            {
                if (!context.Source.IsSilentNotification && await this.IsTargetedAtCurrentUserAsync(context))
                {
                    try
                    {
                        this.ShowNotification(context);

                        await this.statusHub.Value.LogToStatusHubAsync(context.Source, true, CancellationToken.None, null);
                    }
                    catch (System.Exception ex)
                    {
                        this.loggingService.Value.LogHandledException(ex);
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.loggingService.Value.LogHandledException(ex);
            }
        }

        // Decision table: empty stored value gives false in every case; a broadcast
        // (IsTargetedToUser false) gives true; a targeted message without HashedOid gives false;
        // otherwise RecipientMatcher decides. Any error is logged and gives false, which
        // suppresses the notification.
        private async Task<bool> IsTargetedAtCurrentUserAsync(RatingContext context)
        {
            try
            {
                var storedValue = await ((IDataStore)this.secureKeyStore.Value).GetStringAsync(ResourceStrings.GetString(29951));
                if (string.IsNullOrWhiteSpace(storedValue))
                {
                    return false;
                }

                if (!context.Source.IsTargetedToUser)
                {
                    return true;
                }

                if (!TryGetHashedOid(context, out string hashedOid))
                {
                    return false;
                }

                if (RecipientMatcher.IsMatch(storedValue, hashedOid))
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex);
                return false;
            }
        }

        // Treats a null, empty or whitespace HashedOid as missing; on failure the out value is
        // null.
        private static bool TryGetHashedOid(RatingContext context, out string hashedOid)
        {
            hashedOid = null;
            string value = context.Source.HashedOid;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            hashedOid = value;
            return true;
        }

        // Checks each data value for the marker substring with ordinal comparison and stops at the
        // first hit; a null Data map gives false.
        private bool ContainsMarker(RemoteMessage message)
        {
            if (message.Data is null)
            {
                return false;
            }

            var found = false;

            foreach (var value in message.Data?.Values)
            {
                if (value.Contains(ResourceStrings.GetString(29749)))
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        // Order matters: parse, then the stored-value gate, then show, then report. Unlike the
        // generic path, this path has no silence or recipient check, and the report is sent even
        // when ShowChatNotification returns early without posting.
        private async Task DispatchMessageAsync(RemoteMessage message)
        {
            RatingContext context = this.ParseNotification(message.Data);
            if (context == null)
            {
                return;
            }

            if (!await this.HasStoredValueAsync())
            {
                return;
            }

            this.ShowChatNotification(context);
            await this.statusHub.Value.LogToStatusHubAsync(context.Source, true, CancellationToken.None, null);
        }

        // Posts nothing while the chat is visible, and only vibrates briefly while the app is in
        // the foreground or visible. Otherwise it posts on the Dark channel.
        private void ShowChatNotification(RatingContext context)
        {
            if (this.chatService.Value.CheckIfChatIsVisible())
            {
                return;
            }

            if (this.IsAppInForeground())
            {
                this.deviceCapabilities.Value.Vibrate(VibrationType.Short);
                return;
            }

            // Create a new Intent to start the HostActivity
            Intent intent = new Intent(this, typeof(HostActivity));
            // ClearTop makes Android clear the activities above an existing HostActivity in its
            // task and bring that HostActivity to the front, instead of stacking a new copy.
            intent.AddFlags(ActivityFlags.ClearTop);
            // This fixed key/value pair is the only extra that separates chat-path intents from
            // those built by ShowNotification.
            intent.PutExtra(ResourceStrings.GetString(29776), ResourceStrings.GetString(29800));
            if (!string.IsNullOrWhiteSpace(context.Source?.AppRedirectToSchema))
            {
                AddRedirectExtras(context, intent);
            }

            this.AddTrackingExtras(context, intent);

            PendingIntent pendingIntent = this.CreatePendingIntent(intent);

            var title = context.Target?.Title ?? string.Empty;
            var body = context.Target?.Body ?? string.Empty;
            this.PostNotification(title, body, pendingIntent, ToolbarStyle.Dark);
        }

        // GetMyMemoryState fills the info for this app's own process; both the Foreground and the
        // Visible importance count as in the foreground.
        private bool IsAppInForeground()
        {
            ActivityManager.RunningAppProcessInfo processInfo = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(processInfo);
            if (processInfo.Importance == Importance.Foreground)
            {
                return true;
            }

            return processInfo.Importance == Importance.Visible;
        }

        // Same intent building as the chat path, but with no visibility checks, and it posts on
        // the Light channel.
        private void ShowNotification(RatingContext context)
        {
            Intent intent = new Intent(this, typeof(HostActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            if (!string.IsNullOrWhiteSpace(context.Source?.AppRedirectToSchema))
            {
                AddRedirectExtras(context, intent);
            }

            this.AddTrackingExtras(context, intent);

            PendingIntent pendingIntent = this.CreatePendingIntent(intent);

            var title = context.Target?.Title ?? string.Empty;
            var body = context.Target?.Body ?? string.Empty;
            this.PostNotification(title, body, pendingIntent, ToolbarStyle.Light);
        }

        // Missing values become empty strings, so every tracking key is always present. The UTC
        // timestamp uses the invariant culture, so its text does not depend on the device's
        // locale.
        private void AddTrackingExtras(RatingContext context, Intent intent)
        {
            intent.PutExtra(ResourceStrings.GetString(29819), context.Source?.CorrelationId ?? string.Empty);
            intent.PutExtra(ResourceStrings.GetString(29834), context.Source?.CategoryTag ?? string.Empty);
            intent.PutExtra(ResourceStrings.GetString(29847), DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            intent.PutExtra(ResourceStrings.GetString(29857), context.Source?.ExtraData ?? string.Empty);
        }

        // Interlocked makes the increment atomic across concurrent callbacks, so the first code is
        // 1 and the next is 2. Distinct codes stop UpdateCurrent from rewriting the extras of an
        // earlier notification's pending intent. OneShot lets each pending intent fire only once.
        private PendingIntent CreatePendingIntent(Intent intent)
        {
            var flags = PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);
            return PendingIntent.GetActivity(this, Interlocked.Increment(ref pendingIntentRequestCode), intent, flags);
        }

        private async void PostNotification(
            string title,
            string body,
            PendingIntent contentIntent,
            ToolbarStyle kind = ToolbarStyle.Light)
        {
            var notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);

            var soundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            // The style picks one of two channel ids from string resources; the channel built
            // below must use the same id.
            var channelId = kind == ToolbarStyle.Dark
                ? this.GetString(2131952793)
                : this.GetString(2131952154);

            // The builder's priority, defaults and vibration apply below Android 8; from Android 8
            // on, the channel's settings take over.
            NotificationCompat.Builder builder = new NotificationCompat.Builder(this, channelId)
                  .SetSmallIcon(2131231578)
                  .SetContentTitle(title)
                  .SetStyle(new NotificationCompat.BigTextStyle().BigText(body))
                  .SetContentText(body)
                  .SetPriority(NotificationCompat.PriorityMax)
                  .SetContentIntent(contentIntent)
                  .SetDefaults(-1)
                  .SetVibrate(new long[0])
                  .SetAutoCancel(true);

            // Notification channels exist only from Android 8 (API 26); the channel is created
            // before Notify on every post, and repeating the call with an existing id keeps the
            // user's own settings for that channel.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                NotificationChannel channel;

                if (kind == ToolbarStyle.Dark)
                {
                    channel = new NotificationChannel(
                        channelId,
                        this.GetString(2131952794),
                        NotificationChannelImportance)
                    { LightColor = Color.Gray.ToArgb() };
                    channel.Description = this.GetString(2131952792);
                }
                else
                {
                    channel = new NotificationChannel(
                       channelId,
                       this.GetString(2131952155),
                       NotificationChannelImportance)
                    { LightColor = Color.Gray.ToArgb() };
                    channel.Description = this.GetString(2131952153);
                }

                builder.SetChannelId(channelId);

                channel.EnableLights(true);
                channel.SetShowBadge(true);
                channel.LockscreenVisibility = NotificationVisibility.Public;
                channel.SetBypassDnd(true);
                // Android reads the values as alternating off/on durations in milliseconds: wait
                // 100, vibrate 200, wait 300, vibrate 400.
                channel.SetVibrationPattern(new long[] { 100, 200, 300, 400 });
                channel.EnableVibration(true);

                // The notification usage and sonification content type let the system route the
                // default notification sound through the notification audio stream.
                var audioAttributes = new AudioAttributes.Builder()
                    .SetContentType(AudioContentType.Sonification)?
                    .SetUsage(AudioUsageKind.Notification)?.Build();
                channel.SetSound(soundUri, audioAttributes);

                notificationManager?.CreateNotificationChannel(channel);
            }

            // The id comes from RequestCounter's counter for the same style; calling Notify with
            // an id that is already shown replaces that notification.
            NotificationId = kind == ToolbarStyle.Dark
                ? RequestCounter.IncrementCounter(ToolbarStyle.Dark)
                : RequestCounter.IncrementCounter(ToolbarStyle.Light);

            notificationManager?.Notify(NotificationId, builder.Build());
        }

        // Callers run this only when AppRedirectToSchema is not blank. It keeps the text after the
        // first occurrence of a separator string, or the whole value if the separator is absent.
        // For example, with separator S, "xSy" gives "y" and "x" stays "x". HashedOid may be null.
        private static void AddRedirectExtras(RatingContext context, Intent intent)
        {
            intent.SetAction(ResourceStrings.GetString(29881));
            string redirect = context.Source.AppRedirectToSchema;
            // Ordinal search, so culture-specific matching rules never shift the cut point.
            int index = redirect.IndexOf(ResourceStrings.GetString(29908), StringComparison.Ordinal);
            if (index != -1)
            {
                // Skips both the prefix and the separator by starting at index plus the
                // separator's length.
                redirect = redirect.Substring(index + ResourceStrings.GetString(29908).Length);
            }

            intent.PutExtra(ResourceStrings.GetString(29912), redirect);
            intent.PutExtra(ResourceStrings.GetString(29936), context.Source.HashedOid);
        }
    }
}
