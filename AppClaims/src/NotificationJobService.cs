/*
 * Publishes notifications that were queued in storage. Enqueue hands an intent to the job service,
 * and OnHandleWork blocks on RequestUpdates. Under a process-wide lock, RequestUpdates reads the
 * stored XML list, cancels existing notifications, publishes or schedules each entry, and then
 * overwrites the stored value with an empty serialized list.
 */
using Android.App;
using Android.Runtime;
using AndroidX.Core.App;
using Autofac;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;

namespace App.Claims
{
    [Service(Exported = false, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class NotificationJobService : JobIntentService
    {
        /// <summary>
        /// Static, so every instance shares one lock; RequestUpdates holds it from reading storage
        /// until the emptied list is saved.
        /// </summary>
        public static readonly AsyncLock ConfigLoader = new AsyncLock();

        /// <summary>
        /// Resolved from the container on first use rather than at construction.
        /// </summary>
        private readonly Lazy<IStorageService> Storage = new Lazy<IStorageService>(() => ContainerBootstrap.Container.Resolve<IStorageService>());

        private readonly Lazy<INotificationService> NotificationPublisher = new Lazy<INotificationService>(() => ContainerBootstrap.Container.Resolve<INotificationService>());

        public static void Enqueue(Context context, Intent work)
        {
            // All work for one JobIntentService class must be enqueued under the same job id.
            EnqueueWork(context, Java.Lang.Class.FromType(typeof(NotificationJobService)), 21135, work);
        }

        public NotificationJobService() : base()
        {
        }

        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java instance.
        /// </summary>
        public NotificationJobService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnHandleWork(Intent intent)
        {
            try
            {
                // Blocking is acceptable here because OnHandleWork runs on a background thread;
                // any exception is caught and dropped, so the work item still completes.
                RequestUpdates().GetAwaiter().GetResult();
            }
            catch (Exception)
            {
            }
        }

        private async Task RequestUpdates()
        {
            using (await ConfigLoader.LockAsync().ConfigureAwait(false))
            {
                var serializedNotifications = await Storage.Value.GetStringAsync(StringTable3.Get(6450)).ConfigureAwait(false);
                if (string.IsNullOrEmpty(serializedNotifications))
                {
                    return;
                }

                var notifications = NotificationSerializer.DeserializeList(serializedNotifications);
                await NotificationPublisher.Value.CancelNotificationsAsync().ConfigureAwait(false);
                foreach (var notification in notifications)
                {
                    // A Delay already past, such as 09:00 when it is 09:05, publishes at once; a
                    // later Delay schedules the notification instead.
                    if (notification.Delay < DateTime.Now) await NotificationPublisher.Value.PublishNotificationAsync(notification.Id, notification.NotificationTitle, notification.NotificationBody).ConfigureAwait(false); else await NotificationPublisher.Value.PublishDelayedNotificationAsync(notification.Id, notification.Delay, notification.NotificationTitle, notification.NotificationBody).ConfigureAwait(false);
                }

                var serialisedHealthUpdate = NotificationSerializer.SerializeList(new List<PendingNotification>());
                await Storage.Value.SaveStringAsync(StringTable3.Get(6450), serialisedHealthUpdate).ConfigureAwait(false);
            }
        }
    }
}
