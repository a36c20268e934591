// Stand-in for Microsoft.Maui.Media's MediaPicker: the device has no camera, and picking a photo gives the
// file the device offers (MediaPicker.OfferedPhoto), or nothing, as when the user backs out.
using System.Threading.Tasks;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Media
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        public static string OfferedPhoto { get; set; }

        public static bool IsCaptureSupported => false;

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(OfferedPhoto == null ? null : new FileResult(OfferedPhoto));

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) =>
            Task.FromResult<FileResult>(null);
    }
}
