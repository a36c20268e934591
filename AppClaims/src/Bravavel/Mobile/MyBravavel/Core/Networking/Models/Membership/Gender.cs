/*
 * Numbers are set by order: Female is 0, Male 1, Unknown 2.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum Gender
    {
        Female,
        Male,
        Unknown
    }
}
