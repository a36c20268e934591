// Stand-in for the Android manifest attributes (Android.App and Android.Content): they carry the values the
// manifest would, so the device can find activities, filters and launch modes by reflection.
using System;
using Android.Content.PM;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public bool NoHistory { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool ResizeableActivity { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool Immersive { get; set; }
        public string TaskAffinity { get; set; }
        public string ParentActivity { get; set; }
        public string Permission { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed partial class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool Debuggable { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool AllowBackup { get; set; }
        public bool LargeHeap { get; set; }
        public bool SupportsRtl { get; set; }
        public bool UsesCleartextTraffic { get; set; }
        public string NetworkSecurityConfig { get; set; }
        public string BackupAgent { get; set; }
        public string FullBackupContent { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
        public string DataHost { get; set; }
        public string[] DataHosts { get; set; }
        public string DataPath { get; set; }
        public string[] DataPaths { get; set; }
        public string DataPathPrefix { get; set; }
        public string[] DataPathPrefixes { get; set; }
        public string DataPathPattern { get; set; }
        public string DataMimeType { get; set; }
        public string DataPort { get; set; }
        public bool AutoVerify { get; set; }
        public int Priority { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed partial class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed partial class UsesLibraryAttribute : Attribute
    {
        public UsesLibraryAttribute(string name) { Name = name; }
        public UsesLibraryAttribute(string name, bool required) { Name = name; Required = required; }
        public string Name { get; }
        public bool Required { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class UsesPermissionAttribute : Attribute
    {
        public UsesPermissionAttribute() { }
        public UsesPermissionAttribute(string name) { Name = name; }
        public string Name { get; set; }
        public int MaxSdkVersion { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class UsesFeatureAttribute : Attribute
    {
        public UsesFeatureAttribute() { }
        public UsesFeatureAttribute(string name) { Name = name; }
        public string Name { get; set; }
        public bool Required { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed partial class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Permission { get; set; }
        public string Process { get; set; }
        public bool IsolatedProcess { get; set; }
        public ForegroundService ForegroundServiceType { get; set; }
    }

    [Flags]
    public enum ForegroundService
    {
        /// <summary>
        /// Only these three foreground service types exist in this stub, unlike the platform's
        /// enum, which has more; data sync (1) and location (8) carry the same values as on
        /// Android.
        /// </summary>
        TypeNone = 0,
        TypeDataSync = 1,
        TypeLocation = 8,
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed partial class BroadcastReceiverAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; } = true;
        public string Permission { get; set; }
        public bool DirectBootAware { get; set; }
    }
}

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        /// <summary>
        /// This stub lacks the platform's MaskState (15), MaskAdjust (240) and IsForwardNavigation
        /// (256) members, so a mode can't be split into its state and adjust parts by those names;
        /// the values that are here match Android's.
        /// </summary>
        StateUnspecified = 0,
        StateUnchanged = 1,
        StateHidden = 2,
        StateAlwaysHidden = 3,
        StateVisible = 4,
        StateAlwaysVisible = 5,
        AdjustUnspecified = 0,
        AdjustResize = 16,
        AdjustPan = 32,
        AdjustNothing = 48,
    }
}
