namespace App.Claims
{
    internal static class Translations
    {
        public const string HomeScreenItemLinkKey = "HomeScreenItemLink";
        public const string HomeScreenItemProfileKey = "HomeScreenItemProfile";
    }
}
