/*
 * Memberless marker; ISharedMessenger's generic methods accept only class types that implement it.
 */
namespace Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces
{
    public interface ISharedMessage
    {
    }
}
