/*
 * Where a tooltip appears; Top is zero and Auto is 5.
 */
namespace App.Claims
{
    public enum TooltipPlacement
    {
        Top,
        Bottom,
        Start,
        End,
        Center,
        Auto,
    }
}
