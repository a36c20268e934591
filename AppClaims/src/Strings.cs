/*
 * Standard currency formats: C0 shows whole units only, and C2 shows two decimal places.
 */
namespace App.Claims
{
    internal static class Strings
    {
        public const string DecimalMoneyFormatNoDecimal = "C0";
        public const string DecimalMoneyFormatWithDecimal = "C2";
    }
}
