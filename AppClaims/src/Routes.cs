/*
 * Route names; ChangeChatRoute has the same value as RouteConstants.Messaging, which is "chat".
 */
namespace App.Claims
{
    internal static class Routes
    {
        public const string ChangeChatRoute = "chat";
        public const string IntroPage = "onboarding";
        public const string MénūPage = "home";
    }
}
