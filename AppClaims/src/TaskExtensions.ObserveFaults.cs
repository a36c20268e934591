using System;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;

namespace App.Claims
{
    /// <summary>
    /// Task Extensions
    /// </summary>
    internal static partial class TaskExtensions
    {
        /// <summary>
        /// Fires and forgets the task.
        /// </summary>
        /// <param name="task">The task to fire and forget.</param>
        public static void ObserveFaults(this Task task)
        {
            // No logger is passed, so faults are observed but never reported.
            ObserveFaultsWithLogging(task, null);
        }

        /// <summary>
        /// Fires and forgets the task.
        /// </summary>
        /// <param name="task">The task to fire and forget.</param>
        /// <param name="loggingService">The logging service.</param>
        public static void ObserveFaultsWithLogging(this Task task, Lazy<ILoggingService> loggingService = null)
        {
            // A task that completed successfully is skipped. A task still running, or already
            // faulted, is awaited so its exception is observed. Cancelled tasks are skipped as
            // well.
            if (!task.IsCompleted || task.IsFaulted)
            {
                // This is not awaited. The call returns straight away and the handler runs when
                // the task finishes.
                ObserveFaultAsync(task, loggingService);
            }
        }

        /// <summary>
        /// Create an empty task that swallows any exceptions.
        /// </summary>
        /// <param name="task">The task to handle.</param>
        /// <param name="loggingService">Specified loggingService to log the errors.</param>
        /// <returns>An <see cref="Task"/>.</returns>
        internal static async Task ObserveFaultAsync(Task task, Lazy<ILoggingService> loggingService)
        {
            try
            {
                await task.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Every exception is swallowed here, and is logged only when a logging service is
                // given.
                loggingService?.Value.LogHandledException(e);
            }
        }
    }
}
