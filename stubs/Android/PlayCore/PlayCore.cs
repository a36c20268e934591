// Stand-in for Play Core's in-app updates (Com.Google.Android.Play.Core.Appupdate, .Install.Model, .Tasks): the
// store's latest version code is the installed one (no update) unless a test sets a higher one; an update flow the
// app starts is recorded and completes at once.
using Android.App;
using Android.Content;
using Android.Runtime;
using Com.Google.Android.Play.Core.Install.Model;

namespace Com.Google.Android.Play.Core.Tasks
{
    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    public interface IOnSuccessListener : IJavaObject
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public partial class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result) => this.Result = result;

        /// <summary>
        /// The task is always complete and successful here, whereas a Play Core task reports its
        /// real state and may fail.
        /// </summary>
        public bool IsComplete => true;

        public bool IsSuccessful => true;

        public Java.Lang.Object Result { get; }

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            Microsoft.Maui.ApplicationModel.MainThread.Post(() => listener.OnSuccess(this.Result));
            return this;
        }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Microsoft.Maui.ApplicationModel.MainThread.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}

namespace Com.Google.Android.Play.Core.Install.Model
{
    public static class UpdateAvailability
    {
        public const int Unknown = 0;
        public const int UpdateNotAvailable = 1;
        public const int UpdateAvailable = 2;
        public const int DeveloperTriggeredUpdateInProgress = 3;
    }

    public static class AppUpdateType
    {
        public const int Flexible = 0;
        public const int Immediate = 1;
    }
}

namespace Com.Google.Android.Play.Core.Appupdate
{
    using Com.Google.Android.Play.Core.Tasks;

    public interface IAppUpdateManager : IJavaObject
    {
        Task AppUpdateInfo { get; }

        Task StartUpdateFlow(AppUpdateInfo appUpdateInfo, Activity activity, AppUpdateOptions options);
    }

    public static class AppUpdateManagerFactory
    {
        /// <summary>The version code the store offers; null: the installed one.</summary>
        public static int? StoreVersionCode { get; set; }

        /// <summary>The update types of the update flows the app started.</summary>
        public static System.Collections.Generic.List<int> StartedFlows { get; } = new System.Collections.Generic.List<int>();

        public static IAppUpdateManager Create(Context context) => new StoreUpdateManager();

        private sealed class StoreUpdateManager : Java.Lang.Object, IAppUpdateManager
        {
            public Task AppUpdateInfo => new Task(new AppUpdateInfo(StoreVersionCode ?? global::Android.Content.PM.PackageManager.VersionCode));

            /// <summary>
            /// No update screen is shown: the update type is recorded in StartedFlows and a
            /// finished task with no result is returned, whereas Play Core shows the store's update
            /// flow.
            /// </summary>
            public Task StartUpdateFlow(AppUpdateInfo appUpdateInfo, Activity activity, AppUpdateOptions options)
            {
                lock (StartedFlows) StartedFlows.Add(options.AppUpdateType);
                return new Task(null);
            }
        }
    }

    public sealed partial class AppUpdateInfo : Java.Lang.Object
    {
        internal AppUpdateInfo(int availableVersionCode) => this.AvailableVersionCode = availableVersionCode;

        public int AvailableVersionCode { get; }

        /// <summary>
        /// Only UpdateAvailable or UpdateNotAvailable can come back here, whereas Play Core can
        /// also report Unknown or DeveloperTriggeredUpdateInProgress.
        /// </summary>
        public int UpdateAvailability() => this.AvailableVersionCode > global::Android.Content.PM.PackageManager.VersionCode
            ? Install.Model.UpdateAvailability.UpdateAvailable
            : Install.Model.UpdateAvailability.UpdateNotAvailable;

        /// <summary>
        /// The update type is ignored and any type is allowed whenever an update is available,
        /// whereas Play Core answers for each type separately.
        /// </summary>
        public bool IsUpdateTypeAllowed(int appUpdateType) => this.UpdateAvailability() == Install.Model.UpdateAvailability.UpdateAvailable;
    }

    public sealed partial class AppUpdateOptions : Java.Lang.Object
    {
        private AppUpdateOptions(int appUpdateType) => this.AppUpdateType = appUpdateType;

        public int AppUpdateType { get; }

        public static AppUpdateOptions DefaultOptions(int appUpdateType) => new AppUpdateOptions(appUpdateType);
    }
}
