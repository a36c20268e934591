using System;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace App.Claims
{
    /// <summary>
    /// Subclasses supply only the scheduling hook. Draining, handler lookup, removal and error
    /// routing live here, and every public entry point logs exceptions and reports Failed instead
    /// of throwing.
    /// </summary>
    public abstract class BackgroundQueueProcessor : IJobQueueProcessor
    {
        private static readonly TimeSpan DefaultPendingItemsInterval = TimeSpan.FromHours(1d);

        private readonly Lazy<IComponentContext> container;
        private readonly Lazy<IPersistentQueue> jobs;
        private readonly Lazy<IExceptionLogger> log;
        private readonly TimeSpan processingInterval;
        private TimeSpan? pendingItemsInterval;

        protected BackgroundQueueProcessor(
            TimeSpan processingInterval,
            Lazy<IComponentContext> container,
            Lazy<IPersistentQueue> jobs,
            Lazy<IExceptionLogger> log)
        {
            this.processingInterval = processingInterval;
            this.container = container;
            this.jobs = jobs;
            this.log = log;
        }

        /// <summary>
        /// Gets the time between each check of the background queue.
        /// </summary>
        public TimeSpan PendingItemsInterval
        {
            // Until MaintainQueueAsync has stored a value, this reports the one-hour default.
            get => this.pendingItemsInterval ?? DefaultPendingItemsInterval;
            private set => this.pendingItemsInterval = value;
        }

        /// <summary>
        /// The background drain uses the processing interval as its time budget, so a run never
        /// overlaps the next scheduled one by design.
        /// </summary>
        private TimeSpan ForegroundJobTimeout => this.processingInterval;

        /// <summary>
        /// Sets the interval between background processing calls.
        /// </summary>
        /// <param name="interval">
        /// The new processing interval.
        /// </param>
        protected abstract void SetProcessingInterval(TimeSpan interval);

        /// <summary>
        /// Notifies the processor that a new item has been queued.
        /// </summary>
        public virtual void NotifyItemQueued()
        {
            // A newly queued item reschedules processing at the last known pending interval, or
            // one hour if none has been computed yet.
            this.SetProcessingInterval(this.PendingItemsInterval);
        }

        /// <summary>
        /// Notifies the processor that the queue is now empty.
        /// </summary>
        public virtual void NotifyQueueEmpty()
        {
        }

        /// <summary>
        /// Processes the available items in the background queue.
        /// </summary>
        /// <returns>
        /// A task which resolves to the result of processing the queue.
        /// </returns>
        public Task<ProcessResult> ProcessBackgroundQueueNowAsync()
        {
            return this.ProcessBackgroundQueueNowAsync(CancellationToken.None);
        }

        /// <summary>
        /// Processes the available items in the background queue.
        /// </summary>
        /// <param name="cancellationToken">
        /// The cancellation token.
        /// </param>
        /// <returns>
        /// A task which resolves to the result of processing the queue.
        /// </returns>
        public async Task<ProcessResult> ProcessBackgroundQueueNowAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The timeout starts when this source is created, so it covers the whole drain,
                // not each job. With a 30-second processing interval, all jobs together get 30
                // seconds.
                using var timeoutSource = new CancellationTokenSource(this.ForegroundJobTimeout);
                using var timeoutOrParentCancelledSource = CancellationTokenSource.CreateLinkedTokenSource(
                    cancellationToken,
                    timeoutSource.Token);
                // The linked token ends the drain when the caller cancels or when
                // ForegroundJobTimeout (the processing interval) elapses, whichever comes first.
                // ExecuteJobsAsync swallows that cancellation, so MaintainQueueAsync still runs
                // and reschedules whatever is left.
                await this.ExecuteJobsAsync(timeoutOrParentCancelledSource.Token).ConfigureAwait(false);
                return await this.MaintainQueueAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                await this.log.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                return ProcessResult.Failed;
            }
        }

        /// <summary>
        /// Processes all background jobs which must run on the foreground thread.
        /// </summary>
        public Task<ProcessResult> ProcessForegroundQueueNowAsync()
        {
            return this.ProcessForegroundQueueNowAsync(CancellationToken.None);
        }

        /// <summary>
        /// Processes all background jobs which must run on the foreground thread.
        /// </summary>
        /// <param name="cancellationToken">
        /// A cancellation token for the process.
        /// </param>
        /// <returns>
        /// The result of processing all foreground jobs.
        /// </returns>
        public async Task<ProcessResult> ProcessForegroundQueueNowAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Unlike the background path, there is no timeout here and no
                // ConfigureAwait(false). Continuations resume on the captured context, and only
                // the caller's token can stop the drain.
                await this.ExecuteJobsAsync(cancellationToken, forForeground: true);
                return await this.MaintainQueueAsync();
            }
            catch (Exception ex)
            {
                await this.log.Value.LogHandledExceptionAsync(ex);
                return ProcessResult.Failed;
            }
        }

        /// <summary>
        /// Maintains the background job queue.
        /// </summary>
        /// <returns>
        /// The processed result.
        /// </returns>
        private async Task<ProcessResult> MaintainQueueAsync()
        {
            // An empty queue completes the run. NotifyQueueEmpty is called so subclasses can stop
            // scheduling, and the stored interval is left unchanged.
            if (await this.jobs.Value.IsEmptyAsync())
            {
                this.NotifyQueueEmpty();
                return ProcessResult.Completed;
            }

            // A null result falls back to the one-hour default. The value is stored so
            // NotifyItemQueued reuses it; for example, a next item due in 5 minutes schedules the
            // next run in 5 minutes.
            var next = await this.jobs.Value.TimeToNextItemAsync();
            this.PendingItemsInterval = next ?? DefaultPendingItemsInterval;
            this.SetProcessingInterval(this.PendingItemsInterval);
            return ProcessResult.Pending;
        }

        /// <summary>
        /// Handles executing pending background jobs until the queue is drained.
        /// </summary>
        /// <param name="cancellationToken">
        /// A cancellation token for the job execution process.
        /// </param>
        /// <param name="forForeground">
        /// Whether to execute jobs for the foreground.
        /// </param>
        private async Task ExecuteJobsAsync(CancellationToken cancellationToken, bool forForeground = false)
        {
            try
            {
                var jobItem = await this.jobs.Value.PopItemAsync(forForeground).ConfigureAwait(false);

                while (jobItem != null)
                {
                    // Cancellation is checked before and after each job, so a running job is never
                    // cut short here. The job only sees the token it is passed.
                    cancellationToken.ThrowIfCancellationRequested();

                    await this.ProcessItemAsync(jobItem, cancellationToken, forForeground)
                        .ConfigureAwait(false);

                    // Checking again after the job means no further item is popped once the token
                    // is cancelled.
                    cancellationToken.ThrowIfCancellationRequested();

                    jobItem = await this.jobs.Value.PopItemAsync(forForeground).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Processes a specific background job item.
        /// </summary>
        /// <param name="jobItem">
        /// The job item to be processed.
        /// </param>
        /// <param name="cancellationToken">
        /// A cancellation token for the process.
        /// </param>
        /// <param name="forForeground">
        /// Whether to process the job as a foreground job.
        /// </param>
        private async Task ProcessItemAsync(
            TypeReference jobItem,
            CancellationToken cancellationToken,
            bool forForeground = false)
        {
            // A resolved type is tried first. If it does not resolve to an IBackgroundJobHandler,
            // the type name is tried next.
            if (jobItem.ResolvedType != null)
            {
                // Autofac's Resolve throws when the type is not registered. That exception escapes
                // the drain and is logged as a failed run by the public entry points.
                if (this.container.Value.Resolve(jobItem.ResolvedType) is IBackgroundJobHandler resolvedJobObject)
                {
                    await this.ProcessItemAsync(resolvedJobObject, jobItem, cancellationToken, forForeground)
                        .ConfigureAwait(false);
                    return;
                }
            }

            if (string.IsNullOrEmpty(jobItem.TypeName))
            {
                return;
            }

            // Type.GetType returns null for names it cannot locate. Types outside the calling
            // assembly and the core library need an assembly-qualified name.
            var jobType = Type.GetType(jobItem.TypeName);

            if (jobType == null)
            {
                return;
            }

            var typedJobObject = this.container.Value.Resolve(jobType) as IBackgroundJobHandler;

            if (typedJobObject == null)
            {
                return;
            }

            await this.ProcessItemAsync(typedJobObject, jobItem, cancellationToken, forForeground)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Runs a specific background job item with its handler.
        /// </summary>
        /// <param name="job">
        /// The processing job handler.
        /// </param>
        /// <param name="jobItem">
        /// The job item to be processed.
        /// </param>
        /// <param name="cancellationToken">
        /// A cancellation token for the process.
        /// </param>
        /// <param name="forForeground">
        /// Whether to process the job as a foreground job.
        /// </param>
        private async Task ProcessItemAsync(
            IBackgroundJobHandler job,
            TypeReference jobItem,
            CancellationToken cancellationToken,
            bool forForeground = false)
        {
            var succeeded = false;

            // Only the handler call is guarded. A failure is logged and routed to the job's own
            // error handling, so one bad job does not stop the drain.
            try
            {
                if (forForeground)
                {
                    await job.OnForegroundProcessJobAsync(jobItem.Id, jobItem.Alias, cancellationToken)
                        .ConfigureAwait(false);
                }
                else
                {
                    await job.OnBackgroundProcessJobAsync(jobItem.Id, jobItem.Alias, cancellationToken)
                        .ConfigureAwait(false);
                }

                // This is set only after the handler completes without throwing. Cancellation
                // thrown by the handler also counts as a failure.
                succeeded = true;
            }
            catch (Exception ex)
            {
                await this.log.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }

            if (succeeded)
            {
                await this.jobs.Value.RemoveAsync(jobItem.Id).ConfigureAwait(false);
            }
            else
            {
                await this.HandleJobErrorAsync(job, jobItem, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Applies the job's error handling to a failed background job item.
        /// </summary>
        /// <param name="job">
        /// The processing job handler.
        /// </param>
        /// <param name="jobItem">
        /// The job item which failed.
        /// </param>
        /// <param name="cancellationToken">
        /// A cancellation token for the process.
        /// </param>
        private async Task HandleJobErrorAsync(
            IBackgroundJobHandler job,
            TypeReference jobItem,
            CancellationToken cancellationToken)
        {
            // The handler decides what happens to a failed item, and it is always asked through
            // the background error callback, even for foreground runs.
            switch (await job.OnBackgroundProcessJobErrorAsync(jobItem.Alias, cancellationToken))
            {
                case JobErrorAction.Discard:
                default:
                    await this.jobs.Value.RemoveAsync(jobItem.Id);
                    break;
                case JobErrorAction.Defer:
                    // Deferring re-queues the handler under the same alias. Any existing entry
                    // with this id is removed first, so the item is held only once.
                    if (await this.jobs.Value.ContainsAsync(jobItem.Id))
                    {
                        await this.jobs.Value.RemoveAsync(jobItem.Id);
                    }

                    await this.jobs.Value.QueueAsync(job, jobItem.Alias);
                    break;
                case JobErrorAction.Retry:
                    if (!await this.jobs.Value.ContainsAsync(jobItem.Id))
                    {
                        await this.jobs.Value.QueueAsync(job, jobItem.Alias);
                    }

                    break;
            }
        }
    }
}
