using System;
using System.Threading.Tasks;
using Android.App;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using Bravavel.Mobile.MyBravavel.Droid;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// An <see cref="AttachmentPicker{T}"/> for files on the device.
    /// </summary>
    /// <typeparam name="T">The type returned by the selected files callback.</typeparam>
    public class FileDataProvider<T> : AttachmentPicker<T>
    {
        private readonly Lazy<IFilePicker> documentPickerServiceLazy;
        private readonly Lazy<IAppPaths> appPathsLazy;
        private readonly Lazy<IFileSystem> fileSystemLazy;
        private readonly Lazy<IUserFeedbackService> userFeedbackServiceLazy;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDataProvider{T}"/> class.
        /// </summary>
        /// <param name="documentPickerServiceLazy">The file picker lazy.</param>
        /// <param name="fileSystemLazy">The file system lazy.</param>
        /// <param name="appPathsLazy">The app paths lazy.</param>
        /// <param name="documentSourceType">The document source type.</param>
        /// <param name="getSelectedFilesCallback">The get selected files callback.</param>
        /// <param name="userFeedbackServiceLazy">The user feedback service lazy.</param>
        public FileDataProvider(
            Lazy<IFilePicker> documentPickerServiceLazy,
            Lazy<IFileSystem> fileSystemLazy,
            Lazy<IAppPaths> appPathsLazy,
            AttachmentSourceType documentSourceType,
            Func<T> getSelectedFilesCallback,
            Lazy<IUserFeedbackService> userFeedbackServiceLazy)
            : base(fileSystemLazy, getSelectedFilesCallback, documentSourceType)
        {
            this.documentPickerServiceLazy = documentPickerServiceLazy;
            this.appPathsLazy = appPathsLazy;
            this.fileSystemLazy = fileSystemLazy;
            this.userFeedbackServiceLazy = userFeedbackServiceLazy;
        }

        /// <summary>
        /// Lets the user pick a file from the device once storage permission is granted,
        /// or offers to open the settings when it is not.
        /// </summary>
        /// <returns>
        /// <c>null</c>.
        /// </returns>
        public override async Task<AttachmentFileInfo> GetFileDataAsync()
        {
            var permissionStatus = await CheckAndRequestPermissionsAsync();
            if (permissionStatus == PermissionStatus.Granted)
            {
                // The picked file is not returned here; the result comes back through the picker
                // service rather than this method's return value.
                await documentPickerServiceLazy.Value.PickFileAsync(GeneratedNames);
            }
            else
            {
                // The application context is used only to load localized strings, so it does not
                // depend on a current activity.
                var context = Android.App.Application.Context;
                // The message is given an empty body, and its result is discarded; only the
                // callback acts, opening settings when the user confirms.
                _ = await userFeedbackServiceLazy.Value.ShowMessage(context.GetString(Resource.String.storage_permission_title), string.Empty, context.GetString(Resource.String.goto_settings), context.GetString(Resource.String.no_thanks), (isOkay) =>
                {
                    if (isOkay)
                    {
                        AppInfo.ShowSettingsUI();
                    }
                });
            }

            // Always null, whether a file was picked or the prompt was shown, so callers must not
            // rely on the return value for the chosen file.
            return null;
        }

        private async Task<PermissionStatus> CheckAndRequestPermissionsAsync()
        {
            // Android 11 (API 30) and later ask for media permission; older versions ask for
            // storage read and write separately.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.R)
            {
                return await CheckAndRequestPermissionAsync<Permissions.Media>();
            }
            else
            {
                var permissionStatusRead = await CheckAndRequestPermissionAsync<Permissions.StorageRead>();
                var permissionStatusWrite = await CheckAndRequestPermissionAsync<Permissions.StorageWrite>();
                // Both reads and writes must be granted; any other pair of results, including a
                // single denial, becomes Denied, so the settings prompt shows if either one is
                // refused.
                return permissionStatusRead == PermissionStatus.Granted && permissionStatusWrite == PermissionStatus.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
        }

        private async Task<PermissionStatus> CheckAndRequestPermissionAsync<TPermission>()
            where TPermission : Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<TPermission>();
            if (status == PermissionStatus.Granted)
            {
                return status;
            }

            // The system prompt is shown only when the permission is not already granted, so a
            // user who has granted it is not asked again.
            return await Permissions.RequestAsync<TPermission>();
        }
    }
}
