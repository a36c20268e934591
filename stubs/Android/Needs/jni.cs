// Types of other areas of the stand-in that the bindings (002, 003) name; the lead merges these with their owners' files.
namespace Android.Util
{
    public partial interface IAttributeSet : Android.Runtime.IJavaObject { }
}

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object { }
}

namespace Android.Content
{
    public partial interface ISharedPreferences : Android.Runtime.IJavaObject { }
}

namespace Android.Content.PM
{
    public partial class PackageManager { }
}

namespace Android.Views
{
    public partial class LayoutInflater { }
}

namespace Android.Widget
{
    public partial class Toast { }
}

namespace Android.Security.Keystore
{
    public sealed partial class KeyGenParameterSpec : Java.Lang.Object, Java.Security.Spec.IAlgorithmParameterSpec
    {
        public string KeystoreAlias { get; private set; }
    }
}
