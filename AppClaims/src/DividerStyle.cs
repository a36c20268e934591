/*
 * Line styles for a divider; Solid is zero.
 */
namespace App.Claims
{
    public enum DividerStyle
    {
        Solid,
        Dashed,
        Dotted,
    }
}
