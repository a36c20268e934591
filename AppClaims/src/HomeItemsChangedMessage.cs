/*
 * A shared message announcing that home items changed, carrying only its sender.
 */
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    public sealed class HomeItemsChangedMessage : ISharedMessage
    {
        public HomeItemsChangedMessage(object sender)
        {
            this.Sender = sender;
        }

        public object Sender { get; }
    }
}
