namespace App.Claims
{
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

    /// <summary>
    /// Extension methods for service messages.
    /// </summary>
    internal static class ServiceMessageExtensions
    {
        /// <summary>
        /// Get severity error from the Service Message response.
        /// </summary>
        /// <param name="service">Service.</param>
        /// <returns>Service Message Type if any or else null.</returns>
        public static ServiceMessageType? GetServiceMessageType(this Service2 service)
        {
            // Only the first active message is used; its order decides which severity is reported.
            var serviceMessageCodes = service?.GetActiveMessages();
            if (service == null || serviceMessageCodes == null)
            {
                return null;
            }

            var serviceMessageCode = serviceMessageCodes.FirstOrDefault();
            // An empty message list gives null, the same result as a null service.
            if (serviceMessageCode == null)
            {
                return null;
            }

            return serviceMessageCode.MessageType;
        }
    }
}
