/*
 * Policy states: Active is 0, the default, and Pending is 1.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.User
{
    public enum PolicyStatus
    {
        Active = 0,
        Pending = 1
    }
}
