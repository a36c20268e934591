/*
 * Starts a task without awaiting it while still observing its failure. ObserveExceptions hands the
 * task to an async helper, which awaits it, catches any exception and passes it to the lazily
 * created logger if one was supplied. FireAndForget supplies none, so its exceptions are swallowed
 * without logging.
 */
using System;

namespace App.Claims
{
    internal static partial class TaskExtensions
    {
        public static void FireAndForget(this System.Threading.Tasks.Task task)
        {
            ObserveExceptions(task, null);
        }

        public static void ObserveExceptions(this System.Threading.Tasks.Task task, System.Lazy<IExceptionLogger> logger = null)
        {
            // Tasks that already finished successfully or were cancelled are skipped; the helper's
            // returned task is never awaited.
            if (!task.IsCompleted || task.IsFaulted)
            {
                ObserveExceptionsAsync(task, logger);
            }
        }

        internal static async System.Threading.Tasks.Task ObserveExceptionsAsync(System.Threading.Tasks.Task task, System.Lazy<IExceptionLogger> logger)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                logger?.Value.LogHandledException(exception);
            }
        }
    }
}
