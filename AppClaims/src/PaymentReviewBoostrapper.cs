/*
 * Holds the key string under which the payment review's next step is passed.
 */
namespace App.Claims
{
    internal static class PaymentReviewBoostrapper
    {
        public const string PaymentReviewNextStepKey = "PaymentReviewNextStepKey";
    }
}
