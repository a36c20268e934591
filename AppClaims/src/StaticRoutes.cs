namespace App.Claims
{
    internal static class StaticRoutes
    {
        // The route MainActivity opens the nearest centre's contact page for.
        public const string HomeContactRoute = "nearest-centre";
    }
}
