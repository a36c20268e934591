/*
 * Formats dates and times by named format and parses strings back; omitted formats are 0, which is
 * DateFormat2.Default and TimeFormat.TwentyFourHour.
 */
using System;

namespace App.Claims
{
    public interface IDateFormatter
    {
        string GetDateFormat(DateFormat2 format);

        string FormatDate(DateTime date, DateFormat2 format = default);

        string FormatTime(DateTime time, TimeFormat format = default);

        DateTime? ToDateTime(string value, DateFormat2 format = default);
    }
}
