/*
 * Contact types start at 1, so the default 0 has no name.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person
{
    public enum CommPrefContactType
    {
        Postal = 1,
        Email = 2,
        Phone = 3
    }
}
