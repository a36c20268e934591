/*
 * ProviderDetails whose ProviderId is set at construction from a resource string looked up by a
 * numeric key.
 */
namespace App.Claims
{
    internal sealed class UnknownPharmacyProvider : ProviderDetails
    {
        public const string UnknownPharmacyId = "unknown.pharmacy";

        public UnknownPharmacyProvider()
        {
            ProviderId = ResourceStrings.GetString(69476);
        }
    }
}
