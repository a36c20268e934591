/*
 * Navigation keys for the dial pad and for a new draft claim.
 */
namespace App.Claims
{
    internal static class NavigationKeys
    {
        public const string MyBravavelDialPad = "MyBravavelDialPad";
        public const string NewDraftClaim = "NewDraftClaim";
    }
}
