/*
 * Holds two storage key names for the stored application version and the version check.
 */
namespace App.Claims
{
    internal static class CachedStorageHelper
    {
        public const string ApplicationVersion = "ApplicationVersion";
        public const string VersionCheckKey = "VersionCheck";
    }
}
