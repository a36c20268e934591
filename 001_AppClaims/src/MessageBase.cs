using Bravavel.Mobile.Framework.MessageBus;

namespace App.Claims
{
    public abstract class MessageBase : IMessage
    {
    }
}
