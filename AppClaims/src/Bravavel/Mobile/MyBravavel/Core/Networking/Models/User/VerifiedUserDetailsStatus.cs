/*
 * Outcomes of checking user details; Success is zero, so an unset status reads as Success.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.User
{
    internal enum VerifiedUserDetailsStatus
    {
        Success,
        PersonDoesNotExists,
        PersonHasLogin,
        NotCovered,
        UnderAge,
        NotInterestedParty,
    }
}
