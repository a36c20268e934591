/*
 * Message type that adds nothing to the base and carries only an optional payload.
 */
namespace App.Claims
{
    internal sealed class AlertWrapper : PayloadHolder
    {
        public AlertWrapper(object? payload) : base(payload)
        {
        }
    }
}
