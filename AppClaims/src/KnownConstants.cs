/*
 * Persistence key, valued by nameof, for when rating feedback was last requested.
 */
namespace App.Claims
{
    internal static class KnownConstants
    {
        internal static class PersistenceKeys
        {
            public const string LastRatingUserFeedbackAsked = nameof(LastRatingUserFeedbackAsked);
        }
    }
}
