using System;
using Android.Content.PM;

namespace App.Claims
{
    /// <summary>
    /// Requests runtime permissions.
    /// </summary>
    public interface IPermissionRequester
    {
        /// <summary>
        /// Raised when permissions are requested.
        /// </summary>
        event EventHandler<PermissionsRequestedEventArgs> PermissionsRequested;

        /// <summary>
        /// Checks a permission.
        /// </summary>
        /// <param name="permission">The permission.</param>
        /// <returns>Permission.</returns>
        Permission CheckSelfPermission(string permission);

        /// <summary>
        /// Requests permissions.
        /// </summary>
        /// <param name="permissions">The permissions.</param>
        /// <param name="requestCode">The request code.</param>
        void RequestPermissions(string[] permissions, int requestCode);

        /// <summary>
        /// Determines whether the permission rationale should be shown.
        /// </summary>
        /// <param name="permission">The permission.</param>
        /// <returns><c>true</c> if the rationale should be shown; otherwise, <c>false</c>.</returns>
        bool ShouldShowRequestPermissionRationale(string permission);
    }
}
