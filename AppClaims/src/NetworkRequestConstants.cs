namespace App.Claims
{
    internal static class NetworkRequestConstants
    {
        // Prices are in Australian dollars.
        public const string PriceCultureInfo = "en-AU";
        public const string NotApplicableValue = "N/A";
    }
}
