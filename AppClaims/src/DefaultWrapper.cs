/*
 * Message type that adds nothing to the base and carries only an optional payload.
 */
namespace App.Claims
{
    internal sealed class DefaultWrapper : PayloadHolder
    {
        public DefaultWrapper(object? payload) : base(payload)
        {
        }
    }
}
