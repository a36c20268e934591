/*
 * Invite results numbered 0–3; Success is 0, so an unset value reads as Success.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.User
{
    internal enum RegistrationInviteResponse
    {
        Success = 0,
        Invalid = 1,
        Duplicate = 2,
        LoginExists = 3
    }
}
