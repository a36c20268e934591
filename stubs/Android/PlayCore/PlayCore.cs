// Stand-in for Play Core's in-app updates (Com.Google.Android.Play.Core.Appupdate, .Install.Model, .Tasks):
// there is no store here, so the update check answers "no update" and an update flow completes at once.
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
        public static IAppUpdateManager Create(Context context) => new NoUpdateManager();

        private sealed class NoUpdateManager : Java.Lang.Object, IAppUpdateManager
        {
            public Task AppUpdateInfo => new Task(new AppUpdateInfo());

            public Task StartUpdateFlow(AppUpdateInfo appUpdateInfo, Activity activity, AppUpdateOptions options) => new Task(null);
        }
    }

    public sealed partial class AppUpdateInfo : Java.Lang.Object
    {
        public int UpdateAvailability() => Install.Model.UpdateAvailability.UpdateNotAvailable;

        public bool IsUpdateTypeAllowed(int appUpdateType) => false;
    }

    public sealed partial class AppUpdateOptions : Java.Lang.Object
    {
        private AppUpdateOptions(int appUpdateType) => this.AppUpdateType = appUpdateType;

        public int AppUpdateType { get; }

        public static AppUpdateOptions DefaultOptions(int appUpdateType) => new AppUpdateOptions(appUpdateType);
    }
}
