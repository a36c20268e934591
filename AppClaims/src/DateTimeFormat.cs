/*
 * Date format strings: day/month/four-digit year, and day, abbreviated month name, four-digit
 * year.
 */
namespace App.Claims
{
    internal static class DateTimeFormat
    {
        public const string DateTimeDateQuarter = "dd/MM/yyyy";
        public const string DateTimeDdMmmYyyy = "dd MMM yyyy";
    }
}
