/*
 * A settings key whose stored value equals the constant's own name.
 */
namespace App.Claims
{
    internal static class AppSettingsKeys
    {
        public const string ExternalClaimScreenStatus = "ExternalClaimScreenStatus";
    }
}
