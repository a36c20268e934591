namespace App.Claims
{
    internal static class StaticRoutes
    {
        public const string HomeContactRoute = "HomeContact";
    }
}
