/*
 * Payload message with no data of its own that also implements ISharedMessage.
 */
namespace App.Claims
{
    internal sealed class EmptyMessage : PayloadHolder, Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessage
    {
    }
}
