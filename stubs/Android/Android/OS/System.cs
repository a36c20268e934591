// Stand-in for the device's system services and hardware: location (a fixed position, settable), telephony
// (no SIM), accessibility (no services), storage stats, vibrator (none), media and ringtones, PDF pages, NFC
// (on; card emulation answers the commands of the device's nfc command), the media store and cursors (empty). Each keeps what the app sets in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public enum Accuracy
    {
        NoRequirement = 0,
        Fine = 1,
        Coarse = 2,
        High = 3,
        Medium = 2,
        Low = 1,
    }

    public enum Power
    {
        NoRequirement = 0,
        Low = 1,
        Medium = 2,
        High = 3,
    }

    public partial class Location : Java.Lang.Object
    {
        public Location(string provider) { Provider = provider; }
        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }
        public double Altitude { get; set; }
        public long Time { get; set; }
        public bool HasAccuracy => true;
    }

    public partial class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
        public bool AltitudeRequired { get; set; }
        public bool BearingRequired { get; set; }
        public bool SpeedRequired { get; set; }
        public bool CostAllowed { get; set; }
        public Accuracy HorizontalAccuracy { get; set; }
    }

    public partial interface ILocationListener : Android.Runtime.IJavaObject
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    /// <summary>The device's position is fixed (<see cref="Latitude"/>, <see cref="Longitude"/>); updates deliver it on the looper.</summary>
    public partial class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";
        public const string FusedProvider = "fused";

        public static double Latitude { get; set; } = -33.8688;
        public static double Longitude { get; set; } = 151.2093;

        private readonly List<ILocationListener> listeners = new List<ILocationListener>();

        public bool IsLocationEnabled => true;
        public bool IsProviderEnabled(string provider) => true;
        /// <summary>
        /// Gives gps and network whatever enabledOnly or criteria say; Android lists the providers
        /// the device has and, with enabledOnly, only those switched on.
        /// </summary>
        public IList<string> GetProviders(bool enabledOnly) => new List<string> { GpsProvider, NetworkProvider };
        public IList<string> GetProviders(Criteria criteria, bool enabledOnly) => GetProviders(enabledOnly);
        public IList<string> AllProviders => GetProviders(false);
        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GpsProvider;
        /// <summary>
        /// A fresh fix at the fixed position, timestamped now, for any provider; Android gives the
        /// last cached fix and can give null.
        /// </summary>
        public Location GetLastKnownLocation(string provider) => Current(provider);

        /// <summary>
        /// Each request posts the fixed position once to the given looper, or the main one; Android
        /// goes on delivering fixes until RemoveUpdates.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener) => Deliver(provider, listener, Looper.MainLooper, true);
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener, Looper looper) => Deliver(provider, listener, looper, true);
        public void RequestSingleUpdate(string provider, ILocationListener listener, Looper looper) => Deliver(provider, listener, looper, false);
        public void RequestSingleUpdate(Criteria criteria, ILocationListener listener, Looper looper) => Deliver(GpsProvider, listener, looper, false);
        public void RemoveUpdates(ILocationListener listener) { lock (listeners) listeners.Remove(listener); }

        private static Location Current(string provider) => new Location(provider ?? GpsProvider) { Latitude = Latitude, Longitude = Longitude, Accuracy = 10, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };

        private void Deliver(string provider, ILocationListener listener, Looper looper, bool keep)
        {
            if (keep) lock (listeners) listeners.Add(listener);
            (looper ?? Looper.MainLooper).Post(() => listener.OnLocationChanged(Current(provider)));
        }
    }

    public partial class Address : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string AdminArea { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string GetAddressLine(int index) => null;
    }

    /// <summary>No geocoding service on the device: lookups find nothing.</summary>
    public partial class Geocoder : Java.Lang.Object
    {
        public Geocoder(Context context) { }
        public static bool IsPresent => false;
        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults) => new List<Address>();
        public System.Threading.Tasks.Task<IList<Address>> GetFromLocationAsync(double latitude, double longitude, int maxResults) => System.Threading.Tasks.Task.FromResult(GetFromLocation(latitude, longitude, maxResults));
        public IList<Address> GetFromLocationName(string locationName, int maxResults) => new List<Address>();
        public System.Threading.Tasks.Task<IList<Address>> GetFromLocationNameAsync(string locationName, int maxResults) => System.Threading.Tasks.Task.FromResult(GetFromLocationName(locationName, maxResults));
    }
}

