/*
 * Lets the user pick a gallery photo, but only after the needed permissions are granted. On
 * Android R (API 30) and later only the Media permission is needed; before that both StorageRead
 * and StorageWrite must be granted. CheckPermission requests each permission only when its current
 * status is not Granted. When access is granted, MediaPicker's result becomes an
 * AttachmentFileInfo, and null comes back if the user picks nothing. When access is denied, a
 * message is shown that can open the app's settings, and null is returned.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using Bravavel.Mobile.MyBravavel.Droid;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace App.Claims
{
    /// <summary>
    /// Gallery attachment source that checks the required permissions before picking a photo.
    /// </summary>
    /// <typeparam name="T">The type created by the provider factory.</typeparam>
    public class PermissionedFileSource<T> : GalleryAttachmentOption<T>
    {
        /// <summary>
        /// Lazy, so the service is resolved only on the denied path.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> userFeedbackService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PermissionedFileSource{T}"/> class.
        /// </summary>
        /// <param name="providerFactory">providerFactory.</param>
        /// <param name="appPaths">appPaths.</param>
        /// <param name="fileSystem">fileSystem.</param>
        /// <param name="userFeedbackService">user feedback service.</param>
        /// <param name="attachmentSourceType">attachmentSourceType.</param>
        public PermissionedFileSource(
            Func<T> providerFactory,
            Lazy<IAppPaths> appPaths,
            Lazy<IFileSystem> fileSystem,
            Lazy<IUserFeedbackService> userFeedbackService,
            AttachmentSourceType attachmentSourceType)
            : base(providerFactory, appPaths, fileSystem, attachmentSourceType)
        {
            this.userFeedbackService = userFeedbackService;
        }

        /// <inheritdoc/>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("usage", "VSTHRD003:Avoid awaiting foreign Tasks", Justification = "There is no other way to set up the awaiter here.")]
        public override async Task<AttachmentFileInfo> GetFileDataAsync()
        {
            PermissionStatus status;
            // The SDK level and the R code are compared as integers. A device on API 29 takes the
            // storage branch.
            if ((int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.R)
            {
                // Any status other than Granted, such as Limited, collapses to Denied.
                status = await this.CheckPermission<Permissions.Media>() == PermissionStatus.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
            else
            {
                // The read and write permissions are checked one after the other. The write
                // permission is still requested even when read was refused.
                PermissionStatus readStatus = await this.CheckPermission<Permissions.StorageRead>();
                PermissionStatus writeStatus = await this.CheckPermission<Permissions.StorageWrite>();
                status = readStatus == PermissionStatus.Granted && writeStatus == PermissionStatus.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;
            }

            if (status == PermissionStatus.Granted)
            {
                FileResult? pic = await MediaPicker.PickPhotoAsync();
                // A cancelled pick returns null despite the non-nullable return type, so callers
                // must check for it.
                return pic == null
                    ? null!
                    : new AttachmentFileInfo
                    {
                        Name = pic.FileName,
                        SourceType = AttachmentSourceType.Gallery,
                        Path = pic.FullPath
                    };
            }

            // The application context is used here only to look up the string resources.
            var context = global::Android.App.Application.Context;
            // The callback opens the system settings page for this app when it receives true.
            // Either way, the method still returns null afterwards.
            await userFeedbackService.Value.ShowMessage(
                context.GetString(Resource.String.allow_permission), string.Empty, context.GetString(Resource.String.settings), context.GetString(Resource.String.not_now), c => { if (c) AppInfo.ShowSettingsUI(); });
            return null!;
        }

        /// <summary>
        /// Handle Permission
        /// </summary>
        /// <typeparam name="TPermission">Permission type.</typeparam>
        /// <returns>The resulting permission status.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("usage", "VSTHRD003:Avoid awaiting foreign Tasks", Justification = "permission.Permission is a T which inherits from CheckStatusAsync.")]
        private async Task<PermissionStatus> CheckPermission<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            // Checking first avoids showing a prompt when the permission is already granted. The
            // requested status is returned as-is and may still be Denied.
            PermissionStatus status = await Permissions.CheckStatusAsync<TPermission>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<TPermission>();
            }

            return status;
        }
    }
}
