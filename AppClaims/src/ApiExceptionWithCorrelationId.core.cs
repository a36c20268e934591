/*
 * Rebuilds a Refit ApiException with a correlation id, handing the wrapped exception's request,
 * response and inner exception to the base constructor.
 */
using Refit;
using System;

namespace App.Claims
{
    internal sealed partial class ApiExceptionWithCorrelationId
    {
        private ApiExceptionWithCorrelationId(ApiException exception, Guid correlationId)
            : base(exception.RequestMessage, exception.HttpMethod, exception.Content, exception.StatusCode, exception.ReasonPhrase, exception.Headers, exception.RefitSettings, exception.InnerException)
        {
            this.correlationId = correlationId;
        }
    }
}
