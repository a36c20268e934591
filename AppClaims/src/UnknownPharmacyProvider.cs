/*
 * Health provider whose ProviderId is preset to the fixed UnknownPharmacyId constant.
 */
namespace App.Claims
{
    internal sealed class UnknownPharmacyProvider : HealthProvider
    {
        public const string UnknownPharmacyId = "unknown.pharmacy";

        public UnknownPharmacyProvider()
        {
            this.ProviderId = UnknownPharmacyId;
        }
    }
}
