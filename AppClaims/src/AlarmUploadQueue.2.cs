/*
 * Runs uploads by sending a broadcast to AlarmReceiver, and counts the queue as running while a
 * matching PendingIntent exists. Queuing a record stores it through the base class and then calls
 * Start, which stops any existing alarm before sending a fresh broadcast at once. Stop cancels the
 * alarm made from the same intent.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class AlarmUploadQueue : UploadQueueBase
    {
        public override bool IsRunning
        {
            get
            {
                var context = global::Android.App.Application.Context;
                var intent = new Intent(context, typeof(AlarmReceiver));
                var flags = PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.NoCreate);

                // NoCreate makes GetBroadcast return null rather than create an intent, so this
                // check has no side effect; request code 0 and AlarmReceiver must match Start and
                // Stop.
                return PendingIntent.GetBroadcast(context, 0, intent, flags) != null;
            }
        }

        public AlarmUploadQueue(Lazy<ISecureKeyStore> secureKeyStore, Lazy<ILogoutService> logoutService, Lazy<IRemoteConfiguration> remoteConfiguration, Lazy<IRetryableQueue<SyncRecord>> retryableQueue) : base(secureKeyStore, logoutService, remoteConfiguration, retryableQueue) { }

        public override void Start()
        {
            if (IsRunning)
            {
                // A running queue is cancelled first, so repeated Start calls leave one pending
                // broadcast.
                Stop(false);
            }

            Log.Info(ResourceStrings.GetString(1360), ResourceStrings.GetString(1373));

            var context = global::Android.App.Application.Context;
            var intent = new Intent(context, typeof(AlarmReceiver));
            var flags = PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.CancelCurrent);

            // CancelCurrent replaces any existing PendingIntent, and Send delivers the broadcast
            // now rather than at a scheduled time.
            PendingIntent.GetBroadcast(context, 0, intent, flags).Send(context, Result.Ok, intent);
        }

        public override void Stop(bool force = false)
        {
            if (!IsRunning)
            {
                return;
            }

            Log.Info(ResourceStrings.GetString(1418), ResourceStrings.GetString(1451));

            var context = global::Android.App.Application.Context;
            var alarm = (global::Android.App.AlarmManager)context.GetSystemService(ResourceStrings.GetString(1492));
            var intent = new Intent(context, typeof(AlarmReceiver));
            var flags = PendingIntentExtensions.WithImmutableFlagIfNeeded(PendingIntentFlags.CancelCurrent);
            // Built with the same context, request code and receiver as Start, so the alarm
            // cancels the matching entry.
            var pendingIntent = PendingIntent.GetBroadcast(context, 0, intent, flags);

            alarm.Cancel(pendingIntent);
        }

        public override async Task RemoveAsync(SyncRecord item)
        {
            await RemoveFromStoreAsync(item);
        }

        protected override async Task<SyncRecord> QueueForUploadAsync(Dictionary<string, string> headers, long? sizeBytes, int? maxRetries, Uri endpoint, List<AttachmentItem> attachments)
        {
            // The size goes into CreatedTicks and the retry limit into Version; headers and
            // attachments are stored as JSON strings.
            var record = new SyncRecord
            {
                Status = 0,
                CreatedTicks = sizeBytes,
                Version = maxRetries,
                Key = JsonConvert.SerializeObject(headers),
                Code = JsonConvert.SerializeObject(attachments),
                Description = endpoint.AbsoluteUri,
            };

            await PushToStoreAsync(record);

            Start();

            return record;
        }

        public override async Task QueueForUploadAsync(SyncRecord item)
        {
            // Requeued items get a fresh timestamp and status 0, the same status new records start
            // with.
            item.LastModified = DateTime.Now;
            item.Status = 0;

            await PushToStoreAsync(item);

            Start();
        }
    }
}
