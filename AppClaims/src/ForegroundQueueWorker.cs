/*
 * Runs the foreground job queue once when WorkManager starts this worker. It blocks until
 * processing finishes and then always reports success.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.Work;
using Autofac;

namespace App.Claims
{
    [SuppressMessage("Maintainability", "CA1054:URI parameters should not be strings", Justification = "Android require it this way")]
    [SuppressMessage("Sonar", "S3925:BinaryFormat is not needed", Justification = "Xamarin implementation")]
    public class ForegroundQueueWorker : Worker
    {
        public const string WorkerName = "ForegroundQueueProcessor";

        public ForegroundQueueWorker(Context context, WorkerParameters workerParams)
          : base(context, workerParams)
        {
        }

        /// <summary>
        /// The Android runtime uses this constructor to wrap an existing Java worker instance.
        /// </summary>
        public ForegroundQueueWorker(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
          : base(javaReference, transfer)
        {
        }

        public override ListenableWorker.Result DoWork()
        {
            // The processor is resolved on each run rather than cached. The task's result is
            // discarded, and if the call throws, the exception leaves DoWork.
            ContainerBootstrap.Container.Resolve<IJobQueueProcessor>().ProcessForegroundQueueNowAsync().ConfigureAwait(false).GetAwaiter().GetResult();

            // Success is reported whatever processing returned, so unlike BackgroundRefreshWorker
            // this worker never asks WorkManager to retry.
            return ListenableWorker.Result.InvokeSuccess();
        }
    }
}
