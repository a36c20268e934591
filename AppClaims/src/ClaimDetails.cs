/*
 * Aliases the service and message types and adds GetMessages, which returns the service's active
 * messages and may return null.
 */
global using ClaimDetails = App.Claims.Service2;
global using ClaimMessage = App.Claims.ServiceMessage2;
using System.Collections.Generic;

namespace App.Claims
{
    internal static class ClaimDetailsExtensions
    {
        public static List<ServiceMessage2>? GetMessages(this Service2 service) => service.GetActiveMessages();
    }
}
