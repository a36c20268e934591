namespace App.Claims
{
    internal static class ScreenNames
    {
        // Signing out ends on the signed-out start screen, MainActivity's "onboarding" route.
        public const string Logout = "onboarding";
    }
}
