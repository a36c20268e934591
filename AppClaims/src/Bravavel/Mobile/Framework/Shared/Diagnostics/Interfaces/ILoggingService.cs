/*
 * Logging contract for handled exceptions, in awaitable and synchronous forms, and for
 * informational messages.
 */
using System;
using System.Threading.Tasks;

namespace Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces
{
    public interface ILoggingService
    {
        Task LogHandledExceptionAsync(Exception exception);

        void LogHandledException(Exception exception);

        void LogInformation(string message);
    }
}
