namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Direction of a message.
    /// </summary>
    public enum MessageDirection
    {
        /// <summary>
        /// Inbound is 0, so a default MessageDirection reads as inbound.
        /// </summary>
        Inbound,
        Outbound,
    }
}
