/*
 * Page identifiers for the health page, the policy page and the health-management contact settings
 * page.
 */
namespace App.Claims
{
    internal static class PageId
    {
        public const string MyHealth = "MyHealth";
        public const string Policy = "policy";
        public const string SettingsContactMyHealthManagePageId = "SettingsContactMyHealthManagePage";
    }
}
