/*
 * Starts the system chooser for any openable file and returns at once. The activity later passes
 * its result to HandleActivityResultAsync, which builds an AttachmentFileInfo and hands it to the
 * callback.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// Opens the system's file chooser; the chosen file comes back through the activity's result,
    /// which hands it to HandleActivityResultAsync.
    /// </summary>
    public sealed class AttachmentPicker : IFilePicker
    {
        /// <summary>
        /// The request code that ties the chooser's result back to this picker.
        /// </summary>
        private const int PickFileRequestCode = 7000;

        public Task<FileMetadata> PickFileAsync() => PickFileAsync(null);

        public Task<FileMetadata> PickFileAsync(string[] allowedTypes)
        {
            var intent = new Intent(Intent.ActionGetContent).SetType("*/*").AddCategory(Intent.CategoryOpenable);
            // With no current activity, nothing is started.
            Platform.CurrentActivity?.StartActivityForResult(intent, PickFileRequestCode);
            return Task.FromResult<FileMetadata>(null);
        }

        public static Task HandleActivityResultAsync(int requestCode, Result resultCode, Intent data, Action<AttachmentFileInfo> onSelected)
        {
            // Other request codes, cancelled results and results without a path are passed over.
            if (requestCode == PickFileRequestCode && resultCode == Result.Ok && data?.Data?.Path is string path)
            {
                var file = new FileInfo(path);
                // Size falls back to 0 when no file exists at the URI's path.
                onSelected(new AttachmentFileInfo { Path = path, Name = file.Name, Size = file.Exists ? file.Length : 0, SourceType = AttachmentSourceType.Storage });
            }

            return Task.CompletedTask;
        }
    }
}
