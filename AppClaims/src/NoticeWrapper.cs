/*
 * Message type that adds nothing to the base and carries only an optional payload.
 */
namespace App.Claims
{
    internal sealed class NoticeWrapper : PayloadHolder
    {
        public NoticeWrapper(object? payload) : base(payload)
        {
        }
    }
}
