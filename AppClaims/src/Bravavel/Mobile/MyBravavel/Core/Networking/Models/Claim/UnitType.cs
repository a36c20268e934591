/*
 * Unit kinds: Dollar is 0, the default, and Service is 1.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum UnitType
    {
        Dollar = 0,
        Service = 1
    }
}
