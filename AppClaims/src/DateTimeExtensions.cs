namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Bravavel.Mobile.MyBravavel.Core.Utility.Constants;

    /// <summary>
    /// Helper methods for DateTime.
    /// </summary>
    internal static class DateTimeExtensions
    {
        private const string TimeZone = "Australia/Victoria";

        /// <summary>
        /// Checks if the dates are within the given timespan.
        /// </summary>
        /// <param name="date">Datetime.</param>
        /// <param name="withDate">Date to compare to.</param>
        /// <param name="timeSpan">Timespan Value.</param>
        /// <returns>A value indicating whether the compared dates are within the given timespan.</returns>
        public static bool IsWithin(this DateTime date, DateTime withDate, TimeSpan timeSpan)
        {
            // The bound is exclusive: dates exactly timeSpan apart are not within it. Ticks are
            // compared raw, so the DateTime Kind is ignored.
            return Math.Abs(date.Ticks - withDate.Ticks) < timeSpan.Ticks;
        }

        /// <summary>
        /// Check if its daylight saving time.
        /// </summary>
        /// <param name="date">Datetime.</param>
        /// <returns>Bool.</returns>
        public static bool IsVictoriaDaylightSavingTime(this DateTime date)
        {
            try
            {
                // The zone id is an IANA name; where it is not found the date is reported as not
                // in daylight saving.
                TimeZoneInfo localZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZone);
                return localZone.IsDaylightSavingTime(date);
            }
            catch (TimeZoneNotFoundException)
            {
            }

            return false;
        }

        /// <summary>
        /// Display the relative time of the date.
        /// E.g. Today, 1 Day ago, 4 Days ago, Quarter of 2019.
        /// </summary>
        /// <param name="date">Datetime.</param>
        /// <returns>Relative date text.</returns>
        public static string ToRelativeDateText(this DateTime date)
        {
            DateTime toDate = DateTime.Today;

            // Only calendar days count, so yesterday at 23:59 is one day ago whatever the current
            // time.
            TimeSpan dateDifference = toDate.Subtract(date.Date);
            int diffInDays = Convert.ToInt32(dateDifference.TotalDays);
            double diffInWeeks;

            // Future dates give null rather than text.
            if (diffInDays < 0)
            {
                return null;
            }
#pragma warning disable CA1062 // Validate arguments of public methods
            else if (diffInDays == 0)
            {
                return AppResources.TimeSpanToday;
            }
            else if (diffInDays == 1)
            {
                return AppResources.TimeSpanYesterday;
            }
            else if (diffInDays < 7)
            {
                return string.Format(AppResources.TimeSpanDaysAgo, diffInDays);
            }
            else if (diffInDays < 31)
            {
                // Whole weeks rounded down: 7 to 13 days gives one week ago, 30 days gives 4 weeks
                // ago.
                diffInWeeks = Math.Floor(diffInDays / 7d);
                return diffInWeeks == 1 ? AppResources.TimeSpanOneWeekAgo : string.Format(AppResources.TimeSpanWeeksAgo, diffInWeeks);
            }
            else
            {
                // From 31 days on, the date itself is shown in the quarter format instead of a
                // relative text.
                return date.ToString(DateTimeFormat.DateTimeDateQuarter);
            }

#pragma warning restore CA1062 // Validate arguments of public methods
        }

        /// <summary>
        /// Convert date to display date format.
        /// </summary>
        /// <param name="date">Datetime.</param>
        /// <returns>Default format string.</returns>
        public static string ToFormattedDateOrEmpty(this DateTime date)
        {
            // DateTime.MinValue is treated as an unset date and shows as empty.
            if (date == DateTime.MinValue)
            {
                return string.Empty;
            }

            return date.ToString(DateTimeFormat.DateTimeDdMmmYyyy);
        }
    }
}
