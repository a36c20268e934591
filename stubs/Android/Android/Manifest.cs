// Stand-in for Android.Manifest: the permission names the app asks for.
namespace Android
{
    public sealed partial class Manifest
    {
        public static partial class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string BindJobService = "android.permission.BIND_JOB_SERVICE";
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string Camera = "android.permission.CAMERA";
            public const string Internet = "android.permission.INTERNET";
        }
    }
}
