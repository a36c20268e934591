/*
 * Implements IJobQueueProcessor with operations that do no work: the notifications are empty,
 * StopAsync returns a completed task, and both processing methods report Completed at once,
 * ignoring the token. The parameterless overloads forward CancellationToken.None. Construction
 * throws ApplicationException unless the app's package name ends with a looked-up suffix.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace App.Claims
{
    internal sealed class DefaultBackgroundQueue : IJobQueueProcessor
    {
        /// <summary>
        /// The pending-items interval is fixed at one day.
        /// </summary>
        public TimeSpan PendingItemsInterval => TimeSpan.FromDays(1.0);

        public DefaultBackgroundQueue()
        {
            if (!AppInfo.PackageName.EndsWith(StringTable3.Get(31134)))
            {
                throw new ApplicationException(StringTable3.Get(30949));
            }
        }

        public Task StopAsync()
        {
            return Task.CompletedTask;
        }

        public void NotifyItemQueued()
        {
        }

        public void NotifyQueueEmpty()
        {
        }

        public Task<ProcessResult> ProcessBackgroundQueueNowAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(ProcessResult.Completed);
        }

        public Task<ProcessResult> ProcessBackgroundQueueNowAsync()
        {
            return ProcessBackgroundQueueNowAsync(CancellationToken.None);
        }

        public Task<ProcessResult> ProcessForegroundQueueNowAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(ProcessResult.Completed);
        }

        public Task<ProcessResult> ProcessForegroundQueueNowAsync()
        {
            return ProcessForegroundQueueNowAsync(CancellationToken.None);
        }
    }
}
