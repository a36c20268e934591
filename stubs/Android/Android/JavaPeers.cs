// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's jni code calls; plain, nothing drawn, state kept in memory.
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
