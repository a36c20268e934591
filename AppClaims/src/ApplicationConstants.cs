/*
 * Two message parts for certificate pinning: a host name placed between them completes the
 * sentence.
 */
namespace App.Claims
{
    internal static class ApplicationConstants
    {
        internal static class PinningParameters
        {
            public const string PinningDictionaryInvalidMessage = "No pinning keys are set for host ";

            public const string PinningDictionaryInvalidMessage2 = ".";
        }
    }
}
