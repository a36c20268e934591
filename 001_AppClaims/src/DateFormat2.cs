namespace App.Claims
{
    /// <summary>
    /// Named date styles; Default is 0, so an unset value means Default.
    /// </summary>
    public enum DateFormat2
    {
        Default = 0,
        Short = 1,
        Long = 2,
        Full = 3,
        Numeric = 4,
        Monthly = 5,
        Yearly = 6,
        Iso = 7,
        Medium = 8,
        Compact = 9,
        Relative = 10,
        Verbose = 11,
        DayMonthYear = 12,
        DayMonthYearLong = 13,
    }
}
