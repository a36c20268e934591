/*
 * Upload results numbered 0–3; Success is 0, the default value.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum UploadStatus
    {
        Success = 0,
        ImageError = 1,
        SizeLimitExceeded = 2,
        WorkflowError = 3
    }
    }
