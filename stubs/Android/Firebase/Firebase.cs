// Stand-in for Firebase (FirebaseApp) and Firebase.Messaging (FirebaseMessaging, FirebaseMessagingService,
// RemoteMessage): there is no push service here; the push token is a string made on the device, once per run.
using System;
using System.Collections.Generic;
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
    }

    public sealed partial class RemoteMessage : Java.Lang.Object
    {
        private readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data, Notification notification = null)
        {
            this.Data = data;
            this.notification = notification;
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
