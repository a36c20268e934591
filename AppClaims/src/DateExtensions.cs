namespace App.Claims
{
    using System;
    using Java.Util;

    /// <summary>
    /// Java Date Extensions.
    /// </summary>
    public static class DateExtensions
    {
        /// <summary>
        /// Converts to a Java date or null.
        /// </summary>
        /// <param name="dateTime">DateTime.</param>
        /// <returns>java Date.</returns>
        public static Date ToJavaDateOrNull(this DateTime? dateTime)
        {
            if (dateTime == null)
            {
                return null;
            }
            else
            {
                // A null date maps to a null Java Date, so callers can pass optional dates
                // straight through.
                return dateTime.Value.ToJavaDate();
            }
        }

        /// <summary>
        /// Converts to a Java date.
        /// </summary>
        /// <param name="dateTime">DateTime.</param>
        /// <returns>java Date.</returns>
        public static Date ToJavaDate(this DateTime dateTime)
        {
            // Ticks below a millisecond are truncated. The Kind is not checked, so a local time is
            // treated as if it were UTC.
            return new Date((long)(dateTime - DateTime.UnixEpoch).TotalMilliseconds);
        }

        /// <summary>
        /// Converts a Java date to a system date.
        /// </summary>
        /// <param name="dateTime">Java Date.</param>
        /// <returns>DateTime.</returns>
        public static DateTime ToDateTime(this Date dateTime)
        {
            var unixDate = dateTime.Time;
            // The result is anchored at the Unix epoch, whose Kind is Utc.
            return DateTime.UnixEpoch.Add(TimeSpan.FromMilliseconds(unixDate));
        }
    }
}
