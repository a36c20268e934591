/*
 * Publish-subscribe contract: recipients register a handler for each message type, Send publishes
 * a message of a type, and Unregister drops a recipient's handler for that type.
 */
using System;

namespace Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces
{
    public interface ISharedMessenger
    {
        void Register<TMessage>(object recipient, Action<object, TMessage> action)
            where TMessage : class, ISharedMessage;

        void Unregister<TMessage>(object recipient)
            where TMessage : class, ISharedMessage;

        void Send<TMessage>(TMessage message)
            where TMessage : class, ISharedMessage;
    }
}
