/*
 * Grid size presets, with None at zero and Custom as value 5.
 */
namespace App.Claims
{
    public enum GridLayoutMode
    {
        None,
        Small,
        Medium,
        Large,
        ExtraLarge,
        Custom,
    }
}
