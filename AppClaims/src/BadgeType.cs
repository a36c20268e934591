/*
 * Four badge kinds; Dot is zero, so an unset badge type reads as Dot.
 */
namespace App.Claims
{
    public enum BadgeType
    {
        Dot,
        Count,
        Alert,
        Label,
    }
}
