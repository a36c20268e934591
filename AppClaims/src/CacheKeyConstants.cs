/*
 * Names cache entries for policy holder, provider and search data, and builds per-member keys from
 * them.
 */
namespace App.Claims
{
    internal static class CacheKeyConstants
    {
        public const string AustraliaPolicyHolderInformation = "AustraliaPolicyHolderInformation";
        public const string OverseasPolicyHolderInformation = "OverseasPolicyHolderInformation";
        public const string CommonwealthPolicyHolderInformation = "CommonwealthPolicyHolderInformation";
        public const string AustraliaAchProviderDetails = "AustraliaAchProviderDetails";
        public const string SearchProvider = "SearchProvider";

        /// <summary>
        /// Joins key, membership number and suffix with underscores; e.g. "SearchProvider" with
        /// number 123 and suffix 1 gives "SearchProvider_123_1", while a null identity gives
        /// "SearchProvider__".
        /// </summary>
        public static string CacheKeyWithPolicyType(string cacheKey, IMemberIdentity cacheType) => $"{cacheKey}_{cacheType?.MembershipNumber}_{cacheType?.Suffix}";
    }
}
