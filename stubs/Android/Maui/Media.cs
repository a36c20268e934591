// Stand-in for Microsoft.Maui.Media's MediaPicker: the gallery gives the newest file of the device's Pictures folder,
// the camera a new photo copied from the newest file of its DCIM folder into the app's cache (see DeviceFiles); an
// empty folder gives nothing, as when the user backs out.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Microsoft.Maui.Storage;

namespace Microsoft.Maui.Media
{
    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;

        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) =>
            Task.FromResult(DeviceFiles.Newest("Pictures") is string photo ? new FileResult(photo) : null);

        public static Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null)
        {
            var shot = DeviceFiles.Newest("DCIM");
            if (shot == null)
            {
                return Task.FromResult<FileResult>(null);
            }

            var photo = Path.Combine(FileSystem.Current.CacheDirectory, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + Path.GetExtension(shot));
            File.Copy(shot, photo, true);
            return Task.FromResult(new FileResult(photo));
        }
    }
}
