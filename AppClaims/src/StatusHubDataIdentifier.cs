/*
 * Key name of the app install tag in status hub data.
 */
namespace App.Claims
{
    internal static class StatusHubDataIdentifier
    {
        public const string AppInstallTag = "appInstallTag";
    }
}
