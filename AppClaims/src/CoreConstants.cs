/*
 * Groups core constants: a deep-link callback key, a memory key, and storage keys under a nested
 * name.
 */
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
            /// <summary>
            /// Read once from the string table when the type is first initialized.
            /// </summary>
            public static readonly string BffApiResult = StringTable3.GetString(57165);
        }

        /// <summary>The app's <see cref="App.Claims.StorageKeys"/> under the name the sign-in and location code use.</summary>
        internal static class StorageKeys
        {
            /// <summary>
            /// Each constant copies the matching top-level StorageKeys constant, so both names
            /// always give the same string.
            /// </summary>
            public const string OidClaim = App.Claims.StorageKeys.OidClaim;
            public const string BffApiRefreshToken = App.Claims.StorageKeys.BffApiRefreshToken;
            public const string OIDCEnableRedirection = App.Claims.StorageKeys.OIDCEnableRedirection;
            public const string PermissionRequested = App.Claims.StorageKeys.PermissionRequested;
            public const string HasSeenGPSBackgroundMessage = App.Claims.StorageKeys.HasSeenGPSBackgroundMessage;
        }
    }
}
