// Stand-in for the Android side of Microsoft.Maui.ApplicationModel (Platform, MainThread, Permissions, AppInfo).
// Platform.CurrentActivity is the activity last created or resumed: Platform.Init(application) registers for the
// application's activity lifecycle callbacks, and Platform.Init(activity, bundle) or OnResume(activity) set it too.
// Permissions are not asked of anyone: a request is answered with Permissions.Answer (Granted unless the
// device says otherwise), and the answer is kept for later checks.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Microsoft.Maui.ApplicationModel
{
    public static class Platform
    {
        private static readonly LifecycleListener Listener = new LifecycleListener();
        private static WeakReference<Activity> currentActivity = new WeakReference<Activity>(null);
        private static Application application;

        public static Activity CurrentActivity => currentActivity.TryGetTarget(out var activity) ? activity : null;

        public static Context AppContext => (Context)application ?? CurrentActivity;

        public static void Init(Application app)
        {
            if (application == app)
            {
                return;
            }

            application?.UnregisterActivityLifecycleCallbacks(Listener);
            application = app;
            app.RegisterActivityLifecycleCallbacks(Listener);
        }

        /// <summary>
        /// Only the activity is recorded here, whereas MAUI's Init(activity, bundle) also registers
        /// for the activity's application lifecycle callbacks.
        /// </summary>
        public static void Init(Activity activity, Bundle bundle) => OnResume(activity);

        public static void OnResume(Activity activity = null)
        {
            if (activity != null)
            {
                currentActivity = new WeakReference<Activity>(activity);
            }
        }

        /// <summary>
        /// The body is empty because no request ever waits on the system here, whereas MAUI passes
        /// the results on to its pending permission requests.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        private sealed class LifecycleListener : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => OnResume(activity);

            public void OnActivityResumed(Activity activity) => OnResume(activity);

            public void OnActivityDestroyed(Activity activity)
            {
                if (ReferenceEquals(CurrentActivity, activity))
                {
                    currentActivity = new WeakReference<Activity>(null);
                }
            }

            public void OnActivityPaused(Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
            {
            }

            public void OnActivityStarted(Activity activity)
            {
            }

            public void OnActivityStopped(Activity activity)
            {
            }
        }
    }

    public static class MainThread
    {
        public static bool IsMainThread => Looper.MainLooper?.IsCurrentThread ?? true;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread)
            {
                action();
            }
            else
            {
                Post(action);
            }
        }

        // Queues work for the main thread even when called on it; with no main looper (no device) it runs now.
        internal static void Post(Action action)
        {
            if (Looper.MainLooper == null)
            {
                action();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(action);
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action) =>
            InvokeOnMainThreadAsync(() =>
            {
                action();
                return true;
            });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                return Task.FromResult(func());
            }

            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(() =>
            {
                try
                {
                    tcs.TrySetResult(func());
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });
            return tcs.Task;
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) =>
            InvokeOnMainThreadAsync(async () =>
            {
                await funcTask().ConfigureAwait(false);
                return true;
            });

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) =>
            InvokeOnMainThreadAsync<Task<T>>(() => funcTask()).Unwrap();

        public static Task<SynchronizationContext> GetMainThreadSynchronizationContextAsync() =>
            InvokeOnMainThreadAsync(() => SynchronizationContext.Current);
    }

    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4,
        Limited = 5,
    }

    public static class Permissions
    {
        private static readonly ConcurrentDictionary<Type, PermissionStatus> Statuses = new ConcurrentDictionary<Type, PermissionStatus>();

        public static PermissionStatus Answer { get; set; } = PermissionStatus.Granted;

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new() =>
            new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            /// <summary>
            /// A permission that has never been requested gives Unknown here, and a requested one
            /// gives the answer stored for it, whereas MAUI reads the permission's current state
            /// from Android.
            /// </summary>
            public virtual Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(Statuses.TryGetValue(this.GetType(), out var status) ? status : PermissionStatus.Unknown);

            /// <summary>
            /// Nothing is shown to the user: the current Answer is stored under the permission's
            /// type and returned at once, whereas MAUI shows the system permission dialog.
            /// </summary>
            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(Statuses[this.GetType()] = Answer);
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class Media : BasePermission
        {
        }

        public class Photos : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }

    public static class AppInfo
    {
        public static string PackageName => Platform.AppContext?.PackageName;

        /// <summary>
        /// The body is empty, whereas MAUI opens the app's page in the system settings.
        /// </summary>
        public static void ShowSettingsUI()
        {
        }
    }
}
