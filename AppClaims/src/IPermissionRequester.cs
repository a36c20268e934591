/*
 * Mirrors the Android runtime permission calls: check a permission, request with a request code,
 * and ask whether to show a rationale, plus an event for results.
 */
using Android.Content.PM;
using System;

namespace App.Claims
{
    public interface IPermissionRequester
    {
        event EventHandler<PermissionsResultEventArgs> PermissionsRequested;
        Permission CheckSelfPermission(string permission);
        void RequestPermissions(string[] permissions, int requestCode);
        bool ShouldShowRequestPermissionRationale(string permission);
    }
}
