/*
 * Navigation constants; LoginScreen has the same value as AppRoutes.BlueKeyEntry.
 */
namespace App.Claims
{
    internal static class AppConstants
    {
        public const string LoginScreen = "onboarding";
        public const string Navigation_BackDestinationKey = "Navigation_BackDestination";
    }
}
