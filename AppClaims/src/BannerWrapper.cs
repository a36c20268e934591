/*
 * Message type that adds nothing to the base and carries only an optional payload.
 */
namespace App.Claims
{
    internal sealed class BannerWrapper : PayloadHolder
    {
        public BannerWrapper(object? payload) : base(payload)
        {
        }
    }
}
