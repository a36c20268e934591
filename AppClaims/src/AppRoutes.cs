/*
 * Route names; BlueKeyEntry shares the value onboarding with AppConstants.LoginScreen.
 */
namespace App.Claims
{
    internal static class AppRoutes
    {
        public const string BlueKeyEntry = "onboarding";
        public const string BlueKeyRegisterPolicyFor = "BlueKeyRegisterPolicyFor";
    }
}
