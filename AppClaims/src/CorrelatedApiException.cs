using System;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.Exceptions;
using Refit;

namespace App.Claims
{
    /// <summary>
    /// API Exception with Correlation ID
    /// </summary>
    internal sealed partial class CorrelatedApiException : ApiException, ICorrelationApiException
    {
        private CorrelatedApiException(ApiException originalException, Guid correlationId)
            : base(originalException.Message, originalException.RequestMessage, originalException.HttpMethod, originalException.Content, originalException.StatusCode, originalException.ReasonPhrase, originalException.Headers, originalException.RefitSettings, originalException)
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
        /// Gets the request URI.
        /// </summary>
        public Uri RequestUri
        {
            // Reads the Uri that ApiException already holds, so the value always matches the
            // failed call.
            get { return this.Uri; }
            // Assignments are ignored so the interface setter can exist without a second copy of
            // the URI.
            set { }
        }

        /// <summary>
        /// Returns an instance of <see cref="CorrelatedApiException" />.
        /// </summary>
        /// <param name="originalException">The exception.</param>
        /// <param name="correlationId">The correlation identifier.</param>
        /// <returns>An instance of <see cref="ICorrelationApiException" />.</returns>
        public static CorrelatedApiException Create(ApiException originalException, Guid correlationId) => new CorrelatedApiException(originalException, correlationId);
    }
}
