// Stand-in for Android.Content.Context's services: resources, strings, preferences, starting activities, permissions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
        MultiProcess = 4,
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 1,
    }

    [Flags]
    public enum ReceiverFlags
    {
        Exported = 2,
        NotExported = 4,
    }

    public abstract partial class Context
    {
        public const string InputMethodService = "input_method";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string LocationService = "location";
        public const string VibratorService = "vibrator";
        public const string WindowService = "window";
        public const string AccessibilityService = "accessibility";
        public const string AlarmService = "alarm";
        public const string TelephonyService = "phone";
        public const string LayoutInflaterService = "layout_inflater";
        public const string KeyguardService = "keyguard";
        public const string DownloadService = "download";
        public const string PowerService = "power";
        public const string ActivityService = "activity";
        public const string FingerprintService = "fingerprint";

        /// <summary>
        /// Only the services put here or through RegisterSystemService exist; GetSystemService
        /// gives null for every other name, such as the clipboard or input method ones above, where
        /// Android returns the matching manager.
        /// </summary>
        private static readonly Dictionary<string, object> Services = new Dictionary<string, object> { ["nfc"] = new Android.Nfc.NfcManager() };

        public virtual Resources Resources => Resources.System;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => Android.App.Application.PackageNameValue;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Resources.Theme Theme { get; } = new Resources.Theme();

        public virtual Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var path = System.IO.Path.Combine(Android.App.Application.DataDirectory, "external", type ?? string.Empty);
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public virtual Android.Content.PM.ApplicationInfo ApplicationInfo => new ApplicationInfo { PackageName = PackageName };

        public string GetString(int resId) => Resources.GetString(resId);

        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public string GetText(int resId) => Resources.GetString(resId);

        public Android.Graphics.Color GetColor(int id) => Resources.GetColor(id, null);

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => Resources.GetDrawable(id, null);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        public virtual void StartActivity(Intent intent) => Android.App.ActivityThread.StartActivity(this, intent, -1, null);

        /// <summary>
        /// The options bundle is ignored in this stub.
        /// </summary>
        public virtual void StartActivity(Intent intent, Android.OS.Bundle options) => StartActivity(intent);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual void SendBroadcast(Intent intent) => Android.App.ActivityThread.SendBroadcast(this, intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { Android.App.ActivityThread.RegisterReceiver(receiver, filter); return null; }

        /// <summary>
        /// The flags are ignored in this stub and the receiver is registered as without them.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, ReceiverFlags flags) => RegisterReceiver(receiver, filter);

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Android.App.ActivityThread.UnregisterReceiver(receiver);

        /// <summary>
        /// Starting and stopping a service do nothing in this stub: StartService gives null and
        /// StopService true, unlike Android, which starts or stops the service.
        /// </summary>
        public virtual ComponentName StartService(Intent service) => null;

        public virtual bool StopService(Intent service) => true;

        /// <summary>
        /// Every permission answers Granted in this stub, whatever the app declares or the user
        /// chose, unlike Android.
        /// </summary>
        public virtual Permission CheckSelfPermission(string permission) => Permission.Granted;

        /// <summary>
        /// Does nothing in this stub.
        /// </summary>
        public virtual void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) { }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (Services) return Services.TryGetValue(name, out var s) ? s as Java.Lang.Object : null;
        }

        /// <summary>Lets other parts of the stand-in hand out a system service by its name.</summary>
        public static void RegisterSystemService(string name, Java.Lang.Object service)
        {
            lock (Services) Services[name] = service;
        }

        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);

        /// <summary>
        /// defStyleAttr and defStyleRes are ignored in this stub.
        /// </summary>
        public Android.Content.Res.TypedArray ObtainStyledAttributes(Android.Util.IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);

        /// <summary>
        /// No attribute set or ids are kept here, so Length gives 0 and HasValue false for any
        /// index, unlike Android, which reads the values from the theme.
        /// </summary>
        public Android.Content.Res.TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(null);
    }

    public partial class ContextWrapper
    {
        public override Context ApplicationContext => BaseContext != null && BaseContext != this ? BaseContext.ApplicationContext : base.ApplicationContext;
    }

    public partial class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        /// <summary>
        /// The uri's path is opened as a file on local disk in this stub, with no content provider
        /// asked, unlike Android's resolver.
        /// </summary>
        public System.IO.Stream OpenInputStream(Android.Net.Uri uri) => System.IO.File.OpenRead(uri.Path);

        public System.IO.Stream OpenOutputStream(Android.Net.Uri uri) => System.IO.File.Create(uri.Path);

        /// <summary>
        /// The stub knows no MIME types and no provider data: GetType gives null, Query an empty
        /// cursor and Delete 0 rows.
        /// </summary>
        public string GetType(Android.Net.Uri uri) => null;

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => new Android.Database.EmptyCursor();

        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs) => 0;
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }
        protected BroadcastReceiver(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.Res
{
    /// <summary>The values a layout element sets for a styleable's attributes (the app's own, by index in the styleable's
    /// array); an attribute it doesn't set answers the default.</summary>
    public partial class TypedArray : Java.Lang.Object
    {
        private readonly Android.Util.IAttributeSet set;
        private readonly int[] attrs;
        internal TypedArray(Android.Util.IAttributeSet set, int[] attrs = null) { this.set = set; this.attrs = attrs; }

        /// <summary>The attribute's value as the layout writes it (a literal, an enum name or an `@kind/name` reference).</summary>
        private string Raw(int index) =>
            set is Android.Util.AttributeSet element && attrs != null && index >= 0 && index < attrs.Length
            && ResourceTable.NameOf(attrs[index]) is string name ? element.App(name) : null;

        /// <summary>The value, with a reference followed to its text and an enum's name read as its number.</summary>
        private string Value(int index)
        {
            var raw = Raw(index);
            if (raw == null || raw.StartsWith("@")) return ResourceTable.TextOf(raw);
            var named = ResourceTable.Value(attrs[index])?.Elements("enum").FirstOrDefault(e => (string)e.Attribute("name") == raw);
            return named == null ? raw : (string)named.Attribute("value");
        }

        private static bool ParseInt(string text, out int value) =>
            text != null && text.StartsWith("0x")
                ? int.TryParse(text.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out value)
                : int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value);

        public string GetString(int index) => Value(index);
        public bool GetBoolean(int index, bool defValue) => Value(index) is string v ? v == "true" : defValue;
        public int GetInt(int index, int defValue) => ParseInt(Value(index), out var v) ? v : defValue;
        public int GetInteger(int index, int defValue) => GetInt(index, defValue);
        public float GetDimension(int index, float defValue) => Value(index) is string v ? Resources.ParseDimension(v) : defValue;
        public int GetDimensionPixelSize(int index, int defValue) => Value(index) is string v ? (int)Math.Round(Resources.ParseDimension(v)) : defValue;
        public int GetResourceId(int index, int defValue) => ResourceTable.Resolve(Raw(index)) is var id && id != 0 ? id : defValue;
        public Android.Graphics.Color GetColor(int index, int defValue) => Value(index) is string v ? Android.Graphics.Color.ParseColor(v) : new Android.Graphics.Color(defValue);
        public float GetFloat(int index, float defValue) => float.TryParse(Value(index), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defValue;
        public bool HasValue(int index) => Raw(index) != null;
        public void Recycle() { }
        public int Length() => attrs?.Length ?? 0;
        public Android.Graphics.Drawables.Drawable GetDrawable(int index) => GetResourceId(index, 0) is var id && id != 0 ? Resources.System.GetDrawable(id) : null;
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        FullSensor = 10,
        FullUser = 13,
        Locked = 14,
    }

    [Flags]
    public enum ConfigChanges
    {
        Mcc = 1, Mnc = 2, Locale = 4, Touchscreen = 8, Keyboard = 16, KeyboardHidden = 32, Navigation = 64,
        Orientation = 128, ScreenLayout = 256, UiMode = 512, ScreenSize = 1024, SmallestScreenSize = 2048,
        Density = 4096, LayoutDirection = 8192, FontScale = 1073741824,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MatchDefaultOnly = 65536,
        Activities = 1,
        MetaData = 128,
        Signatures = 64,
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
        public long LongVersionCode { get; set; }
        public long FirstInstallTime { get; set; }
    }

    public partial class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public Android.OS.Bundle MetaData { get; set; } = new Android.OS.Bundle();
        public string DataDir => Android.App.Application.DataDirectory;
    }

    public partial class PackageManager : Java.Lang.Object
    {
        public const string FeatureNfc = "android.hardware.nfc";
        public const string FeatureFingerprint = "android.hardware.fingerprint";
        public const string FeatureCamera = "android.hardware.camera";

        internal static readonly PackageManager Instance = new PackageManager();

        public static string VersionName { get; set; } = "1.0";

        public static int VersionCode { get; set; } = 1;

        /// <summary>
        /// The package name is echoed and the flags ignored; the version is the static VersionName
        /// and VersionCode set on this stub, whichever package is asked.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            PackageName = packageName, VersionName = VersionName, VersionCode = VersionCode, LongVersionCode = VersionCode,
        };

        public PackageInfo GetPackageInfo(string packageName, int flags) => GetPackageInfo(packageName, (PackageInfoFlags)flags);

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) => new ApplicationInfo { PackageName = packageName };

        /// <summary>
        /// Every feature answers false in this stub, unlike Android, which reports the device's
        /// hardware.
        /// </summary>
        public bool HasSystemFeature(string name) => false;

        /// <summary>
        /// Always null in this stub, even for an installed package.
        /// </summary>
        public Intent GetLaunchIntentForPackage(string packageName) => null;

        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) => Android.App.ActivityThread.FindActivity(intent) is Type t ? new ResolveInfo() : null;

        public System.Collections.Generic.IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
        {
            var package = Android.App.ActivityThread.FindActivity(intent) != null ? Android.App.Application.PackageNameValue : Android.App.ActivityThread.ExternalApp?.Invoke(intent);
            var found = new System.Collections.Generic.List<ResolveInfo>();
            if (package != null) found.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = package } });
            return found;
        }
    }

    public partial class ResolveInfo : Java.Lang.Object
    {
        public ActivityInfo ActivityInfo { get; set; }
    }

    public partial class ActivityInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string Name { get; set; }
    }
}
