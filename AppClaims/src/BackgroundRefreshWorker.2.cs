using System;
using Android.Content;
using AndroidX.Work;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Represents a worker that processes the background queue.
    /// </summary>
    public class BackgroundRefreshWorker : Worker
    {
        /// <summary>
        /// The one time worker tag.
        /// </summary>
        public const string BackgroundRefreshWorkerTag = "BackgroundRefreshWorker";

        /// <summary>
        /// Resolved from the static container on first use, because WorkManager builds the worker
        /// through its own constructor and cannot inject it.
        /// </summary>
        private readonly Lazy<IJobQueueProcessor> _lazyQueueProcessor = new Lazy<IJobQueueProcessor>(() => ContainerSetup.Container.Resolve<IJobQueueProcessor>());

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundRefreshWorker" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="workerParams">The worker parameters.</param>
        public BackgroundRefreshWorker(Context context, WorkerParameters workerParams)
            : base(context, workerParams)
        {
        }

        /// <summary>
        /// Performs the work of processing the background queue.
        /// </summary>
        /// <returns>Success or retry.</returns>
        public override ListenableWorker.Result DoWork()
        {
            // Blocks the worker thread until processing finishes. Worker.DoWork runs on a
            // background thread, so a synchronous wait does not stall the UI.
            QueueResult result = _lazyQueueProcessor.Value.ProcessBackgroundQueueNowAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            // Any result other than Success asks WorkManager to retry with backoff, so a failed
            // pass is attempted again later.
            return result != QueueResult.Success ? Result.InvokeRetry() : Result.InvokeSuccess();
        }
    }
}
