/*
 * Key constants whose string values are their own identifiers, produced with nameof.
 */
namespace App.Claims
{
    internal static class HybridConstants
    {
        public const string UnbrandedGuidKey = nameof(UnbrandedGuidKey);

        public const string UhiPermIdKey = nameof(UhiPermIdKey);

        public const string BravavelGlobalIdKey = nameof(BravavelGlobalIdKey);
    }
}
