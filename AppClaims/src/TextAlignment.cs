/*
 * Text alignment, with Start at zero or End at 1.
 */
namespace App.Claims
{
    public enum TextAlignment
    {
        Start,
        End,
    }
}
