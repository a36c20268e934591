/*
 * A shared-messenger message that carries only its sender, which it passes to the payload base.
 */
namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    public sealed class ChatClosedMessage : PayloadHolder, ISharedMessage
    {
        public ChatClosedMessage(object sender)
            : base(sender)
        {
        }
    }
}
