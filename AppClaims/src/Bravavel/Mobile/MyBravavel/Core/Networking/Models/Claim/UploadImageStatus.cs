/*
 * Image upload results numbered 0–4; Success is 0, so an unset value reads as success.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum UploadImageStatus
    {
        Success = 0,
        InvalidFormat = 1,
        TotalImageLimitExceeded = 2,
        PasswordProtected = 3,
        UnknownError = 4
    }
}
