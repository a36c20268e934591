/*
 * Logs a push payload with a success flag; the timestamp is optional and defaults to null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal interface IStatusHubLogger
    {
        Task LogToStatusHubAsync(PushPayload payload, bool isSuccess, CancellationToken cancellationToken, DateTime? timestamp = null);
    }
}
