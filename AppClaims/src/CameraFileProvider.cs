using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Media;

namespace App.Claims
{
    /// <summary>
    /// A camera file provider of android platform.
    /// </summary>
    /// <typeparam name="T">The type created by the owner factory.</typeparam>
    public class CameraFileProvider<T> : CameraAttachmentOption<T>
    {
        private const int PermissionMessageResourceId = 2131951777;
        private const int SettingsButtonResourceId = 2131953430;
        private const int CancelButtonResourceId = 2131951757;

        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IImageCache> imageCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraFileProvider{T}"/> class.
        /// </summary>
        /// <param name="ownerFactory">The owner factory.</param>
        /// <param name="imageCache">The image cache.</param>
        /// <param name="appPaths">The application paths.</param>
        /// <param name="fileSystem">The file system.</param>
        /// <param name="userFeedbackService">The user feedback service.</param>
        /// <param name="attachmentSourceType">The phone source source type.</param>
        public CameraFileProvider(
            Func<T> ownerFactory,
            Lazy<IImageCache> imageCache,
            Lazy<IAppPaths> appPaths,
            Lazy<IFileSystem> fileSystem,
            Lazy<IUserFeedbackService> userFeedbackService,
            AttachmentSourceType attachmentSourceType)
            : base(ownerFactory, appPaths, fileSystem, attachmentSourceType)
        {
            this.userFeedbackService = userFeedbackService;
            this.imageCache = imageCache;
        }

        /// <inheritdoc/>
        public override async Task<AttachmentFileInfo> GetFileDataAsync()
        {
            // Devices without a capture-capable camera get no attachment and no permission prompt.
            if (!MediaPicker.IsCaptureSupported)
            {
                return null;
            }

            var cameraStatus = await this.CheckAndRequestPermissionAsync<Permissions.Camera>();

            // Starting with API level 30 (Android R) we could not access files from previous experiences, so
            // we need to get permission to write/read even in previous versions.
            var isAtLeast30 = (int)Build.VERSION.SdkInt >= 30;
            PermissionStatus storageStatus;

            if (isAtLeast30)
            {
                // No storage permission is requested on API 30 and above, so the camera result
                // alone decides the outcome.
                storageStatus = cameraStatus == PermissionStatus.Granted
                    ? PermissionStatus.Granted
                    : PermissionStatus.Denied;
            }
            else
            {
                // Each permission is checked and requested in turn, so the user may see the read
                // prompt and then the write prompt.
                var storageReadStatus = await this.CheckAndRequestPermissionAsync<Permissions.StorageRead>();
                var storageWriteStatus = await this.CheckAndRequestPermissionAsync<Permissions.StorageWrite>();

                storageStatus = storageReadStatus == PermissionStatus.Granted && storageWriteStatus == PermissionStatus.Granted && cameraStatus == PermissionStatus.Granted
                    ? PermissionStatus.Granted
                    : PermissionStatus.Denied;
            }

            // Only storageStatus decides the branch; on API 30 and above it mirrors the camera
            // result, and below 30 it also needs camera, so a refused camera always reaches the
            // settings prompt.
            if (storageStatus == PermissionStatus.Granted)
            {
                try
                {
                    // Saving last id for deleting the file in the future, in some devices the picture is
                    // attached in another gallery folder, so we skip that step in that case.
                    var lastImageId = await this.imageCache.Value.GetLastImageIdAsync();
                    // Null means the user backed out of the camera, which is treated as no
                    // attachment rather than as an error.
                    var result = await MediaPicker.CapturePhotoAsync(null);
                    if (result == null)
                    {
                        return null;
                    }

                    var newImageId = await this.imageCache.Value.GetLastImageIdAsync();
                    // The id only changes when this capture added a gallery entry, so an unchanged
                    // id means nothing new is deleted and an earlier image is left alone.
                    if (lastImageId != newImageId)
                    {
                        this.imageCache.Value.DeleteFileIfNecessary(newImageId);
                    }

                    return new AttachmentFileInfo
                    {
                        Name = result.FileName,
                        SourceType = Bravavel.Mobile.MyBravavel.Core.Services.FileProvider.AttachmentSourceType.Camera,
#pragma warning disable CS0618 // Type or member is obsolete.
                        Path = result.FullPath,
#pragma warning restore CS0618 // Type or member is obsolete.
                    };
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                var context = Application.Context;
                // The title is an empty string; the callback gets true only for the settings
                // button, and the method returns null either way without waiting for the user to
                // grant access.
                _ = await this.userFeedbackService.Value.ShowMessage(
                    context.GetString(PermissionMessageResourceId),
                    "",
                    context.GetString(SettingsButtonResourceId),
                    context.GetString(CancelButtonResourceId),
                    openSettings =>
                    {
                        if (openSettings)
                        {
                            AppInfo.ShowSettingsUI();
                        }
                    });
                return null;
            }
        }

        /// <summary>
        /// Prompts only when the current status is not Granted, so a permission already given never
        /// shows a dialog again.
        /// </summary>
        private async Task<PermissionStatus> CheckAndRequestPermissionAsync<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<TPermission>();
            }

            return status;
        }
    }
}
