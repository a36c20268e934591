/*
 * Cover levels with numbers set by order: Top is 0 and Ambulance is 7.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum CoverLevel
    {
        Top,
        Medium,
        Budget,
        Low,
        Basic,
        Public,
        Reciprocal,
        Ambulance
    }
}
