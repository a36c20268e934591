/*
 * Exception contract exposing an optional correlation id as a nullable Guid.
 */
namespace App.Claims
{
    using System;

    internal interface ICorrelationApiException
    {
        Guid? CorrelationId { get; }
    }
}
