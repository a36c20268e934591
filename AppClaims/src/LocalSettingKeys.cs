/*
 * Local setting key names for the identity id, API token details, the authenticated and auto-lock
 * flags, and the time the app went to the background. Each value is its own name.
 */
namespace App.Claims
{
    internal static class LocalSettingKeys
    {
        public const string HCIdentityId = nameof(HCIdentityId);

        public const string BffApiTokenDetails = nameof(BffApiTokenDetails);

        public const string IsAuthenticated = nameof(IsAuthenticated);

        public const string IsAutoLockRequired = nameof(IsAutoLockRequired);

        public const string AppBackgroundTime = nameof(AppBackgroundTime);
    }
}
