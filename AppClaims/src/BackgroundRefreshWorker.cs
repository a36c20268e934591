/*
 * Runs the background job queue when WorkManager starts it. It blocks on the asynchronous
 * processing call and reports either retry or success depending on what that call returns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.Content;
using AndroidX.Work;
using Autofac;

namespace App.Claims
{
    [SuppressMessage("Maintainability", "CA1054:URI parameters should not be strings", Justification = "Android require it this way")]
    [SuppressMessage("Sonar", "S3925:BinaryFormat is not needed", Justification = "Xamarin implementation")]
    public class BackgroundRefreshWorker : Worker
    {
        public const string WorkerName = "BackgroundRefreshWorker";

        private readonly Lazy<IJobQueueProcessor> backgroundQueueProcessor;

        public BackgroundRefreshWorker(Context context, WorkerParameters workerParams)
          : base(context, workerParams)
        {
            // WorkManager creates workers through this (Context, WorkerParameters) constructor
            // rather than through the container. The processor is therefore resolved from the
            // static container, and only on first use.
            this.backgroundQueueProcessor = new Lazy<IJobQueueProcessor>(() => ContainerBootstrap.Container.Resolve<IJobQueueProcessor>());
        }

        public override ListenableWorker.Result DoWork()
        {
            // DoWork runs on a WorkManager background thread, so blocking here does not stall the
            // UI. ConfigureAwait(false) keeps the continuation from needing a captured context.
            var queueResult = this.backgroundQueueProcessor.Value.ProcessBackgroundQueueNowAsync().ConfigureAwait(false).GetAwaiter().GetResult();

            // Only the default value of the returned type counts as success. Any other value makes
            // WorkManager run the request again later under its backoff policy.
            if (queueResult != default)
            {
                return ListenableWorker.Result.InvokeRetry();
            }

            return ListenableWorker.Result.InvokeSuccess();
        }
    }
}
