namespace App.Claims
{
    internal static class AppConstants
    {
        public const string LoginScreen = "LoginScreen";
        public const string Navigation_BackDestinationKey = "Navigation_BackDestination";
    }
}
