/*
 * Checks Google Play for an immediate in-app update and starts that update on the current
 * activity. DoesNeedUpdateAsync turns the Java update-info task into awaited results through
 * listener objects that complete TaskCompletionSources, and it caches the returned info.
 * StartUpdateFlowAsync reuses that cached info, so it does nothing unless a check has succeeded
 * first. The update manager is created from the current activity on first use; if creation throws,
 * the error is logged and every later step sees no manager. RegisterLifecycleObserver makes each
 * app foreground start run a delayed CheckForUpdateAsync.
 */
#nullable enable

using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Runtime;
using AndroidX.Lifecycle;
using Com.Google.Android.Play.Core.Appupdate;
using Com.Google.Android.Play.Core.Install.Model;
using Com.Google.Android.Play.Core.Tasks;
using Java.Interop;
using Microsoft.Maui.ApplicationModel;
using static AndroidX.Lifecycle.Lifecycle.Event;
using static AndroidX.Lifecycle.ProcessLifecycleOwner;
using Task = System.Threading.Tasks.Task;

namespace App.Claims;

public class InAppUpdateManager : UpdateCheckerBase
{
    private readonly Lazy<IExceptionLogger> loggingHandler;
    private IAppUpdateManager? appUpdateManager;
    /// <summary>
    /// Result of the last successful check. It is reset at the start of every check, so a failed
    /// check leaves StartUpdateFlowAsync nothing to start.
    /// </summary>
    private AppUpdateInfo? appUpdateInfo;

    public InAppUpdateManager(
        Lazy<IDialogService> dialogService,
        Lazy<IStorageService> storageService,
        Lazy<IExceptionLogger> loggingHandler)
        : base(dialogService, storageService)
    {
        this.loggingHandler = loggingHandler;
    }

    /// <summary>
    /// A failed creation stores null, so the next access tries again.
    /// </summary>
    private IAppUpdateManager? AppUpdateManager =>
        this.appUpdateManager ??= this.CreateAppUpdateManager();

    public void RegisterLifecycleObserver()
    {
        var observer = new ForegroundLifecycleObserver(this);
        // Observes the whole process lifecycle, not one activity, so OnStart fires when the app as
        // a whole comes to the foreground.
        Get().Lifecycle.AddObserver(observer);
    }

    /// <summary>
    /// Checks if an immediate in app update is available.
    /// </summary>
    /// <returns><c>true</c> if an update is available.</returns>
    public override async Task<bool> DoesNeedUpdateAsync()
    {
        this.appUpdateInfo = null;

        if (this.AppUpdateManager == null)
        {
            return false;
        }

        // The success listener delivers the info and the complete listener reports success or
        // failure. The info source is awaited only after completion reports success, because on
        // failure nothing ever sets it.
        TaskCompletionSource<AppUpdateInfo> appInfoTaskCompletionSource = new TaskCompletionSource<AppUpdateInfo>();
        var downloadTask = this.AppUpdateManager.AppUpdateInfo;
        downloadTask.AddOnSuccessListener(new AppUpdateInfoSuccessListener(appInfoTaskCompletionSource));
        TaskCompletionSource<bool> onCompleteTcs = new TaskCompletionSource<bool>();
        downloadTask.AddOnCompleteListener(new UpdateFlowCompleteListener(onCompleteTcs));

        bool completedSuccessfully = await onCompleteTcs.Task;
        if (completedSuccessfully is false)
        {
            return false;
        }

        this.appUpdateInfo = await appInfoTaskCompletionSource.Task;

        var updateStatus = this.appUpdateInfo.UpdateAvailability();
        // For example, UpdateAvailable with Immediate allowed gives true, and an update already in
        // progress also counts. If Immediate is not allowed, the result is false.
        return (updateStatus.Equals(UpdateAvailability.UpdateAvailable)
                || updateStatus.Equals(UpdateAvailability.DeveloperTriggeredUpdateInProgress))
            && this.appUpdateInfo.IsUpdateTypeAllowed(AppUpdateType.Immediate);
    }

