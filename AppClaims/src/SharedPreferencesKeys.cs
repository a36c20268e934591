/*
 * Key name of the cached information entry in shared preferences.
 */
namespace App.Claims
{
    internal static class SharedPreferencesKeys
    {
        public const string CachedInformationKey = "CachedInformation";
    }
}
