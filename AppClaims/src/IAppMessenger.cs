/*
 * Publishes messages and registers or unregisters a recipient's handler for a given message type.
 */
namespace App.Claims
{
    using System;
    using Bravavel.Mobile.Framework.MessageBus;

    public interface IAppMessenger
    {
        void Publish(IMessage message);

        void Register(object recipient, Action<object, IMessage> handler, Type messageType);

        void Unregister<TMessage>(object recipient, Type messageType);
    }
}
