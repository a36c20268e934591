/*
 * Wraps an HttpRequestException by passing its message, inner exception and status code to the
 * base, then storing the correlation id.
 */
using System;
using System.Net.Http;

namespace App.Claims
{
    internal sealed partial class RequestExceptionWithCorrelationId
    {
        private RequestExceptionWithCorrelationId(HttpRequestException exception, Guid correlationId)
            : base(exception.Message, exception.InnerException, exception.StatusCode)
        {
            this.correlationId = correlationId;
        }
    }
}
