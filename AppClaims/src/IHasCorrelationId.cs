using System;

namespace App.Claims
{
    /// <summary>
    /// AppCenter service.
    /// </summary>
    internal interface IHasCorrelationId
    {
        /// <summary>
        /// Gets a value representing the correlation Id.
        /// </summary>
        Guid CorrelationId { get; }
    }
}
