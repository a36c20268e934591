/*
 * Holds the store key name under which home pass data is kept.
 */
namespace App.Claims
{
    internal static class DataStoreKeyNames
    {
        public const string HomePassDataKeyName = "HomePassData";
    }
}
