/*
 * Asks the Google Play in-app update service whether an immediate update is available, and starts
 * that update over the current activity. Play Core tasks are turned into awaitable .NET tasks by
 * small listener objects that complete TaskCompletionSource instances. DoesNeedUpdateAsync must
 * run before StartUpdateFlowAsync, because it stores the fetched update info that the flow needs.
 * The update manager is created on first use, and both it and the info are released in Dispose.
 * RegisterLifecycleObserver hooks the process lifecycle so that each foreground start runs a
 * delayed CheckForUpdateAsync from the base class.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Runtime;
    using AndroidX.Lifecycle;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Com.Google.Android.Play.Core.Appupdate;
    using Com.Google.Android.Play.Core.Install.Model;
    using Com.Google.Android.Play.Core.Tasks;
    using Microsoft.Maui.ApplicationModel;
    using Task = System.Threading.Tasks.Task;

    /// <summary>
    /// Implementation for checking and handling google play store updates.
    /// </summary>
    public class AppUpdateChecker : AppStoreUpdateChecker
    {
        /// <summary>
        /// Resolved only when an exception has to be logged.
        /// </summary>
        private readonly Lazy<ILoggingService> loggingServiceField;

        /// <summary>
        /// Backing field for AppUpdateManager, and the instance Dispose releases.
        /// </summary>
        private IAppUpdateManager? appUpdateManager;
        /// <summary>
        /// Holds the result of the latest successful check, for use by StartUpdateFlowAsync.
        /// </summary>
        private AppUpdateInfo? appUpdateInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="AppUpdateChecker"/> class.
        /// </summary>
        /// <param name="dialogService">Dialog service.</param>
        /// <param name="keyStore">Secure keystore.</param>
        /// <param name="loggingService">Logger.</param>
        public AppUpdateChecker(Lazy<IDialogService> dialogService, Lazy<ISecureKeyStore> keyStore, Lazy<ILoggingService> loggingService)
            : base(dialogService, keyStore)
        {
            this.loggingServiceField = loggingService;
        }

        /// <summary>
        /// If creation returns null, ??= stores null, so the next access tries to create the
        /// manager again.
        /// </summary>
        private IAppUpdateManager? AppUpdateManager => this.appUpdateManager ??= this.CreateAppUpdateManager();

        /// <summary>
        /// Start monitoring the app for resume events. Check for app update when app comes to foreground.
        /// </summary>
        public void RegisterLifecycleObserver()
        {
            // The observer keeps only a weak reference to this checker, so registering it does not
            // keep the checker alive.
            LifecycleObserver observer = new LifecycleObserver(this);
            ProcessLifecycleOwner.Get().Lifecycle.AddObserver(observer);
        }

        /// <inheritdoc/>
        public async override Task<bool> DoesNeedUpdateAsync()
        {
            // Cleared first so that a failed or negative check never leaves stale info for
            // StartUpdateFlowAsync.
            this.appUpdateInfo = null;

            if (this.AppUpdateManager == null)
            {
                return false;
            }

            // This source receives the info from the success listener, while the second source
            // records whether the Play task succeeded at all.
            TaskCompletionSource<AppUpdateInfo> appUpdateInfoTaskCompletionSource = new TaskCompletionSource<AppUpdateInfo>();

            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

            Com.Google.Android.Play.Core.Tasks.Task task = this.AppUpdateManager.AppUpdateInfo;

            task.AddOnSuccessListener(new AppUpdateInfoListener(appUpdateInfoTaskCompletionSource));

            task.AddOnCompleteListener(new UpdateCompleteListener(taskCompletionSource));

            // The completion result is awaited first because the success listener only fires on
            // success, so awaiting the info on a failed task would wait forever.
            if (!await taskCompletionSource.Task)
            {
                return false;
            }

            this.appUpdateInfo = await appUpdateInfoTaskCompletionSource.Task;
            int updateAvailability = this.appUpdateInfo.UpdateAvailability();
            // Both conditions must hold. For example, UpdateAvailable with only flexible updates
            // allowed returns false, while DeveloperTriggeredUpdateInProgress with immediate
            // allowed returns true.
            return (updateAvailability.Equals(UpdateAvailability.UpdateAvailable) ||
                    updateAvailability.Equals(UpdateAvailability.DeveloperTriggeredUpdateInProgress)) &&
                    this.appUpdateInfo.IsUpdateTypeAllowed(AppUpdateType.Immediate);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The Java-bound objects are disposed and nulled so that later calls see them as
            // absent.
            if (this.appUpdateInfo != null)
            {
                this.appUpdateInfo.Dispose();
                this.appUpdateInfo = null;
            }

            if (this.appUpdateManager != null)
            {
                this.appUpdateManager.Dispose();
                this.appUpdateManager = null;
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc/>
        protected async override Task StartUpdateFlowAsync()
        {
            // Without info from a prior successful DoesNeedUpdateAsync there is nothing to start,
            // so the call simply returns.
            if (this.appUpdateInfo == null || this.AppUpdateManager == null)
            {
                return;
            }

            Activity activity = Platform.CurrentActivity;

            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

            // The Immediate type matches the type DoesNeedUpdateAsync required. The completion
            // flag is awaited only to wait for the flow to end, and its value is ignored.
            this.AppUpdateManager.StartUpdateFlow(this.appUpdateInfo, activity, AppUpdateOptions.DefaultOptions(AppUpdateType.Immediate))
                .AddOnCompleteListener(new UpdateCompleteListener(taskCompletionSource));

            await taskCompletionSource.Task;
        }

        /// <summary>
        /// Any failure to create the manager is logged and turned into null, which callers treat as
        /// no update support.
        /// </summary>
        private IAppUpdateManager? CreateAppUpdateManager()
        {
            try
            {
                return AppUpdateManagerFactory.Create(Platform.CurrentActivity);
            }
            catch (Exception e)
            {
                this.loggingServiceField.Value.LogHandledException(e);
                return null;
            }
        }

        /// <summary>
        /// Listener receiving the fetched app update info.
        /// </summary>
        private class AppUpdateInfoListener : Java.Lang.Object, IOnSuccessListener
        {
            /// <summary>
            /// Held weakly so the Java-side listener does not keep the awaiting source alive.
            /// </summary>
            private readonly WeakReference<TaskCompletionSource<AppUpdateInfo>> taskCompletionSourceWeakReference;

            public AppUpdateInfoListener(TaskCompletionSource<AppUpdateInfo> taskCompletionSource)
            {
                this.taskCompletionSourceWeakReference = new WeakReference<TaskCompletionSource<AppUpdateInfo>>(taskCompletionSource);
            }

            public AppUpdateInfoListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public void OnSuccess(Java.Lang.Object? result)
            {
                // A result that is not an AppUpdateInfo leaves the source uncompleted here.
                if (result is not AppUpdateInfo appUpdateInfo)
                {
                    return;
                }

                // The field is null when the instance came from the handle constructor, which does
                // not set it.
                if (this.taskCompletionSourceWeakReference is null || !this.taskCompletionSourceWeakReference.TryGetTarget(out TaskCompletionSource<AppUpdateInfo> taskCompletionSource))
                {
                    return;
                }

                taskCompletionSource.SetResult(appUpdateInfo);
            }
        }

        /// <summary>
        /// Listener for task completion.
        /// </summary>
        private class UpdateCompleteListener : Java.Lang.Object, IOnCompleteListener
        {
            private readonly WeakReference<TaskCompletionSource<bool>> taskCompletionSourceWeakReference;

            public UpdateCompleteListener(TaskCompletionSource<bool> taskCompletionSource)
            {
                this.taskCompletionSourceWeakReference = new WeakReference<TaskCompletionSource<bool>>(taskCompletionSource);
            }

            public UpdateCompleteListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public void OnComplete(Com.Google.Android.Play.Core.Tasks.Task task)
            {
                if (this.taskCompletionSourceWeakReference is null || !this.taskCompletionSourceWeakReference.TryGetTarget(out TaskCompletionSource<bool> taskCompletionSource))
                {
                    return;
                }

                // Completes with true only when a task was passed and it reports success.
                // Otherwise it completes with false, which lets callers stop waiting.
                taskCompletionSource.SetResult(task != null && task.IsSuccessful);
            }
        }

        /// <summary>
        /// Observer checking for updates when the app comes to foreground.
        /// </summary>
        private class LifecycleObserver : Java.Lang.Object, ILifecycleObserver
        {
            private readonly WeakReference<AppUpdateChecker> appUpdaterWeakReference;

            public LifecycleObserver(AppUpdateChecker appUpdater)
            {
                this.appUpdaterWeakReference = new WeakReference<AppUpdateChecker>(appUpdater);
            }

            public LifecycleObserver(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            [AndroidX.Lifecycle.Lifecycle.Event.OnStart]
            [Java.Interop.Export]
            public async void OnStart()
            {
                // Waits 30 seconds after the app comes to the foreground before checking whether
                // the checker still exists. The further 2-second pause then puts the update check
                // 32 seconds after the start event.
                await Task.Delay(TimeSpan.FromSeconds(30));

                if (this.appUpdaterWeakReference == null ||
                    !this.appUpdaterWeakReference.TryGetTarget(out AppUpdateChecker appUpdater))
                {
                    return;
                }

                await Task.Delay(TimeSpan.FromSeconds(2));

                try
                {
                    // The method is async void, so any exception is caught and logged here, since
                    // no caller could observe it.
                    await appUpdater.CheckForUpdateAsync();
                }
                catch (Exception e)
                {
                    appUpdater.loggingServiceField.Value.LogHandledException(e);
                }
            }
        }
    }
}
