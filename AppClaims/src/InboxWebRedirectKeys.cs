/*
 * Holds one inbox web redirect section key whose value matches its name.
 */
namespace App.Claims
{
    internal static class InboxWebRedirectKeys
    {
        public const string BravavelPlusPromitionalOffersSection = "BravavelPlusPromitionalOffersSection";
    }
}