    protected override void Dispose(bool disposing)
    {
        // Releases the Java peers and clears the fields, whatever the value of disposing.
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

    protected override async Task StartUpdateFlowAsync()
    {
        // Needs a prior DoesNeedUpdateAsync call that stored info; otherwise the call returns at
        // once.
        if (this.appUpdateInfo == null || this.AppUpdateManager == null)
        {
            return;
        }

        Activity activity = Platform.CurrentActivity!;

        TaskCompletionSource<bool> onComplete = new TaskCompletionSource<bool>();

        // The completion result is awaited but ignored, so a failed flow ends this method the same
        // way as a successful one.
        this.AppUpdateManager.StartUpdateFlow(this.appUpdateInfo, activity, AppUpdateOptions.DefaultOptions(AppUpdateType.Immediate))
            .AddOnCompleteListener(new UpdateFlowCompleteListener(onComplete));

        await onComplete.Task;
    }

    private IAppUpdateManager? CreateAppUpdateManager()
    {
        try
        {
            // The factory is given the current activity, which is assumed to be non-null.
            return AppUpdateManagerFactory.Create(Platform.CurrentActivity!);
        }
        catch (Exception e)
        {
            this.loggingHandler.Value.LogHandledException(e);
            // With a null manager, DoesNeedUpdateAsync returns false and StartUpdateFlowAsync
            // returns without acting.
            return null;
        }
    }

    private class UpdateFlowCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        /// <summary>
        /// The completion source is held strongly so the awaiting caller stays alive until the
        /// Java-side task completes.
        /// </summary>
        private readonly TaskCompletionSource<bool>? strongTcs;

        public UpdateFlowCompleteListener(TaskCompletionSource<bool> tcs)
        {
            this.strongTcs = tcs;
        }

        public UpdateFlowCompleteListener(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public void OnComplete(Com.Google.Android.Play.Core.Tasks.Task? p0)
        {
            // A null task counts as a failure, so the awaiting caller always gets false rather
            // than hanging.
            this.strongTcs?.SetResult(p0 != null && p0.IsSuccessful);
        }
    }

    private class AppUpdateInfoSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        /// <summary>
        /// Held weakly, unlike the completion source; if the source has been collected, the info is
        /// dropped.
        /// </summary>
        private readonly WeakReference<TaskCompletionSource<AppUpdateInfo>>? weakTcs;

        public AppUpdateInfoSuccessListener(TaskCompletionSource<AppUpdateInfo> tcs)
        {
            this.weakTcs = new WeakReference<TaskCompletionSource<AppUpdateInfo>>(tcs);
        }

        public AppUpdateInfoSuccessListener(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
        {
        }

        public void OnSuccess(Java.Lang.Object? p0)
        {
            // Results that are not AppUpdateInfo are ignored, so the source stays unset.
            var info = p0 as AppUpdateInfo;
            if (info == null)
            {
                return;
            }

            if (this.weakTcs == null || !this.weakTcs.TryGetTarget(out var tcs))
            {
                return;
            }

            tcs.SetResult(info);
        }
    }

    private class ForegroundLifecycleObserver : Java.Lang.Object, ILifecycleObserver
    {
        private readonly WeakReference<InAppUpdateManager>? weakEventManager;

        public ForegroundLifecycleObserver(InAppUpdateManager eventMgr)
        {
            this.weakEventManager = new WeakReference<InAppUpdateManager>(eventMgr);
        }

        public ForegroundLifecycleObserver(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
        
        /// <summary>
        /// Because the method is async void, nothing awaits it, so check errors are caught and
        /// logged here. The manager is held weakly, so a collected manager means no check runs.
        /// After the 30-second wait, there is a further 2-second delay.
        /// </summary>
        [Export]
        [OnStart]
        public async void OnAppForeground()
        {
            // A gap before checking to show the toast affirming the successful download
            await Task.Delay(TimeSpan.FromSeconds(30));

            if (this.weakEventManager != null
                && this.weakEventManager.TryGetTarget(out var versionUpdate))
            {
                await Task.Delay(TimeSpan.FromSeconds(2));

                // Check to see if there is a downloaded update waiting
                try
                {
                    await versionUpdate.CheckForUpdateAsync();
                }
                catch (Exception e)
                {
                    versionUpdate.loggingHandler.Value.LogHandledException(e);
                }
            }
        }
    }
}
