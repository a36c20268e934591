/*
 * Base for bus messages that serve as both IMessage and ISharedMessage. Invoker records who raised
 * the message and is null from the parameterless constructor.
 */
using Bravavel.Mobile.Framework.MessageBus;

namespace App.Claims
{
    public abstract class MessageBase : IMessage, Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessage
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
