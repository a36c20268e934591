/*
 * Storage key constants for cached claim app info and for tracking location permission requests
 * and the date last asked.
 */
namespace App.Claims
{
    internal static class KeyStoreKeys
    {
        public const string ClaimModalityCachedAppInfo = "ClaimModalityCachedAppInfo";
        public const string InsecureLocationPermissioRequest = "InsecureLocationPermissionRequest";
        public const string InsecureLocationPermissionAskedDate = "InsecureLocationPermissionAskedDate";
        public const string LocationServicesPermissionRequested = "LocationServicesPermissionRequested";
    }
}
