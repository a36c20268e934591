/*
 * Carries the request code, permission names and grant results of one permission request to event
 * handlers.
 */
using System;
using Android.Content.PM;

namespace App.Claims
{
    public class PermissionsResultEventArgs : EventArgs
    {
        /// <summary>
        /// The arrays are stored as given.
        /// </summary>
        public PermissionsResultEventArgs(int requestCode, string[] permissions, Permission[] grantResults)
        {
            RequestCode = requestCode;
            Permissions = permissions;
            GrantResults = grantResults;
        }

        public int RequestCode { get; set; }

        public string[] Permissions { get; set; }

        public Permission[] GrantResults { get; set; }
    }
}
