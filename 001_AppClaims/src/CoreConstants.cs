namespace App.Claims
{
    internal static class CoreConstants
    {
        internal static class Base
        {
            public const string DeepLinkingCallback = "callback";
        }

        internal static class MemoryKeys
        {
            public const string BffApiResult = "auth.bffApiResult";
        }

        internal static class StorageKeys
        {
            public const string OidClaim = "auth.oidClaim";
            public const string BffApiRefreshToken = "auth.bffApiRefreshToken";
            public const string OIDCEnableRedirection = "auth.oidcEnableRedirection";
            public const string PermissionRequested = "location.permissionRequested";
            public const string HasSeenGPSBackgroundMessage = "location.hasSeenGpsBackgroundMessage";
        }
    }
}
