/*
 * Holds two analytics dimension names for the next consultation and referral services.
 */
namespace App.Claims
{
    internal static class Constalyticsdimensions
    {
        public const string NextConsultationService = "NextConsultationService";
        public const string NextReferralService = "NextReferralService";
    }
}
