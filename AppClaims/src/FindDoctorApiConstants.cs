/*
 * Holds the "provider-map" path segment for the provider finder API.
 */
namespace App.Claims
{
    internal static class FindDoctorApiConstants
    {
        public const string ProviderFinder = "provider-map";
    }
}
