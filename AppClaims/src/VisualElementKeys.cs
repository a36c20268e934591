/*
 * Holds one key, whose value drops the trailing "Key" from its name.
 */
namespace App.Claims
{
    internal static class VisualElementKeys
    {
        public const string ClaimHistoryScreenKey = "ClaimHistoryScreen";
    }
}
