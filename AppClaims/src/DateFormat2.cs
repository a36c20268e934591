/*
 * Named date formats, which IDateFormatter takes as its format argument.
 */
namespace App.Claims
{
    public enum DateFormat2
    {
        Default = 0,
        /// <summary>
        /// Short is an alias of Default, so both equal 0 and compare equal.
        /// </summary>
        Short = Default,
        Long = 2,
        Full = 3,
        Numeric = 8,
        Monthly = 9,
        Yearly = 10,
        Iso = 4,
        Medium = 1,
        Compact = 5,
        Relative = 6,
        Verbose = 7,
        DayMonthYear = 12,
        DayMonthYearLong = 13,
    }
}
