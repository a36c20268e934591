/*
 * Holds the cache key names for co-payment and modality data.
 */
namespace App.Claims
{
    internal static class CachingKeys
    {
        public const string CoPaymentKey = "CoPayment";
        public const string ModalitiesKey = "Modalities";
    }
}
