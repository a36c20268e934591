// Stand-in for Firebase (FirebaseApp) and Firebase.Messaging (FirebaseMessaging, FirebaseMessagingService,
// RemoteMessage): there is no push service here; the push token is a string made on the device, once per run, and
// a message the device hands over is delivered as Firebase delivers it (Deliver).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Firebase
{
    public sealed partial class FirebaseApp : Java.Lang.Object
    {
        private static FirebaseApp instance;

        public static FirebaseApp Instance => instance;

        public static FirebaseApp InitializeApp(Context context) => instance ??= new FirebaseApp();
    }
}

namespace Firebase.Messaging
{
    public sealed partial class FirebaseMessaging : Java.Lang.Object
    {
        private static readonly string Token = "device-push-token-" + Guid.NewGuid().ToString("N");

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.CompletedTask(new Java.Lang.String(Token));
    }

    public partial class FirebaseMessagingService : Android.App.Service
    {
        public FirebaseMessagingService() { }
        protected FirebaseMessagingService(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual void OnNewToken(string token) { }

        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>
        /// Delivers a message to the app as Firebase does: a notification message that comes while the app is not in the
        /// foreground is shown by the system, and its tap opens the launcher activity with the message's data as extras;
        /// any other message goes to the app's messaging service, created for it, on a worker thread.
        /// </summary>
        public static void Deliver(Type service, Type launcher, RemoteMessage message)
        {
            var state = new ActivityManager.RunningAppProcessInfo();
            ActivityManager.GetMyMemoryState(state);
            var shown = message.GetNotification();
            if (shown != null && state.Importance != Importance.Foreground && state.Importance != Importance.Visible)
            {
                var intent = new Intent(Application.Context, launcher).AddFlags(ActivityFlags.ClearTop);
                foreach (var pair in message.Data) intent.PutExtra(pair.Key, pair.Value);
                var notification = new Notification { Title = shown.Title, Text = shown.Body, AutoCancel = true };
                notification.ContentIntent = PendingIntent.GetActivity(Application.Context, 0, intent, PendingIntentFlags.OneShot);
                ActivityThread.Notify(0, notification, "FCM-Notification:" + DateTime.UtcNow.Ticks);
                return;
            }

            var receiver = (FirebaseMessagingService)Activator.CreateInstance(service);
            receiver.Attach(Application.Context);
            receiver.OnCreate();
            System.Threading.Tasks.Task.Run(() => receiver.OnMessageReceived(message));
        }
    }

    public sealed partial class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification = null)
        {
            this.Data = data;
            this.notification = notification;
        }

        /// <summary>A message as it comes in: the gcm.notification.title/body pairs make its notification block, the
        /// other pairs (not google. or gcm. ones) its data.</summary>
        public static RemoteMessage FromPairs(IDictionary<string, string> pairs)
        {
            pairs.TryGetValue("gcm.notification.title", out var title);
            pairs.TryGetValue("gcm.notification.body", out var body);
            var data = pairs.Where(p => !p.Key.StartsWith("gcm.") && !p.Key.StartsWith("google.")).ToDictionary(p => p.Key, p => p.Value);
            return new RemoteMessage(data, title != null || body != null ? new Notification(title, body) : null);
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => this.notification;

        public partial class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                this.Title = title;
                this.Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }
}
