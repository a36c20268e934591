namespace App.Claims
{
    internal static class TabNavigationService
    {
        // No file gives the claim tab's route; the popup one is MainActivity's "popup" route.
        public const string ClaimTabId = "claim";

        public const string GenericTabId = "popup";
    }
}
