/*
 * Navigation keys for the contact-support error screen and the onboarding login screen.
 */
namespace App.Claims
{
    internal static class NavigationTokens
    {
        public const string ContactBrandErrorView = "contact-support";
        public const string LoginView = "onboarding";
    }
}
