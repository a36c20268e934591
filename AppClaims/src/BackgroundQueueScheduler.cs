using System;
using Android.App;
using AndroidX.Work;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// Represents a job queue processor that runs on Android.
    /// </summary>    
    public class BackgroundQueueScheduler : BackgroundQueueProcessor
    {
        /// <summary>
        /// The minimum time between queue processing.
        /// </summary>
        private static readonly TimeSpan SafetyBuffer = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundQueueScheduler" /> class.
        /// </summary>
        /// <param name="componentContext">The component context.</param>
        /// <param name="jobQueue">The job queue.</param>
        /// <param name="loggingService">The logging service.</param>
        /// <param name="keyStore">The key store service.</param>
        public BackgroundQueueScheduler(
            Lazy<IComponentContext> componentContext,
            Lazy<IPersistentQueue> jobQueue,
            Lazy<IExceptionLogger> loggingService,
            Lazy<ISecureKeyStore> keyStore)
            : base(SafetyBuffer, componentContext, jobQueue, loggingService)
        {
        }

        /// <inheritdoc />
        public override void NotifyQueueEmpty()
        {
            // Drops any pending delayed attempt before the base class handles the empty queue, so
            // no worker wakes up for a queue with nothing in it.
            CancelScheduledProcessAttempt();
            base.NotifyQueueEmpty();
        }

        /// <inheritdoc />
        protected override void SetProcessingInterval(TimeSpan interval)
        {
            // Clears earlier scheduled work first; otherwise the Keep policy below would leave an
            // older request in place and ignore the new interval.
            CancelScheduledProcessAttempt();

            OneTimeWorkRequest request = BuildOneTimeWorkRequest(interval);

            // Unique work under the refresh worker tag with Keep means at most one pending request
            // of this name; if one is already enqueued, this request is discarded.
            WorkManager.GetInstance(Application.Context)
                .BeginUniqueWork(BackgroundRefreshWorker.WorkerName, ExistingWorkPolicy.Keep, request)
                .Enqueue();
        }

        /// <summary>
        /// Cancels the pending unique refresh request enqueued by this scheduler.
        /// </summary>
        private static void CancelScheduledProcessAttempt() => WorkManager.GetInstance(Application.Context).CancelUniqueWork(BackgroundRefreshWorker.WorkerName);

        /// <summary>
        /// One-shot request that runs the refresh worker once, after the given delay, and only when
        /// the constraints below are met.
        /// </summary>
        private static OneTimeWorkRequest BuildOneTimeWorkRequest(TimeSpan interval)
            => new OneTimeWorkRequest.Builder(typeof(BackgroundRefreshWorker))
                .AddTag(ForegroundQueueWorker.WorkerName)
                .SetConstraints(BuildWorkConstraints())
                .SetInitialDelay(interval)
                .Build();

        private PeriodicWorkRequest BuildPeriodicWorkRequest(TimeSpan interval) => new PeriodicWorkRequest.Builder(typeof(BackgroundRefreshWorker), interval)
                .AddTag(BackgroundRefreshWorker.WorkerName)
                .SetConstraints(BuildWorkConstraints())
                .Build();

        /// <summary>
        /// Work waits until the device is on a network that is not roaming and the battery is not
        /// low; it runs once both hold.
        /// </summary>
        private static Constraints BuildWorkConstraints() => new Constraints.Builder()
                .SetRequiredNetworkType(NetworkType.NotRoaming)
                .SetRequiresBatteryNotLow(true)
                .Build();
    }
}
