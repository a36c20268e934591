namespace App.Claims
{
    internal static class NavigationTokens
    {
        public const string ContactBrandErrorView = "ContactBrandErrorView";
        public const string LoginView = "LoginView";
    }
}
