/*
 * Upload progress states; the zero default is Idle, and ServerDown is kept apart from Failed.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Messages
{
  public enum UploadStatus
  {
    Idle = 0,
    Uploading = 1,
    Failed = 2,
    ServerDown = 3,
    Complete = 4,
  }
}
