/*
 * Pairs a Refit ApiException with a correlation Guid, so callers can read the id through
 * IHasCorrelationId and still catch it as an ApiException.
 */
using Refit;
using System;

namespace App.Claims
{
    internal sealed partial class ApiExceptionWithCorrelationId : ApiException, IHasCorrelationId
    {
        private readonly Guid correlationId;

        /// <summary>
        /// Builds the wrapper from an existing exception and the id to attach.
        /// </summary>
        public static ApiExceptionWithCorrelationId Create(
            ApiException exception,
            Guid correlationId)
        {
            return new ApiExceptionWithCorrelationId(exception, correlationId);
        }

        public Guid CorrelationId => correlationId;
    }
}
