/*
 * A CancellationTokenSource that, after a delay, repeatedly queues a callback onto the thread pool
 * at a fixed interval until it is cancelled. Dispose cancels it, ending the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class TimeoutCancellationSource : CancellationTokenSource, IDisposable
    {
        /// <summary>
        /// The millisecond overload builds the TimeSpans; for example, 1500 becomes 1.5 seconds.
        /// </summary>
        public TimeoutCancellationSource(Action<object> callback, object state, int dueTimeMilliseconds, int intervalMilliseconds)
            : this(callback, state, new TimeSpan(0, 0, 0, 0, dueTimeMilliseconds), new TimeSpan(0, 0, 0, 0, intervalMilliseconds))
        {
        }

        public TimeoutCancellationSource(Action<object> callback, object state, TimeSpan dueTime, TimeSpan interval)
        {
            // If cancelled before dueTime, the delay is cancelled and NotOnCanceled skips the
            // loop, so the callback never runs. Each tick starts the callback with Task.Run and
            // does not await it, so a slow callback does not hold back the next tick and calls may
            // overlap; cancellation is checked only between ticks.
            Task.Delay(dueTime, base.Token).ContinueWith(async delegate
            {
                while (!IsCancellationRequested)
                {
                    _ = Task.Run(delegate
                    {
                        callback(state);
                    });
                    await Task.Delay(interval);
                }
            }, CancellationToken.None, TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        public void Dispose()
        {
            Cancel();
        }
    }
}
