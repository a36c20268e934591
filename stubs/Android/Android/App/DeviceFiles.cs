// Stand-in for the device's file chooser (an ACTION_GET_CONTENT, OPEN_DOCUMENT or PICK intent started for a result),
// and the files its camera and gallery give (Maui's MediaPicker): the files in the device's data folder, Download for
// the chooser, Pictures for the gallery, DCIM for the camera. The newest file there is the one picked; an empty folder
// is as when the user backs out.
using System.IO;
using System.Linq;
using Android.Content;

namespace Android.App
{
    public static class DeviceFiles
    {
        /// <summary>The newest file of a folder of the device's data folder, or null.</summary>
        public static string Newest(string folder)
        {
            var directory = new DirectoryInfo(Path.Combine(Application.DataDirectory, folder));
            return directory.Exists ? directory.GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).ThenBy(f => f.Name).FirstOrDefault()?.FullName : null;
        }

        /// <summary>Answers a chooser intent started for a result with the newest file of Download; false for any other intent.</summary>
        internal static bool Answer(Intent intent, int requestCode, Activity caller)
        {
            if (caller == null || requestCode < 0
                || (intent.Action != Intent.ActionGetContent && intent.Action != Intent.ActionOpenDocument && intent.Action != Intent.ActionPick))
            {
                return false;
            }

            var file = Newest("Download");
            ActivityThread.ReturnResult(caller, requestCode, file == null ? Result.Canceled : Result.Ok, file == null ? null : new Intent().SetData(Android.Net.Uri.Parse("file://" + file)));
            return true;
        }
    }
}
