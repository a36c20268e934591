/*
 * Holds the preference key name for the credit card countdown expiry.
 */
namespace App.Claims
{
    internal static class DatePrefKeyConstants
    {
        public const string CreditCardcountdownExpires = "CreditCardcountdownExpires";
    }
}
