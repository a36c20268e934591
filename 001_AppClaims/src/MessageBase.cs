using Bravavel.Mobile.Framework.MessageBus;

namespace App.Claims
{
    public abstract class MessageBase : IMessage
    {
        protected MessageBase()
        {
        }

        protected MessageBase(object sender)
        {
            this.Sender = sender;
        }

        public object Sender { get; }
    }
}
