/*
 * Card visual styles, from Solid at zero through Flat at 4.
 */
namespace App.Claims
{
    public enum CardStyle
    {
        Solid,
        Outlined,
        Elevated,
        Tinted,
        Flat,
    }
}
