/*
 * A message-bus message with only a sender, kept by PayloadHolder.
 */
namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    public sealed class AuthorityChangedMessage : PayloadHolder, ISharedMessage
    {
        public AuthorityChangedMessage(object sender)
            : base(sender)
        {
        }
    }
}
