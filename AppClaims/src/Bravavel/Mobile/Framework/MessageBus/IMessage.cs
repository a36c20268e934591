/*
 * Memberless marker interface for tagging types as messages.
 */
namespace Bravavel.Mobile.Framework.MessageBus
{
    public interface IMessage
    {
    }
}
