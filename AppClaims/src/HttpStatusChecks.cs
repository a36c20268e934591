/*
 * Tells whether a status code falls in the 500–599 server-error range.
 */
using System.Net;

namespace App.Claims
{
    internal static class HttpStatusChecks
    {
        public static bool IsServerError(HttpStatusCode statusCode) => (int)statusCode >= 500 && (int)statusCode <= 599;
    }
}
