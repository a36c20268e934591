/*
 * Logs exceptions that were already handled, in both async and blocking forms.
 */
using System;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IExceptionLogger
    {
        Task LogHandledExceptionAsync(Exception exception);

        void LogHandledException(Exception exception);
    }
}
