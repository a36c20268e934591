/*
 * Holds one string constant whose value equals its own name.
 */
namespace App.Claims
{
    internal static class IConst
    {
        public const string ForceRequestRatingAndReviewNow = "ForceRequestRatingAndReviewNow";
    }
}
