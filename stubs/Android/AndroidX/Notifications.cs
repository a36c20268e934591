// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's signin code calls; plain, nothing drawn, state kept in memory.
namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable
    {
        public ColorFilter ColorFilter { get; private set; }

    }
}

namespace AndroidX.Core.App
{
    public partial class NotificationChannelCompat : Java.Lang.Object
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public int Importance { get; private set; }
        public bool ShowBadge { get; private set; }

        public partial class Builder : Java.Lang.Object
        {
            private readonly NotificationChannelCompat channel = new NotificationChannelCompat();

            public Builder(string id, int importance)
            {
                channel.Id = id;
                channel.Importance = importance;
            }

            public Builder SetName(string name) { channel.Name = name; return this; }
            public Builder SetShowBadge(bool showBadge) { channel.ShowBadge = showBadge; return this; }
            public NotificationChannelCompat Build() => channel;
        }
    }

    public partial class NotificationManagerCompat
    {
        public void CreateNotificationChannel(NotificationChannelCompat channel) { }
    }
}

namespace Android.App
{
    public enum AlarmType
    {
        RtcWakeup = 0,
    }

    /// <summary>Keeps the alarms the app sets, by their pending intent; none fires by itself.</summary>
    public partial class AlarmManager : Java.Lang.Object
    {
        public System.Collections.Generic.Dictionary<PendingIntent, long> Alarms { get; } = new System.Collections.Generic.Dictionary<PendingIntent, long>();

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Alarms[operation] = triggerAtMillis;

        public void Cancel(PendingIntent operation) => Alarms.Remove(operation);
    }
}

namespace Android.Net.Http
{
    /// <summary>There is no trust store here: the chain the caller gives is the validated chain.</summary>
    public partial class X509TrustManagerExtensions : Java.Lang.Object
    {
        public X509TrustManagerExtensions(Javax.Net.Ssl.IX509TrustManager tm)
        {
        }

        public System.Collections.Generic.IList<Java.Security.Cert.X509Certificate> CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType, string host) =>
            new System.Collections.Generic.List<Java.Security.Cert.X509Certificate>(chain ?? System.Array.Empty<Java.Security.Cert.X509Certificate>());
    }
}

namespace Xamarin.Android.Net
{
    /// <summary>Sends through .NET's HttpClientHandler; there is no Java TLS session, so the hostname verifier is never asked.</summary>
    public partial class AndroidMessageHandler : System.Net.Http.HttpClientHandler
    {
        protected virtual Javax.Net.Ssl.IHostnameVerifier GetSSLHostnameVerifier(Javax.Net.Ssl.HttpsURLConnection connection) => null;
    }
}

namespace Android.Views
{
    public partial class View
    {
        public virtual OverScrollMode OverScrollMode { get; set; }
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        public ColorStateList GetColorStateList(int id) => GetColorStateList(id, null);
    }
}

namespace AndroidX.Core.App
{
    public partial class TaskStackBuilder
    {
        public Android.App.PendingIntent GetPendingIntent(int requestCode, int flags) => GetPendingIntent(requestCode, (Android.App.PendingIntentFlags)flags);
    }
}

namespace AndroidX.Core.App
{
    public partial class NotificationCompat
    {
        public partial class Builder
        {
            public Builder SetLights(int argb, int onMs, int offMs) => this;
        }
    }
}

namespace Java.Net
{
    [Android.Runtime.Register("java/net/SocketException", DoNotGenerateAcw = true)]
    public partial class SocketException : Java.IO.IOException
    {
        public SocketException(string message) : base(message) { }
    }
}
