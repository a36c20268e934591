/*
 * Schedules background refreshes of the persistent queue through Android WorkManager. The base
 * processor gets a one-minute interval. Whenever it asks for a new interval, one delayed one-time
 * request is enqueued under a fixed unique name, and that request runs BackgroundRefreshWorker.
 * When the queue reports empty, the pending request is cancelled before the base is notified. The
 * scheduling and cancelling paths both use the name from StringTable3.Get(4679), so they act on
 * the same request.
 */
using System;
using AndroidX.Work;
using Autofac;

namespace App.Claims
{
    public class BackgroundRefreshScheduler : BackgroundQueueProcessor
    {
        /// <summary>
        /// The first argument passed to the base constructor. It is fixed for every instance.
        /// </summary>
        private static readonly TimeSpan TimeBetweenQueueProcessing = TimeSpan.FromMinutes(1);

        public BackgroundRefreshScheduler(Lazy<IComponentContext> componentContext, Lazy<IPersistentQueue> persistentQueue, Lazy<IExceptionLogger> exceptionLogger, Lazy<IStorageService> storageService)
            : base(TimeBetweenQueueProcessing, componentContext, persistentQueue, exceptionLogger)
        {
        }

        /// <summary>
        /// Cancelling first means a request scheduled earlier cannot start the worker after the
        /// queue has already drained.
        /// </summary>
        public override void NotifyQueueEmpty()
        {
            CancelScheduledWork();
            base.NotifyQueueEmpty();
        }

        protected override void SetProcessingInterval(TimeSpan delay)
        {
            // The pending request is cancelled before enqueuing, so the Keep policy below never
            // finds an earlier request under the same name and the new delay always applies.
            CancelScheduledWork();

            // Each call builds a fresh request. For example, a one-minute delay means the worker
            // starts no sooner than one minute after enqueueing, and later if the constraints are
            // not yet met.
            var activeWork = CreateWorkRequest(delay);

            // This unique name must match the one in CancelScheduledWork. If the two differed, the
            // cancel would miss this request and the Keep policy would then discard every later
            // one.
            WorkManager.GetInstance(Android.App.Application.Context).BeginUniqueWork(
                    StringTable3.Get(4679),
                    ExistingWorkPolicy.Keep,
                    activeWork)
                .Enqueue();
        }

        /// <summary>
        /// Cancels the pending unique request this class enqueued, and no other work.
        /// </summary>
        private static void CancelScheduledWork()
        {
            // Cancelling a name with nothing enqueued under it has no effect. This makes the
            // method usable from both paths without checking first.
            WorkManager.GetInstance(Android.App.Application.Context).CancelUniqueWork(StringTable3.Get(4679));
        }

        private static OneTimeWorkRequest CreateWorkRequest(TimeSpan delay)
        {
            // Runs BackgroundRefreshWorker once after the delay. The tag lets the request be found
            // by tag in addition to its unique name.
            return new OneTimeWorkRequest.Builder(typeof(BackgroundRefreshWorker))
                .AddTag(StringTable3.Get(4622))
                .SetConstraints(CreateConstraints())
                .SetInitialDelay(delay)
                .Build();
        }

        /// <summary>
        /// Repeats at the given interval with the same constraints as the one-time request, under
        /// its own tag. WorkManager raises intervals below its fifteen-minute minimum to that
        /// minimum.
        /// </summary>
        private PeriodicWorkRequest CreatePeriodicWorkRequest(TimeSpan interval)
        {
            return new PeriodicWorkRequest.Builder(typeof(BackgroundRefreshWorker), interval)
                .AddTag(StringTable3.Get(5567))
                .SetConstraints(CreateConstraints())
                .Build();
        }

        /// <summary>
        /// Both request types share these constraints. The work waits for a connected network that
        /// is not roaming and for the battery not to be low.
        /// </summary>
        private static Constraints CreateConstraints()
        {
            var constraintBuilder = new Constraints.Builder();
            constraintBuilder.SetRequiredNetworkType(NetworkType.NotRoaming);
            constraintBuilder.SetRequiresBatteryNotLow(true);

            return constraintBuilder.Build();
        }
    }
}
