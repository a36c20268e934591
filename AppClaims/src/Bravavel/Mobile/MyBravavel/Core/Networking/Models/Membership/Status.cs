/*
 * States numbered 0–2; Active is 0, the default. This enum is separate from the Claim Status.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum Status
    {
        Active = 0,
        UnderAge = 1,
        NotInterestedParty = 2
    }
}
