/*
 * Tile icons for home screen items; DefaultIcon is value 0, so it is also the enum's default.
 */
namespace App.Claims
{
    public enum HomeScreenIcon
    {
        DefaultIcon,
        BravavelMark,
        Claims,
        EPharma,
        Extras,
        Inote,
        Payments,
        Phone,
        ProfileColour,
        ProviderSite,
        Pulse,
        Rewards,
    }
}
