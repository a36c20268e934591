using System;
using Android.App;
using Android.Content;

namespace App.Claims
{
    /// <summary>
    /// Exported is false, yet the system still delivers BOOT_COMPLETED, so only the platform, not
    /// other apps, can trigger this.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { "android.intent.action.BOOT_COMPLETED" })]
    public class BootCompletedReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BootCompletedReceiver()
        {
        }

        /// <summary>
        /// Constructor with parameter.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="jniHandleOwnership">The jni handle ownership.</param>
        public BootCompletedReceiver(IntPtr handle, Android.Runtime.JniHandleOwnership jniHandleOwnership)
            : base(handle, jniHandleOwnership)
        {
        }

        /// <summary>
        /// Handles the Android boot complete.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="intent">The intent.</param>
        public override void OnReceive(Context context, Intent intent)
        {
            // Boot delivers the broadcast in a fresh process, so the application state must be set
            // up before any job is queued; otherwise the job would run against uninitialised
            // state.
            ProviderFinderApplication.EnsureInitialised();
            ExecuteBootCompleteAlarm(context);
        }

        private void ExecuteBootCompleteAlarm(Context context)
        {
            // The intent's target is the job service itself, which Enqueue hands to the job queue.
            var serviceIntent = new Intent(context, typeof(NotificationJobService));
            NotificationJobService.Enqueue(context, serviceIntent);
        }
    }
}
