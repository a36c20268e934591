using System;
using Android.Content;
using AndroidX.Work;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Represents a background worker for processing the "foreground" queue.
    /// </summary>
    public class ForegroundQueueWorker : Worker
    {
        /// <summary>
        /// The one time worker tag.
        /// </summary>
        public const string WorkerTag = "ForegroundQueueProcessor";

        /// <summary>
        /// Initializes a new instance of the <see cref="ForegroundQueueWorker" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="workerParams">The worker parameters.</param>
        public ForegroundQueueWorker(Context context, WorkerParameters workerParams)
            : base(context, workerParams)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ForegroundQueueWorker"/> class.
        /// Constructor required for Android to initialize this service.
        /// </summary>
        /// <param name="handle">Unused parameter.</param>
        /// <param name="transfer">Unused parameter.</param>
        public ForegroundQueueWorker(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Processes any items in the "foreground" queue.
        /// </summary>
        /// <returns>Success or retry.</returns>
        public override Result DoWork()
        {
            // Blocks until the foreground queue pass completes; the processor is resolved on each
            // run rather than cached.
            ContainerSetup.Container.Resolve<IJobQueueProcessor>().ProcessForegroundQueueNowAsync().ConfigureAwait(false).GetAwaiter().GetResult();
            // Always reports success whatever the pass did, so WorkManager never retries this
            // worker.
            return Result.InvokeSuccess();
        }
    }
}
