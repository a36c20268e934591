namespace App.Claims
{
    /// <summary>
    /// The icon of a home screen item.
    /// </summary>
    public enum ScreenKind
    {
        Home,
        Alerts,
        Benefits,
        Cards,
        Claims,
        Offers,
        Profile,
        Providers,
        Settings,
        Support,
    }
}