namespace Android.Telephony
{
    public enum PhoneType
    {
        None = 0,
        Gsm = 1,
        Cdma = 2,
        Sip = 3,
    }

    public enum NetworkType
    {
        Unknown = 0,
        Gprs = 1,
        Edge = 2,
        Umts = 3,
        Cdma = 4,
        Evdo0 = 5,
        EvdoA = 6,
        OneXrtt = 7,
        Hsdpa = 8,
        Hsupa = 9,
        Hspa = 10,
        EvdoB = 12,
        Lte = 13,
        Ehrpd = 14,
        Hspap = 15,
        Gsm = 16,
        TdScdma = 17,
        Iwlan = 18,
        Nr = 20,
    }

    public partial class TelephonyManager : Java.Lang.Object
    {
        /// <summary>
        /// Fixed answers, the same on every call; Android reads them from the SIM and network.
        /// </summary>
        public string SimCountryIso => "au";
        public string NetworkCountryIso => "au";
        public string NetworkOperatorName => string.Empty;
        public PhoneType PhoneType => PhoneType.None;
        public NetworkType NetworkType => NetworkType.Unknown;
        public NetworkType DataNetworkType => NetworkType.Unknown;
    }
}

namespace Android.AccessibilityServices
{
    [Flags]
    public enum FeedbackFlags
    {
        Spoken = 1,
        Haptic = 2,
        Audible = 4,
        Visual = 8,
        Generic = 16,
        AllMask = -1,
    }

    public partial class AccessibilityServiceInfo : Java.Lang.Object
    {
        public string Id { get; set; }
    }
}

namespace Android.Views.Accessibility
{
    public partial class AccessibilityManager
    {
        /// <summary>
        /// Always an empty list whatever flags are asked; Android lists the enabled services
        /// matching them.
        /// </summary>
        public IList<Android.AccessibilityServices.AccessibilityServiceInfo> GetEnabledAccessibilityServiceList(Android.AccessibilityServices.FeedbackFlags feedbackTypeFlags) => new List<Android.AccessibilityServices.AccessibilityServiceInfo>();
    }
}

