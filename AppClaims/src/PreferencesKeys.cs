/*
 * Preference key string under which member data is stored.
 */
namespace App.Claims
{
    internal static class PreferencesKeys
    {
        public const string MemberDataKey = "MemberData";
    }
}
