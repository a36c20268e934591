/*
 * Load and file-upload states; Unknown is zero, so it is the default value.
 */
namespace App.Claims
{
    public enum LoadMode
    {
        Unknown = 0,
        Loaded,
        Failed,
        Cancelled,
        Preload,
        IsUploadFilePause,
        IsUploadFileSuccess,
        IsUploadFileError,
    }
}
