/*
 * Settings keys, each holding its own constant name through nameof.
 */
namespace App.Claims
{
    internal static class SettingsKeys
    {
        public const string StoredVersions = nameof(StoredVersions);

        public const string ExternalClaimScreenStatus = nameof(ExternalClaimScreenStatus);
    }
}
