// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the folders beside this one)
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
