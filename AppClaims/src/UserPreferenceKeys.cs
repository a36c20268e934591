/*
 * Preference key names, where each constant's value is exactly its own name.
 */
namespace App.Claims
{
    internal static class UserPreferenceKeys
    {
        public const string ConnectedCarePromoLastDisplayedDate = "ConnectedCarePromoLastDisplayedDate";
        public const string ConnectedCarePromoOptOut = "ConnectedCarePromoOptOut";
    }
}
