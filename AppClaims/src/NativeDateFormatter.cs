/*
 * Formats and parses dates and times with Android's java.text formatters, converting between .NET
 * DateTime values and Java Date objects through DateExtensions. Each public method builds a new
 * Java formatter through CreateDateFormat or CreateTimeFormat and uses it once. Finally blocks
 * dispose that formatter and any Java Date wrapper, so neither handle outlives the call. The
 * default enum value of a format starts from the system short pattern and edits it by text
 * replacements. Other values get a pattern from GetDateFormat, an edited short time pattern, or no
 * formatter at all. A missing formatter, empty input or unparseable text produces a null result
 * rather than an exception.
 */
using System;
using Java.Text;
using Java.Util;
using Date = Java.Util.Date;

namespace App.Claims
{
    public class NativeDateFormatter : DateFormatter2
    {
        /// <summary>
        /// Returns the localized pattern of the date format Android reports for the application
        /// context, or null when none is returned. The return expression runs before the finally
        /// block, so the pattern string is already taken when the Java object is disposed.
        /// </summary>
        protected override string NativeDateFormat
        {
            get
            {
                SimpleDateFormat simpleDateFormat = (SimpleDateFormat)Android.Text.Format.DateFormat.GetDateFormat(Android.App.Application.Context);
                try
                {
                    return (simpleDateFormat != null) ? simpleDateFormat.ToLocalizedPattern() : null;
                }
                finally
                {
                    int formatIsNull;
                    if (simpleDateFormat != null)
                    {
                        formatIsNull = 0;
                    }
                    else
                    {
                        formatIsNull = 1;
                    }
                    // The flag only mirrors the null check; a null formatter has nothing to
                    // dispose.
                    if (formatIsNull == 0)
                    {
                        simpleDateFormat.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for null or empty text, and also when parsing or conversion throws. The
        /// catch below swallows any exception, including the one from calling Parse on the null
        /// formatter that CreateDateFormat returns for a non-default format outside 1 to 7.
        /// </summary>
        public override DateTime? ToDateTime(string value, DateFormat2 format = DateFormat2.Short)
        {
            if (string.IsNullOrEmpty(value))
            {
                return default(DateTime?);
            }
            DateFormat dateFormat = CreateDateFormat(format);
            try
            {
                try
                {
                    Date date = dateFormat.Parse(value);
                    // Once Parse succeeds, the Date wrapper is disposed in this inner finally
                    // after conversion, before the outer finally disposes the formatter.
                    try
                    {
                        DateTime dateTime = DateExtensions.ToDateTime(date);
                        // The parsed local midnight comes back as its UTC time, the day before
                        // in the users' zone (east of UTC), so one day is added before the time
                        // of day is dropped: the result is the parsed calendar date.
                        dateTime = dateTime.AddDays(1.0);
                        return new DateTime?(dateTime.Date);
                    }
                    finally
                    {
                        if (date != null)
                        {
                            date.Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Reached only after an exception was swallowed, since the inner block otherwise
                // returns.
                return default(DateTime?);
            }
            finally
            {
                if (dateFormat != null)
                {
                    dateFormat.Dispose();
                }
            }
        }

        /// <summary>
        /// Converts the value to a Java Date and formats it with the formatter CreateDateFormat
        /// picks. Returns null when either the converted date or the formatter is null. The
        /// formatter is disposed in the inner finally before the date is disposed in the outer one.
        /// </summary>
        public override string FormatDate(DateTime value, DateFormat2 format = DateFormat2.Short)
        {
            Date date = DateExtensions.ToJavaDate(value);
            try
            {
                // The static object.Equals makes this a plain reference test against null, without
                // calling any overridden equality.
                if (object.Equals(date, null))
                {
                    return null;
                }
                DateFormat dateFormat = CreateDateFormat(format);
                try
                {
                    return (dateFormat != null) ? dateFormat.Format(date) : null;
                }
                finally
                {
                    int dateFormatIsNull;
                    if (dateFormat != null)
                    {
                        dateFormatIsNull = 0;
                    }
                    else
                    {
                        dateFormatIsNull = 1;
                    }
                    if (dateFormatIsNull == 0)
                    {
                        dateFormat.Dispose();
                    }
                }
            }
            finally
            {
                int dateIsNull;
                if (date != null)
                {
                    dateIsNull = 0;
                }
                else
                {
                    dateIsNull = 1;
                }
                if (dateIsNull == 0)
                {
                    date.Dispose();
                }
            }
        }

        /// <summary>
        /// Follows the same flow as FormatDate but uses CreateTimeFormat, so a TimeFormat other
        /// than the default or Long yields null instead of text.
        /// </summary>
        public override string FormatTime(DateTime value, TimeFormat format)
        {
            Date date = DateExtensions.ToJavaDate(value);
            try
            {
                if (object.Equals(date, null))
                {
                    return null;
                }
                DateFormat dateFormat = CreateTimeFormat(format);
                try
                {
                    return (dateFormat != null) ? dateFormat.Format(date) : null;
                }
                finally
                {
                    int timeFormatIsNull;
                    if (dateFormat != null)
                    {
                        timeFormatIsNull = 0;
                    }
                    else
                    {
                        timeFormatIsNull = 1;
                    }
                    if (timeFormatIsNull == 0)
                    {
                        dateFormat.Dispose();
                    }
                }
            }
            finally
            {
                int dateIsNull;
                if (date != null)
                {
                    dateIsNull = 0;
                }
                else
                {
                    dateIsNull = 1;
                }
                if (dateIsNull == 0)
                {
                    date.Dispose();
                }
            }
        }

        /// <summary>
        /// A non-default format whose numeric value is 1 to 7 gets a new SimpleDateFormat built
        /// from the pattern GetDateFormat(format) gives. Any other non-default value, for example
        /// 8, skips the inner if and returns the null set above. Callers turn that null into a null
        /// result.
        /// </summary>
        private DateFormat CreateDateFormat(DateFormat2 format)
        {
            DateFormat dateFormat = null;
            if (format != default(DateFormat2))
            {
                int value = (int)format;
                if (value >= 1 && value <= 7)
                {
                    dateFormat = new SimpleDateFormat(GetDateFormat(format));
                }
                return dateFormat;
            }
            // The default value starts from the short date formatter of the default locale and
            // edits its localized pattern.
            dateFormat = DateFormat.GetDateInstance(DateFormat.Short);
            SimpleDateFormat simpleDateFormat = dateFormat as SimpleDateFormat;
            // Any other DateFormat subclass has no editable pattern here and is used unchanged.
            if (simpleDateFormat == null)
            {
                return dateFormat;
            }
            string pattern = simpleDateFormat.ToLocalizedPattern();
            // Each rewrite substitutes one pattern piece for another only when the target piece is
            // not already present. A pattern that already has it is left as is.
            if (!pattern.Contains(StringTable3.Get(25237)))
            {
                pattern = pattern.Replace(StringTable3.Get(25194), StringTable3.Get(25237));
            }
            if (!pattern.Contains(StringTable3.Get(25192)))
            {
                pattern = pattern.Replace(StringTable3.Get(26055), StringTable3.Get(25192));
            }
            // ApplyLocalizedPattern reads the text with the locale's localized pattern letters,
            // the same form ToLocalizedPattern produced, so the edited pattern round-trips
            // consistently.
            simpleDateFormat.ApplyLocalizedPattern(pattern);
            return dateFormat;
        }

        /// <summary>
        /// The default value and TimeFormat.Long both start from the system short time formatter
        /// and differ only in the rewrites applied. Every other value returns null.
        /// </summary>
        private DateFormat CreateTimeFormat(TimeFormat format)
        {
            DateFormat dateFormat = null;
            if (format != default(TimeFormat))
            {
                if (format != TimeFormat.Long)
                {
                    return dateFormat;
                }
                dateFormat = DateFormat.GetTimeInstance(DateFormat.Short);
                SimpleDateFormat longFormat = dateFormat as SimpleDateFormat;
                if (longFormat != null)
                {
                    string pattern = longFormat.ToLocalizedPattern();
                    // This first step uses the same two table entries as the short branch's first
                    // step, swapped. The conditional replacement after it then acts on this step's
                    // output.
                    pattern = pattern.Replace(StringTable3.Get(25914), StringTable3.Get(26072));
                    if (!pattern.Contains(StringTable3.Get(25623)))
                    {
                        pattern = pattern.Replace(StringTable3.Get(26072), StringTable3.Get(25623));
                    }
                    if (!pattern.Contains(StringTable3.Get(25906)))
                    {
                        pattern = pattern.Replace(StringTable3.Get(25911), StringTable3.Get(25906));
                    }
                    // The last long-branch step deletes a piece outright instead of substituting
                    // it.
                    pattern = pattern.Replace(StringTable3.Get(25710), "");
                    longFormat.ApplyLocalizedPattern(pattern);
                }
                return dateFormat;
            }
            dateFormat = DateFormat.GetTimeInstance(DateFormat.Short);
            SimpleDateFormat simpleDateFormat = dateFormat as SimpleDateFormat;
            if (simpleDateFormat == null)
            {
                return dateFormat;
            }
            string shortPattern = simpleDateFormat.ToLocalizedPattern();
            // The conditional replacement that follows acts on this step's output, so the two must
            // stay in this order.
            shortPattern = shortPattern.Replace(StringTable3.Get(26072), StringTable3.Get(25914));
            if (!shortPattern.Contains(StringTable3.Get(26053)))
            {
                shortPattern = shortPattern.Replace(StringTable3.Get(25914), StringTable3.Get(26053));
            }
            if (!shortPattern.Contains(StringTable3.Get(25906)))
            {
                shortPattern = shortPattern.Replace(StringTable3.Get(25911), StringTable3.Get(25906));
            }
            if (!shortPattern.Contains(StringTable3.Get(25705)))
            {
                shortPattern = shortPattern.Replace(StringTable3.Get(25710), StringTable3.Get(25705));
            }
            // This fires only when the replacement just above found nothing to replace. The piece
            // is still missing in that case, so a fallback string is appended to the end of the
            // pattern.
            if (!shortPattern.Contains(StringTable3.Get(25705)))
            {
                shortPattern += StringTable3.Get(25708);
            }
            simpleDateFormat.ApplyLocalizedPattern(shortPattern);
            return dateFormat;
        }
    }
}
