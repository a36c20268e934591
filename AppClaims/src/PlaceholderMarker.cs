/*
 * Empty message type for the shared message bus that carries no data.
 */
namespace App.Claims
{
    public sealed class PlaceholderMarker : Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces.ISharedMessage
    {
    }
}
