/*
 * Looks up the newest image in the device's external MediaStore and deletes MediaStore images by
 * id. GetLastImageIdAsync first gathers permissions through PermissionCheckAsync and returns 0
 * unless every one it needs is granted. It then runs a cursor query on a dedicated looper thread
 * and passes the id back to the awaiting caller through a TaskCompletionSource.
 * DeleteFileIfNecessary removes the image row whose _id matches the given value, and no state is
 * kept between calls.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using AndroidX.Loader.Content;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public class ImageGallery : IImageCache
    {
        /// <summary>
        /// Returns 0 both when a permission is missing and when no id could be read, so callers
        /// cannot tell these cases apart.
        /// </summary>
        public async Task<int> GetLastImageIdAsync()
        {
            // Camera is checked first, and each later check may show its own prompt in turn.
            var cameraStatus = await PermissionCheckAsync<Permissions.Camera>();
            PermissionStatus status;

            // On API 30 (R) and later, media and camera access are required; earlier versions need
            // storage read, storage write and camera.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                var mediaStatus = await PermissionCheckAsync<Permissions.Media>();
                status = mediaStatus == PermissionStatus.Granted && cameraStatus == PermissionStatus.Granted
                    ? PermissionStatus.Granted
                    : PermissionStatus.Denied;
            }
            else
            {
                var readStatus = await PermissionCheckAsync<Permissions.StorageRead>();
                var writeStatus = await PermissionCheckAsync<Permissions.StorageWrite>();
                status = readStatus == PermissionStatus.Granted && writeStatus == PermissionStatus.Granted && cameraStatus == PermissionStatus.Granted
                    ? PermissionStatus.Granted
                    : PermissionStatus.Denied;
            }

            if (status != PermissionStatus.Granted)
            {
                return 0;
            }

            // Only the id column is fetched, and rows are sorted by id descending, so the first
            // row holds the largest id: ids 3, 7 and 12 yield 12. A null selection matches every
            // row.
            string[] projection = { MediaStore.Images.Media.InterfaceConsts.Id };
            string selection = null;
            string[] selectionArgs = null;
            string sortOrder = MediaStore.Images.Media.InterfaceConsts.Id + " DESC";

            var tcs = new TaskCompletionSource<int>();

            using (var handlerThread = new HandlerThread("GetLastImageIdAsync"))
            {
                handlerThread.Start();
                using (var handler = new Handler(handlerThread.Looper))
                {
                    handler.Post(() =>
                    {
                        // Stays 0 if the loader gives no cursor, the cursor has no rows, or
                        // reading the column throws IndexOutOfBounds.
                        int imageId = 0;

                        var context = global::Android.App.Application.Context;

                        var loader = new CursorLoader(context, MediaStore.Images.Media.ExternalContentUri, projection, selection, selectionArgs, sortOrder);

                        if (loader.LoadInBackground() is ICursor cursor)
                        {
                            if (cursor.MoveToFirst())
                            {
                                try
                                {
                                    imageId = cursor.GetInt(cursor.GetColumnIndex(MediaStore.Images.Media.InterfaceConsts.Id));
                                }
                                catch (Java.Lang.IndexOutOfBoundsException)
                                {
                                    // ignored
                                }
                                finally
                                {
                                    // The finally block runs whether or not the read throws.
                                    loader.Reset();
                                    cursor.Close();
                                }
                            }
                        }

                        // Completes the task awaited below from the background thread.
                        tcs.TrySetResult(imageId);
                    });
                }

                // The Handler and HandlerThread are disposed once this await returns, and the
                // thread's looper is quit.
                try
                {
                    return await tcs.Task;
                }
                finally
                {
                    // QuitSafely lets messages already queued run before the looper stops.
                    handlerThread.QuitSafely();
                }
            }
        }

        /// <summary>
        /// The id is passed as a bound selection argument, not spliced into the SQL text.
        /// </summary>
        public void DeleteFileIfNecessary(int imageId)
        {
            if (MediaStore.Images.Media.ExternalContentUri == null)
            {
                return;
            }

            var contentResolver = global::Android.App.Application.Context.ContentResolver;

            if (contentResolver == null)
            {
                return;
            }

            contentResolver.Delete(MediaStore.Images.Media.ExternalContentUri, "_id=?", new[] { imageId.ToString() });
        }

        /// <summary>
        /// The system prompt appears only when the permission is not already granted, and the
        /// result of that request is returned.
        /// </summary>
        private async Task<PermissionStatus> PermissionCheckAsync<T>()
            where T : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<T>();

            if (status == PermissionStatus.Granted)
            {
                return status;
            }

            // Prompt the user to grant the permission.
            return await Permissions.RequestAsync<T>();
        }
    }
}
