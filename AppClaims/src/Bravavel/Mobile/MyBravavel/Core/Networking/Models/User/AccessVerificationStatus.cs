/*
 * Verification states numbered 0–3; Completed is 0, so an unset value reads as Completed.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.User
{
    public enum AccessVerificationStatus
    {
        Completed = 0,
        Error = 1,
        InProgress = 2,
        ExceededVerificationAttempts = 3
    }
}
