namespace App.Claims
{
    internal static class ApplicationConstants
    {
        internal static class PinningParameters
        {
            public const string PinningDictionaryInvalidMessage = "No pinning entry for host ";
            public const string PinningDictionaryInvalidMessage2 = ".";
        }
    }
}
