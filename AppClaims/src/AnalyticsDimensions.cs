/*
 * Holds one analytics dimension value, the literal text Fail.
 */
namespace App.Claims
{
    internal static class AnalyticsDimensions
    {
        public const string Fail = "Fail";
    }
}
