// Stand-in for Mono.Android's java.util and java.net bindings that the bindings and the app name.
using Android.Runtime;

namespace Java.Util
{
    [Register("java/util/EventListener", "", "")]
    public partial interface IEventListener : IJavaObject
    {
    }
}

namespace Java.Net
{
    [Register("java/net/URL", DoNotGenerateAcw = true)]
    public sealed partial class URL : Java.Lang.Object
    {
        /// <summary>
        /// Any spec is stored as given in this stub, unlike java.net.URL, which throws
        /// MalformedURLException for a spec with no known protocol.
        /// </summary>
        public URL(string spec) { Spec = spec; }

        public string Spec { get; }

        public override string ToString() => Spec;
    }
}

namespace Java.Util
{
    [Register("java/util/Date", DoNotGenerateAcw = true)]
    public partial class Date : Java.Lang.Object
    {
        public Date(long date) { Time = date; }

        /// <summary>Milliseconds since the Unix epoch.</summary>
        public long Time { get; set; }

        internal System.DateTime ToDateTime() => System.DateTime.UnixEpoch.AddMilliseconds(Time);
    }

    [Register("java/util/Locale", DoNotGenerateAcw = true)]
    public sealed partial class Locale : Java.Lang.Object
    {
        private readonly System.Globalization.CultureInfo culture;

        private Locale(System.Globalization.CultureInfo culture) { this.culture = culture; }

        /// <summary>
        /// Built from .NET's current culture here, not from the Java default locale.
        /// </summary>
        public static Locale Default => new Locale(System.Globalization.CultureInfo.CurrentCulture);

        public string DisplayName => culture.DisplayName;
    }

    public partial class Arrays : Java.Lang.Object
    {
        public static byte[] CopyOf(byte[] original, int newLength)
        {
            var copy = new byte[newLength];
            System.Array.Copy(original, copy, System.Math.Min(original.Length, newLength));
            return copy;
        }
    }
}

namespace Java.Util.Functions
{
    [Register("java/util/function/Function", "", "")]
    public partial interface IFunction : IJavaObject
    {
    }
}

namespace Java.Util.Logging
{
    [Register("java/util/logging/Logger", DoNotGenerateAcw = true)]
    public partial class Logger : Java.Lang.Object
    {
    }
}
