/*
 * String keys for navigation and user-action lookups; each value equals its constant's name.
 */
namespace App.Claims
{
    internal static class AppKeys
    {
        public const string NavigationDetailView = "NavigationDetailView";
        public const string TabPolicyMain = "TabPolicyMain";
        public const string UserClickedActionKey = "UserClickedAction";
    }
}
