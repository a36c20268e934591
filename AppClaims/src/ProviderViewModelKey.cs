/*
 * String keys for view models; each value is the same as its constant's name.
 */
namespace App.Claims
{
    internal static class ProviderViewModelKey
    {
        public const string ClaimTreatments = "ClaimTreatments";
        public const string HintViewModel = "HintViewModel";
    }
}
