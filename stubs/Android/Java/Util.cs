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
        public URL(string spec) { Spec = spec; }

        public string Spec { get; }

        public override string ToString() => Spec;
    }
}