namespace Android.OS
{
    public partial class StatFs : Java.Lang.Object
    {
        private readonly System.IO.DriveInfo drive;
        /// <summary>
        /// Sizes come from the host drive that holds the path, with a fixed 4096-byte block;
        /// Android reports the file system of the path with its own block size. Example: 10 GiB
        /// free gives 2621440 available blocks.
        /// </summary>
        public StatFs(string path) { drive = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(System.IO.Path.GetFullPath(path ?? "."))); }
        public long BlockSizeLong => 4096;
        public long BlockCountLong => drive.TotalSize / 4096;
        public long AvailableBlocksLong => drive.AvailableFreeSpace / 4096;
        public long AvailableBytes => drive.AvailableFreeSpace;
        public long TotalBytes => drive.TotalSize;
    }

    public static partial class Environment
    {
        public static Java.IO.File DataDirectory => new Java.IO.File(Android.App.Application.DataDirectory);
        /// <summary>
        /// External storage is a folder named external under the app's data directory, and its
        /// state is always mounted.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(Android.App.Application.DataDirectory, "external"));
        public static string DirectoryDownloads => "Download";
        public static string DirectoryPictures => "Pictures";
        public static string DirectoryDocuments => "Documents";
        public static string ExternalStorageState => "mounted";
    }

    /// <summary>The device has no vibrator.</summary>
    public partial class Vibrator : Java.Lang.Object
    {
        public static Vibrator FromContext(Context context) => new Vibrator();
        public bool HasVibrator => false;
        public void Vibrate(long milliseconds) { }
        public void Vibrate(VibrationEffect vibe) { }
        public void Cancel() { }
    }

    public partial class VibrationEffect : Java.Lang.Object
    {
        public const int DefaultAmplitude = -1;
        /// <summary>
        /// Accepts any length and amplitude; Android throws IllegalArgumentException for a
        /// non-positive length or an amplitude outside 1 to 255 other than DefaultAmplitude.
        /// </summary>
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect();
        public static VibrationEffect CreateWaveform(long[] timings, int repeat) => new VibrationEffect();
    }

    [Flags]
    public enum ParcelFileMode
    {
        ReadOnly = 268435456,
        WriteOnly = 536870912,
        ReadWrite = 805306368,
        Create = 134217728,
        Truncate = 67108864,
    }

    public partial class ParcelFileDescriptor : Java.Lang.Object
    {
        private ParcelFileDescriptor(string path) { Path = path; }
        internal string Path { get; }
        /// <summary>
        /// Ignores mode and opens nothing, keeping only the path for PdfRenderer; Android throws
        /// FileNotFoundException when the file cannot be opened.
        /// </summary>
        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode) => new ParcelFileDescriptor(file.AbsolutePath);
        public void Close() { }
    }
}

namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4,
        All = 7,
    }

    public static partial class RingtoneManager
    {
        /// <summary>
        /// The same notification-sound Uri for every type; Android gives the default ringtone,
        /// notification or alarm Uri for the type asked.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }

    public enum AudioUsageKind
    {
        Unknown = 0,
        Media = 1,
        Notification = 5,
    }

    public enum AudioContentType
    {
        Unknown = 0,
        Speech = 1,
        Music = 2,
        Sonification = 4,
    }

    public partial class AudioAttributes : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            /// <summary>
            /// Every setting is ignored, so each built AudioAttributes carries none of them.
            /// </summary>
            public Builder SetUsage(AudioUsageKind usage) => this;
            public Builder SetContentType(AudioContentType contentType) => this;
            public Builder SetLegacyStreamType(Stream streamType) => this;
            public AudioAttributes Build() => new AudioAttributes();
        }
    }

    public partial class AudioManager : Java.Lang.Object
    {
        private static int sessions;
        public RingerMode RingerMode => RingerMode.Normal;
        public int GenerateAudioSessionId() => System.Threading.Interlocked.Increment(ref sessions);
    }

    public enum Stream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5,
    }

    public enum RingerMode
    {
        Silent = 0,
        Vibrate = 1,
        Normal = 2,
    }

    public partial class MediaPlayer : Java.Lang.Object
    {
        /// <summary>
        /// Returns a player for any resource or Uri, and it plays nothing; Android returns null
        /// when the player cannot be created.
        /// </summary>
        public static MediaPlayer Create(Context context, int resid) => new MediaPlayer();
        public static MediaPlayer Create(Context context, Android.Net.Uri uri) => new MediaPlayer();
        public static MediaPlayer Create(Context context, Android.Net.Uri uri, Android.Views.ISurfaceHolder holder, AudioAttributes audioAttributes, int audioSessionId) => new MediaPlayer();
        public void Start() { }
        public void Stop() { }
        public void Release() { }
    }

    /// <summary>Reads no tags: every attribute has its default.</summary>
    public partial class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";
        public const string TagImageWidth = "ImageWidth";
        public const string TagImageLength = "ImageLength";
        public const int OrientationNormal = 1;
        public const int OrientationRotate90 = 6;
        public const int OrientationRotate180 = 3;
        public const int OrientationRotate270 = 8;

        public ExifInterface(string filename) { }
        public ExifInterface(System.IO.Stream inputStream) { }
        public int GetAttributeInt(string tag, int defaultValue) => defaultValue;
        public string GetAttribute(string tag) => null;
        public void SetAttribute(string tag, string value) { }
        public void SaveAttributes() { }
    }
}

