/*
 * Holds three string constants, each valued exactly as its own identifier.
 */
namespace App.Claims
{
    internal static class BravavelLinks
    {
        public const string EnrtyPointAdvancePayments = "EnrtyPointAdvancePayments";
        public const string UpdateCardDetailsKey = "UpdateCardDetailsKey";
        public const string YearToDateUsageUrl = "YearToDateUsageUrl";
    }
}
