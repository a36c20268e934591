using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Core.App;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    [Service(Permission = Manifest.Permission.BindJobService, Exported = false)]
    public class NotificationJobService : JobIntentService
    {
        /// <summary>
        /// Static so every instance shares one lock; other code taking this lock cannot overlap
        /// with the read, republish and clear below.
        /// </summary>
        public static readonly AsyncLockProvider SharedConfig = new AsyncLockProvider();

        private readonly Lazy<ISecureKeyStore> keyStore = new (() => ContainerSetup.Container.Resolve<ISecureKeyStore>());

        private readonly Lazy<INotificationService2> notificationsApi = new (() => ContainerSetup.Container.Resolve<INotificationService2>());

        public NotificationJobService()
        {
        }

        public NotificationJobService(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Enqueues the scheduled notification.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="intent">The intent.</param>
        public static void Enqueue(Context context, Intent intent)
        {
            // The job id ties all enqueued work to this service; work enqueued with this id runs
            // serially.
            EnqueueWork(context, Java.Lang.Class.FromType(typeof(NotificationJobService)), 21135, intent);
        }

        /// <summary>
        /// OnHandleWork method to retrieve the notification details from
        /// stored preferences and schedule notifications under this mechanism.
        /// </summary>
        /// <param name="intent">The intent.</param>
        protected override void OnHandleWork(Intent intent)
        {
            // Exceptions are swallowed so a failed run does not crash the app; the saved list then
            // stays in storage for a later run.
            try
            {
                var scheduleNotifications = this.OnHandleWorkAsync();

                // Blocks the worker thread until the async work finishes, since OnHandleWork must
                // not return before the work is done.
                scheduleNotifications.GetAwaiter().GetResult();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// OnHandleWork method to retrieve the notification details from
        /// stored preferences and schedule notifications under this mechanism.
        /// </summary>
        /// <returns>a task representing the work done</returns>
        private async Task OnHandleWorkAsync()
        {
            using (await SharedConfig.LockAsync().ConfigureAwait(false))
            {
                // Get key store instance
                var dataStore = this.keyStore.Value;
#pragma warning disable CA1416

                // Get the notification details
                var scheduledNotificationString = await dataStore.GetStringAsync("ScheduledNotificationDetails").ConfigureAwait(false);

                // Nothing saved means nothing to repost, so shown notifications are left as they
                // are.
                if (string.IsNullOrEmpty(scheduledNotificationString))
                {
                    return;
                }

                var notifications = NotificationSerializer.DeserializeList(scheduledNotificationString);

#pragma warning restore CA1416

                // Clears shown notifications first so reposting the same ids does not leave stale
                // ones beside the new.
                await this.notificationsApi.Value.CancelNotificationsAsync().ConfigureAwait(false);

                // Iterating all the notifications that are in the bundle
                foreach (var notification in notifications)
                {
                    // Overdue items are shown at once; items due exactly now or later are
                    // scheduled for their set time.
                    if (notification.DeliverAt < DateTime.Now)
                    {
                        await this.notificationsApi.Value.PublishNotificationAsync(notification.Id, notification.Title, notification.Body).ConfigureAwait(false);
                    }
                    else
                    {
                        await this.notificationsApi.Value.PublishDelayedNotificationAsync(notification.Id, notification.DeliverAt, notification.Title, notification.Body).ConfigureAwait(false);
                    }
                }

                // Once all the notifications are iterated clear the scheduled notifications list
#pragma warning disable CA1416
                var scheduledNotifications = NotificationSerializer.SerializeList(new List<NotificationItem>());
                // Runs only after every item is posted; a failure part-way skips this, so the list
                // is kept and retried.
                await dataStore.SaveStringAsync("ScheduledNotificationDetails", scheduledNotifications).ConfigureAwait(false);
#pragma warning restore CA1416
            }
        }
    }
}
