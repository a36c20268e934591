/*
 * A bare comma with no trailing space, unlike AccessibilityHelper.Comma.
 */
namespace App.Claims
{
    internal static class AccessibilityConstants
    {
        public const string Comma = ",";
    }
}
