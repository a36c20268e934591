namespace App.Claims
{
    internal static class PageNames
    {
        public const string NetworkError = "NetworkError";
    }
}
