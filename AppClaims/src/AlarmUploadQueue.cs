/*
 * Runs claim uploads by sending Android broadcasts to ClaimSyncReceiver, and treats the existence
 * of a PendingIntent with request code 0 as the sign that the queue is running. Both queuing
 * methods store the item through the base class's PushItemAsync and then call Start, which sends
 * the broadcast again. Stop cancels the matching alarm through AlarmManager.
 */
#pragma warning disable
using Android.Content;

namespace App.Claims
{
    internal sealed class AlarmUploadQueue : UploadQueue
    {
        public AlarmUploadQueue(System.Lazy<IStorageService> storageService, System.Lazy<ISessionService> sessionService, System.Lazy<IConfigurationService> configurationService, System.Lazy<IRetryQueue<ClaimItem2>> retryQueue) : base(storageService, sessionService, configurationService, retryQueue)
        {
        }

        public override bool IsRunning
        {
            get
            {
                var context = Android.App.Application.Context;
                var alarmIntent = new Intent(context, typeof(ClaimSyncReceiver));

                var flags =
                    PendingIntentExtensions.WithImmutableFlag(Android.App.PendingIntentFlags.NoCreate);

                // NoCreate makes GetBroadcast return null instead of creating a PendingIntent, so
                // checking the state has no side effect.
                return Android.App.PendingIntent.GetBroadcast(context, 0, alarmIntent, flags) != null;
            }
        }

        public override void Start()
        {
            // Calls Stop first when already running, so the alarm is cancelled before the
            // broadcast is sent again.
            if (IsRunning)
            {
                Stop();
            }

            Android.Util.Log.Info(StringTable3.Get(25163), StringTable3.Get(25164));

            var context = Android.App.Application.Context;
            var alarmIntent = new Intent(context, typeof(ClaimSyncReceiver));

            // UpdateCurrent reuses any existing PendingIntent with the same intent and request
            // code 0 rather than making a second one.
            var requestCode =
                PendingIntentExtensions.WithImmutableFlag(Android.App.PendingIntentFlags.UpdateCurrent);

            var pendingIntent = Android.App.PendingIntent.GetBroadcast(
                context,
                0,
                alarmIntent,
                requestCode);

            // Sends the broadcast at once instead of scheduling it with AlarmManager.
            pendingIntent.Send(context, Android.App.Result.Ok, alarmIntent);
        }

        public override void Stop(bool force = false)
        {
            if (!IsRunning)
            {
                return;
            }

            Android.Util.Log.Info(StringTable3.Get(25110), StringTable3.Get(26023));

            var context = Android.App.Application.Context;
            var alarmManager = (Android.App.AlarmManager)context.GetSystemService(StringTable3.Get(26002));

            var alarmIntent = new Intent(context, typeof(ClaimSyncReceiver));

            var flags =
                PendingIntentExtensions.WithImmutableFlag(Android.App.PendingIntentFlags.UpdateCurrent);

            // The intent target and request code 0 must match those in Start and IsRunning, or
            // Cancel would not find the same PendingIntent.
            var pendingIntent = Android.App.PendingIntent.GetBroadcast(
                context,
                0,
                alarmIntent,
                flags);

            alarmManager.Cancel(pendingIntent);
        }

        public override async System.Threading.Tasks.Task RemoveAsync(ClaimItem2 item)
        {
            await RemoveItemAsync(item);
        }

        protected override async System.Threading.Tasks.Task<ClaimItem2> QueueForUploadAsync(
            System.Collections.Generic.Dictionary<string, string> headers,
            long? fileSize,
            int? retryCount,
            System.Uri targetUri,
            System.Collections.Generic.List<UploadItem> attachments)
        {
            // Headers and attachments are stored as JSON strings and the target as its absolute
            // URI text, and Version starts at 0.
            ClaimItem2 queuedForUpload = new()
            {
                Version = 0,
                FamilyId = fileSize,
                MemberIndex = retryCount,
                Headers = Newtonsoft.Json.JsonConvert.SerializeObject(headers),
                ClaimFiles = Newtonsoft.Json.JsonConvert.SerializeObject(attachments),
                RequestUri = targetUri.AbsoluteUri
            };

            await PushItemAsync(queuedForUpload);

            Start();

            return queuedForUpload;
        }

        public override async System.Threading.Tasks.Task QueueForUploadAsync(ClaimItem2 item)
        {
            // Stamps local time and resets Version to 0 before pushing the caller's item.
            item.CreatedAt = System.DateTime.Now;
            item.Version = 0;
            await PushItemAsync(item);
            Start();
        }
    }
}
