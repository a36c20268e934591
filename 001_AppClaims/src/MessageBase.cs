using Bravavel.Mobile.Framework.MessageBus;

namespace App.Claims
{
    public abstract class MessageBase : IMessage
    {
        protected MessageBase()
        {
        }

        protected MessageBase(object invoker)
        {
            Invoker = invoker;
        }

        public object Invoker { get; }
    }
}
