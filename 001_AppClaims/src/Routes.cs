namespace App.Claims
{
    internal static class Routes
    {
        public const string ChangeChatRoute = "ChangeChatRoute";
        public const string IntroPage = "IntroPage";
        public const string MénūPage = "MenuPage";
    }
}
