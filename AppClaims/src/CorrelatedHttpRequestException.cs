using System;
using System.Net.Http;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.Exceptions;

namespace App.Claims
{
    /// <summary>
    /// Http Request Exception with Correlation ID
    /// </summary>
    internal sealed partial class CorrelatedHttpRequestException : HttpRequestException, ICorrelationApiException
    {
        private CorrelatedHttpRequestException(HttpRequestException originalException, Guid correlationId)
            : base(originalException.Message, originalException, originalException.StatusCode)
        {
            this.CorrelationId = correlationId;
        }

        /// <summary>
        /// Gets or sets the correlation identifier.
        /// </summary>
        /// <value>
        /// The correlation identifier.
        /// </value>
        public Guid? CorrelationId { get; set; }

        /// <summary>
        /// Starts null; HttpRequestException carries no URI, so whoever creates the exception must
        /// set it.
        /// </summary>
        public Uri RequestUri { get; set; }

        /// <summary>
        /// Returns an instance of <see cref="CorrelatedHttpRequestException" />.
        /// </summary>
        /// <param name="originalException">The exception.</param>
        /// <param name="correlationId">The correlation identifier.</param>
        /// <returns>An instance of <see cref="ICorrelationApiException" />.</returns>
        public static CorrelatedHttpRequestException Create(HttpRequestException originalException, Guid correlationId) => new CorrelatedHttpRequestException(originalException, correlationId);
    }
}
