/*
 * Empty marker interface in the networking interfaces namespace, declaring no members.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    public interface IBffApiClientInterface
    {
    }
}
