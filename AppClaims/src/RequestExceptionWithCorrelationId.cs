/*
 * Pairs an HttpRequestException with a correlation Guid, exposed through IHasCorrelationId, so
 * request failures can be traced while still being caught as HttpRequestException.
 */
using System;
using System.Net.Http;

namespace App.Claims
{
    internal sealed partial class RequestExceptionWithCorrelationId : HttpRequestException, IHasCorrelationId
    {
        private readonly Guid correlationId;

        /// <summary>
        /// Builds the wrapper from the original exception and the id to attach.
        /// </summary>
        public static RequestExceptionWithCorrelationId Create(
            HttpRequestException exception,
            Guid correlationId)
        {
            return new RequestExceptionWithCorrelationId(exception, correlationId);
        }

        public Guid CorrelationId => correlationId;
    }
}
