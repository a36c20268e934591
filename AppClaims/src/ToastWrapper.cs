/*
 * Message type that adds nothing to the base and carries only an optional payload.
 */
namespace App.Claims
{
    internal sealed class ToastWrapper : PayloadHolder
    {
        public ToastWrapper(object? payload) : base(payload)
        {
        }
    }
}
