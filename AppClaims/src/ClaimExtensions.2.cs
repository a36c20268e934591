namespace App.Claims
{
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

    /// <summary>
    /// Messaging client service message type extensions.
    /// </summary>
    internal static class ClaimExtensions
    {
        /// <summary>
        /// Gets service message type.
        /// </summary>
        /// <param name="client">Claim details.</param>
        /// <returns>Returns the messaging client message type.</returns>
        public static ServiceMessageType? GetServiceMessageType(this ClaimDetails? client)
        {
            // ServiceMessages is a method call, made only when the client is not null.
            var serviceMessages = client?.ServiceMessages();
            if (client == null || serviceMessages == null)
            {
                return null;
            }

            // Only the first service message decides the type, and an empty list gives null.
            var serviceMessageInfo = serviceMessages.FirstOrDefault();
            if (serviceMessageInfo == null)
            {
                return null;
            }

            return serviceMessageInfo.MessageType;
        }
    }
}
