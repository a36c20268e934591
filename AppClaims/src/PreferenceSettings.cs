/*
 * Preference key under which the count of failed PIN attempts is stored.
 */
namespace App.Claims
{
    internal static class PreferenceSettings
    {
        public const string FailedPinAttemptsKey = "FailedPinAttempts";
    }
}
