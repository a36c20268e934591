namespace App.Claims
{
    /// <summary>
    /// Marker values a home screen card's sub value holds when its sub text or sub value line stays hidden.
    /// </summary>
    internal static class Translations
    {
        public const string HomeScreenItemProfileKey = "profile";

        public const string HomeScreenItemLinkKey = "link";
    }
}
