/*
 * Finds the id of the newest image in the device's external media store and deletes media store
 * images by id. GetLastImageIdAsync first asks for camera access plus either media access (Android
 * R and later) or storage read and write access. It then queries on a dedicated Android handler
 * thread and hands the value back through a TaskCompletionSource. It returns 0 when any permission
 * is refused or no row is read. DeleteFileIfNecessary stands alone and removes the media store row
 * with the given id.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using AndroidX.Loader.Content;
using Microsoft.Maui.ApplicationModel;
using static Android.Provider.MediaStore.Images;

namespace App.Claims
{
    /// <inheritdoc />
    public class MediaImageService: IImageFileCache
    {
        /// <inheritdoc />
        public async Task<int> GetLastImageIdAsync()
        {
            // Camera access is requested on every SDK level, and its result is combined with the
            // media or storage checks below.
            var cameraPermissionStatus = await CheckAndRequestPermissionAsync<Permissions.Camera>();
            PermissionStatus permissionStatus;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                var mediaPermissionStatus = await CheckAndRequestPermissionAsync<Permissions.Media>();

                // Every required permission must be granted; a single refusal makes the combined
                // status Denied, and the method then returns 0.
                permissionStatus = (mediaPermissionStatus == PermissionStatus.Granted && cameraPermissionStatus == PermissionStatus.Granted) ?
                    PermissionStatus.Granted :
                    PermissionStatus.Denied;
            }
            else
            {
                var storageReadPermissionStatus = await CheckAndRequestPermissionAsync<Permissions.StorageRead>();
                var storageWritePermissionStatus = await CheckAndRequestPermissionAsync<Permissions.StorageWrite>();
                permissionStatus = (storageReadPermissionStatus == PermissionStatus.Granted && storageWritePermissionStatus == PermissionStatus.Granted && cameraPermissionStatus == PermissionStatus.Granted) ?
                   PermissionStatus.Granted :
                   PermissionStatus.Denied;
            }

            if (permissionStatus == PermissionStatus.Granted)
            {
                // Only the id column is read, sorted descending, so the first row holds the
                // highest id.
                var projection = new[] { ImageColumns.Id };
                var selection = null as string;
                var selectionArgs = null as string[];
                var orderBy = $"{ImageColumns.Id} DESC";

                // The query runs on the handler thread, and tcs carries its result back to the
                // awaiting caller.
                var tcs = new TaskCompletionSource<int>();
                var handlerThread = new Android.OS.HandlerThread("bravavel_query_images");

                using (handlerThread)
                {
                    handlerThread.Start();

                    using (var handler = new Android.OS.Handler(handlerThread.Looper))
                    {
                        handler.Post(() =>
                        {
                            var cursorLoader = new CursorLoader(
                                Android.App.Application.Context,
                                Media.ExternalContentUri,
                                projection,
                                selection,
                                selectionArgs,
                                orderBy);

                            var cursor = cursorLoader.LoadInBackground();

                            // Stays 0 when the cursor is null or has no rows.
                            var result = 0;

                            if (cursor != null)
                            {
                                if (cursor.MoveToFirst())
                                {
                                    try
                                    {
                                        // If the id cannot be read and an index exception is
                                        // thrown, it is swallowed and the result stays 0.
                                        result = cursor.GetInt(cursor.GetColumnIndex(ImageColumns.Id));
                                    }
                                    catch(Java.Lang.IndexOutOfBoundsException)
                                    { }
                                    finally
                                    {
                                        // Runs even when reading fails, so the loader and cursor
                                        // are released before the result is set.
                                        cursorLoader.Reset();
                                        cursor.Close();
                                    }
                                }
                            }

                            // Quitting stops the looper once the posted work is done, and
                            // TrySetResult completes the task awaited below.
                            handlerThread.QuitSafely();
                            tcs.TrySetResult(result);
                        });
                    }

                    // Awaiting inside the using block keeps the thread object alive until the
                    // posted work has produced its result.
                    return await tcs.Task;
                }
            }

            return 0;
        }

        /// <inheritdoc />
        public void DeleteFileIfNecessary(int imageId)
        {
            // Returns without deleting when no content URI or resolver is available.
            if (Media.ExternalContentUri is null)
            {
                return;
            }

            var contentResolver = Android.App.Application.Context.ContentResolver;

            if (contentResolver is null)
            {
               return;
            }

            // Deletes the row whose _id matches imageId, which is passed as a selection argument;
            // if no row matches, nothing is removed.
            contentResolver.Delete(
                Media.ExternalContentUri!,
                "_id = ?",
                new[] { imageId.ToString() });
        }

        /// <summary>
        /// Prompts the user only when the permission is not already granted, and returns the
        /// outcome of that request.
        /// </summary>
        private async Task<PermissionStatus> CheckAndRequestPermissionAsync<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();

            if (status == PermissionStatus.Granted)
            {
                return status;
            }

            status = await Permissions.RequestAsync<TPermission>();

            return status;
        }
    }
}
