/*
 * Consent states; Completed is 0, so an unset value reads as Completed.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.ConnectedCare
{
    internal enum ConsentStatus
    {
        Completed = 0,
        Error = 1,
        InProgress = 2
    }
}
