/*
 * Public message type that adds nothing to the base and carries only an optional payload.
 */
namespace App.Claims
{
    public sealed class PlainWrapper : PayloadHolder
    {
        public PlainWrapper(object? payload) : base(payload)
        {
        }
    }
}