namespace Android.Graphics.Pdf
{
    /// <summary>Counts the pages of a PDF file (by its /Type /Page objects); rendering draws nothing.</summary>
    public partial class PdfRenderer : Java.Lang.Object
    {
        private readonly int pageCount;

        public PdfRenderer(Android.OS.ParcelFileDescriptor input)
        {
            var text = System.Text.Encoding.Latin1.GetString(System.IO.File.ReadAllBytes(input.Path));
            // Any readable file gives a count, zero when nothing matches; Android throws when the
            // file is not a PDF. The [^s] keeps /Type /Pages out: "/Type /Page>>" counts, "/Type
            // /Pages" does not.
            pageCount = System.Text.RegularExpressions.Regex.Matches(text, @"/Type\s*/Page[^s]").Count;
        }

        public int PageCount => pageCount;

        /// <summary>
        /// Any index opens a page; Android throws for an index outside 0 to PageCount - 1 or while
        /// another page is still open.
        /// </summary>
        public Page OpenPage(int index) => new Page(index);

        public void Close() { }

        public partial class Page : Java.Lang.Object
        {
            public const int RenderModeForDisplay = 1;
            public const int RenderModeForPrint = 2;
            internal Page(int index) { Index = index; }
            public int Index { get; }
            /// <summary>
            /// Every page reports the same fixed width and height whatever the file holds; Android
            /// gives each page's own size in points.
            /// </summary>
            public int Width => 595;
            public int Height => 842;
            public void Render(Android.Graphics.Bitmap destination, Android.Graphics.Rect destClip, Android.Graphics.Matrix transform, int renderMode) { }
            public void Close() { }
        }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract partial class Shape : Java.Lang.Object
    {
    }

    public partial class RectShape : Shape
    {
    }

    public partial class OvalShape : Shape
    {
    }

    public partial class RoundRectShape : Shape
    {
        public RoundRectShape(float[] outerRadii, Android.Graphics.RectF inset, float[] innerRadii) { }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class ShapeDrawable : Drawable
    {
        public ShapeDrawable() { }
        public ShapeDrawable(Android.Graphics.Drawables.Shapes.Shape s) { Shape = s; }
        public Android.Graphics.Drawables.Shapes.Shape Shape { get; set; }
        public Android.Graphics.Paint Paint { get; } = new Android.Graphics.Paint();
        public void SetShaderFactory(ShaderFactory fact) { }

        public abstract partial class ShaderFactory : Java.Lang.Object
        {
            public abstract Android.Graphics.Shader Resize(int width, int height);
        }
    }
}

namespace Android.Nfc
{
    public partial class NfcAdapter : Java.Lang.Object
    {
        /// <summary>
        /// Always true; Android reports whether the user has NFC switched on.
        /// </summary>
        public bool IsEnabled => true;
    }

    /// <summary>The device's NFC, turned on: a reader's commands come from the device's nfc command.</summary>
    public partial class NfcManager : Java.Lang.Object
    {
        private static readonly NfcAdapter Adapter = new NfcAdapter();

        public NfcAdapter DefaultAdapter => Adapter;
    }
}

namespace Android.Provider
{
    public static partial class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionSecuritySettings = "android.settings.SECURITY_SETTINGS";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";
    }

    public static partial class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static partial class Images
        {
            public static partial class ImageColumns
            {
                public const string Id = "_id";
            }

            public static partial class Media
            {
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/images/media");

                public static partial class InterfaceConsts
                {
                    public const string Id = "_id";
                    public const string Data = "_data";
                    public const string DateAdded = "date_added";
                    public const string DateTaken = "datetaken";
                    public const string DisplayName = "_display_name";
                }
            }
        }
    }
}

