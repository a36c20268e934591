/*
 * Runs when the device finishes booting, initialising the application and then queuing a
 * notification job through the job service's Enqueue method.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.Work;

namespace App.Claims
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { Android.Content.Intent.ActionBootCompleted })]
    public class BootReceiver : BroadcastReceiver
    {
        public BootReceiver()
        {

        }

        // Lets the Xamarin runtime build a managed wrapper around an existing Java receiver
        // object.
        public BootReceiver(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {

        }

        public override void OnReceive(Context context, Intent intent)
        {
            // Comes before scheduling because a boot broadcast can start the process without
            // launching any activity.
            ProviderFinderApplication.EnsureInitialised();
            ScheduleNotificationJob(context);
        }

        private void ScheduleNotificationJob(Context context)
        {
            Intent jobIntent = new Intent(context, typeof(NotificationJobService));
            NotificationJobService.Enqueue(context, jobIntent);
        }
    }
}
