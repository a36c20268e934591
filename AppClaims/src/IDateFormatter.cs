using System;

namespace App.Claims
{
    /// <summary>
    /// The available date formats.
    /// </summary>
    public enum DateFormat2
    {
        /// <summary>
        /// Short date format.
        /// </summary>
        Short = 0,

        /// <summary>
        /// Medium date format.
        /// </summary>
        Medium = 1,

        /// <summary>
        /// Long date format.
        /// </summary>
        Long = 2,

        /// <summary>
        /// Full date format.
        /// </summary>
        Full = 3,

        /// <summary>
        /// ISO date format.
        /// </summary>
        Iso = 4,

        /// <summary>
        /// Compact date format.
        /// </summary>
        Compact = 5,

        /// <summary>
        /// Relative date format.
        /// </summary>
        Relative = 6,

        /// <summary>
        /// Verbose date format.
        /// </summary>
        Verbose = 7,
    }

    /// <summary>
    /// The available time formats.
    /// </summary>
    public enum TimeFormat
    {
        /// <summary>
        /// Short time format.
        /// </summary>
        Short = 0,

        /// <summary>
        /// Long time format.
        /// </summary>
        Long = 1,
    }

    /// <summary>
    /// Formatting and parsing both take DateFormat2, and both default to Short. ToDateTime returns
    /// null when the text cannot be read as a date, so callers must check for null. To round-trip a
    /// value, parse it with the same style that was used to format it; otherwise the result may be
    /// null. GetDateFormat exposes the pattern string for a style, so custom parsing can match
    /// FormatDate. FormatTime uses the separate TimeFormat enum, whose values overlap in name with
    /// DateFormat2 but are a distinct type.
    /// </summary>
    public interface IDateFormatter
    {
        /// <summary>
        /// Gets the date format string.
        /// </summary>
        /// <param name="dateStyle">The date style.</param>
        /// <returns>The date format string.</returns>
        string GetDateFormat(DateFormat2 dateStyle);

        /// <summary>
        /// Formats the the date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <param name="dateStyle">The date style.</param>
        /// <returns>The formatted DateTime.</returns>
        string FormatDate(DateTime date, DateFormat2 dateStyle = DateFormat2.Short);

        /// <summary>
        /// Formats the the time.
        /// </summary>
        /// <param name="time">The date time.</param>
        /// <param name="format">The time format.</param>
        /// <returns> The formatted time string. </returns>
        string FormatTime(DateTime time, TimeFormat format = TimeFormat.Short);

        /// <summary>
        /// Gets the DateTime representation from a formatted date.
        /// </summary>
        /// <param name="date"> The date. </param>
        /// <param name="format"> The date format. </param>
        /// <returns> The date time. </returns>
        DateTime? ToDateTime(string date, DateFormat2 format = DateFormat2.Short);
    }
}
