/*
 * Holds one string constant whose value is its own name, ManageCover.
 */
namespace App.Claims
{
    internal static class DateTimeNames
    {
        public const string ManageCover = "ManageCover";
    }
}
