/*
 * Holds the log text that is written when a secret cannot be generated.
 */
namespace App.Claims
{
    internal static class LogMessages
    {
        public const string UanbleToGenerateSecret = "Unable to generate secret";
    }
}
