/*
 * Shared string constants; PendingClaimsCount holds the text "0", a string rather than an integer.
 */
namespace App.Claims
{
    internal static class UIConstants
    {
        public const string Extras = "Extras";
        public const string HomeKey = "home";
        public const string MybHomeFragmentKey = "MybHomeFragment";
        public const string PendingClaimsCount = "0";
    }
}
