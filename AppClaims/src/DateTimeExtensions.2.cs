namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Extension method for <see cref="DateTime"/>.
    /// </summary>
    internal static class DateTimeExtensions
    {
        /// <summary>
        /// Daylight saving is always judged in this one zone, whatever the device zone is.
        /// </summary>
        private const string DayLightTimeZoneId = "Australia/Victoria";

        /// <summary>
        /// Compares the dates based on ticks.
        /// </summary>
        /// <param name="firstDate"> first DateTime.</param>
        /// <param name="secondDate"> second DateTime.</param>
        /// <param name="span"> TimeSpan interval for comparison.</param>
        /// <returns>Returns true or false.</returns>
        public static bool IsWithin(this DateTime firstDate, DateTime secondDate, TimeSpan span)
        {
            // Strict comparison: dates exactly span apart are not within it. The order of the two
            // dates does not matter.
            return Math.Abs(firstDate.Ticks - secondDate.Ticks) < span.Ticks;
        }

        /// <summary>
        /// Determines whether the current DateTime is Day Light Saving time.
        /// </summary>
        /// <param name="datetime">Current DateTime.</param>
        /// <returns> The Day Light Saving time.</returns>
        public static bool IsDaylightSaving(this DateTime datetime)
        {
            try
            {
                // This lookup throws when the platform lacks the zone; that case reports no
                // daylight saving.
                var myZone = TimeZoneInfo.FindSystemTimeZoneById(DayLightTimeZoneId);
                return myZone.IsDaylightSavingTime(datetime);
            }
            catch (TimeZoneNotFoundException)
            {
            }

            return false;
        }

        /// <summary>
        /// Returns the time passed since the current date and the provided dateTime argument.
        /// </summary>
        /// <param name="dateTime">The timestamp to convert.</param>
        /// <returns>A string representing the date/time of the post relative from right now.</returns>
        public static string? ToRelativeDateText(this DateTime dateTime)
        {
            TimeSpan ts;
            int diffDays;
            var today = DateTime.Today;

            // Only calendar dates are compared, so 23:59 yesterday is one day ago even minutes
            // later.
            ts = today.Subtract(dateTime.Date);
            diffDays = Convert.ToInt32(ts.TotalDays);

            // Future dates give null, so callers must handle a missing label.
            if (diffDays < 0)
            {
                return null;
            }

            if (diffDays == 0)
            {
                return AppResources.TimeSpanToday;
            }

            if (diffDays == 1)
            {
                return AppResources.TimeSpanYesterday;
            }

            if (diffDays < 7)
            {
                return string.Format(AppResources.TimeSpanDaysAgo, diffDays);
            }

            // Thirty-one days or more shows the full timestamp instead of a relative label.
            if (diffDays >= 31)
            {
                return dateTime.ToString("MM/dd/yyyy hh:mm:ss");
            }

            // Days 7 to 30 give weeks by floor: 13 days is 1 week, 14 to 20 days is 2 weeks, 28 to
            // 30 days is 4 weeks.
            var diffWeek = Math.Floor(diffDays / 7.0);
            switch (diffWeek)
            {
                case 1:
                    return AppResources.TimeSpanOneWeekAgo;

                default:
                    return string.Format(AppResources.TimeSpanWeeksAgo, diffWeek);
            }
        }

        /// <summary>
        /// The DateTiime to formatted string.
        /// </summary>
        /// <param name="time"> DateTime.</param>
        /// <returns>Return formatted string.</returns>
        public static string ToDisplayDateOrEmpty(this DateTime time) => time == DateTime.MinValue ? string.Empty : time.ToString(DateConstants.PolicyMemberCardExpriresDateFormat);
    }
}
