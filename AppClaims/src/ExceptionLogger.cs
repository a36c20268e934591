/*
 * Hands exceptions to a crash reporter that is built lazily on first use; the async method wraps
 * the synchronous one in a thread-pool task.
 */
using App.Claims;
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class ExceptionLogger : IExceptionLogger
    {
        private readonly Lazy<ICrashReporter> _crashReporter;
        public ExceptionLogger(Lazy<ICrashReporter> crashReporter) 
        {
            _crashReporter = crashReporter;
        }

        public async Task LogHandledExceptionAsync(Exception exception) 
        {
            await Task.Run(() => LogHandledException(exception)).ConfigureAwait(false);
        }

        public void LogHandledException(Exception exception) 
        {
            // Reading Value creates the reporter on the first call.
            _crashReporter.Value.LogCrashAsync(exception);
        }
    }
}