namespace Android.Database
{
    public partial interface ICursor : Android.Runtime.IJavaObject
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }

    internal sealed class EmptyCursor : Java.Lang.Object, ICursor
    {
        public int Count => 0;
        public bool MoveToFirst() => false;
        public bool MoveToNext() => false;
        public int GetColumnIndex(string columnName) => -1;
        public int GetInt(int columnIndex) => 0;
        public long GetLong(int columnIndex) => 0;
        public string GetString(int columnIndex) => null;
        public void Close() { }
    }
}

namespace AndroidX.Loader.Content
{
    /// <summary>The device's media store is empty: queries return no rows.</summary>
    public partial class CursorLoader : Java.Lang.Object
    {
        public CursorLoader(Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) { }
        public Android.Database.ICursor LoadInBackground() => new Android.Database.EmptyCursor();
        public void Reset() { }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string NfcService = "nfc";
        public const string StorageService = "storage";
        public const string AudioService = "audio";

        static Context()
        {
            Services[LocationService] = new Android.Locations.LocationManager();
            Services[TelephonyService] = new Android.Telephony.TelephonyManager();
            Services[AccessibilityService] = new Android.Views.Accessibility.AccessibilityManager();
            Services[InputMethodService] = new Android.Views.InputMethods.InputMethodManager();
            Services[VibratorService] = new Android.OS.Vibrator();
            Services[NfcService] = new Android.Nfc.NfcManager();
            Services[AudioService] = new Android.Media.AudioManager();
            Services[NotificationService] = new Android.App.NotificationManager();
            Services[ConnectivityService] = new Android.Net.ConnectivityManager();
            Services[KeyguardService] = new Android.App.KeyguardManager();
        }
    }
}

namespace Android.Hardware.Biometrics
{
    public enum BiometricErrorCode
    {
        HwUnavailable = 1,
        UnableToProcess = 2,
        Timeout = 3,
        NoSpace = 4,
        Canceled = 5,
        Lockout = 7,
        Vendor = 8,
        LockoutPermanent = 9,
        UserCanceled = 10,
        NoBiometrics = 11,
        HwNotPresent = 12,
    }
}

namespace Android.Nfc.CardEmulators
{
    public enum DeactivationReason
    {
        LinkLoss = 0,
        Deselected = 1,
    }

    /// <summary>The device's `nfc HEX` command hands a reader's command to the service; an answer it sends later is printed.</summary>
    public abstract partial class HostApduService : Android.App.Service
    {
        protected HostApduService() { }
        protected HostApduService(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract byte[] ProcessCommandApdu(byte[] commandApdu, Bundle extras);
        public abstract void OnDeactivated(DeactivationReason reason);
        public void SendResponseApdu(byte[] responseApdu) => Android.App.ActivityThread.Output?.Invoke("nfc answer: " + Convert.ToHexString(responseApdu));
        public void NotifyUnhandled() => Android.App.ActivityThread.Output?.Invoke("nfc: the service could not answer");
    }
}

namespace Android.Text.Style
{
    public partial class AlignmentSpanStandard : Java.Lang.Object
    {
        public AlignmentSpanStandard(Android.Text.Layout.Alignment align) { Alignment = align; }
        public Android.Text.Layout.Alignment Alignment { get; }
    }
}

namespace Android.Net
{
    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Bluetooth = 2,
        Ethernet = 3,
        Vpn = 4,
    }

    public partial class Network : Java.Lang.Object
    {
    }

    /// <summary>The device is on Wi-Fi.</summary>
    public partial class NetworkCapabilities : Java.Lang.Object
    {
        public bool HasTransport(TransportType transportType) => transportType == TransportType.Wifi;
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        public Network ActiveNetwork { get; } = new Network();
        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities();
    }
}
