namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Day of the week.
    /// </summary>
    public enum Weekday
    {
        /// <summary>
        /// Monday is 0, unlike System.DayOfWeek, so casting between them shifts days.
        /// </summary>
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
    }
}
