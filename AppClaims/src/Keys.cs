/*
 * Two string key constants, for a post code and a pharmacy provider.
 */
namespace App.Claims
{
    internal static class Keys
    {
        public const string PostCode = "PostCode";
        public const string ProviderPharmacy = "ProviderPharmacy";
    }
}
