// Stand-in for Mono.Android's java.text bindings (DateFormat, SimpleDateFormat, DecimalFormatSymbols) and
// Android.Text.Format.DateFormat, handed on to
// .NET formatting with the current culture. Java patterns are turned into .NET ones where the two differ (a, E, S).
// Dates are formatted and parsed in the default time zone, the device's (TimeZoneInfo.Local, as on Android).
using System;
using System.Globalization;
using System.Text;
using Android.Runtime;

namespace Android.Text.Format
{
    public static partial class DateFormat
    {
        public static Java.Text.DateFormat GetDateFormat(Android.Content.Context context) => Java.Text.DateFormat.GetDateInstance(Java.Text.DateFormat.Short);
    }
}

namespace Java.Text
{
    [Register("java/text/DateFormat", DoNotGenerateAcw = true)]
    public abstract partial class DateFormat : Java.Lang.Object
    {
        public const int Short = 3;

        public static DateFormat GetDateInstance(int style) => new SimpleDateFormat(ToJavaPattern(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern));

        public static DateFormat GetTimeInstance(int style) => new SimpleDateFormat(ToJavaPattern(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern));

        public abstract string Format(Java.Util.Date date);

        public abstract Java.Util.Date Parse(string source);

        /// <summary>.NET pattern to Java: "tt" is "a", "ddd"/"dddd" are "EEE"/"EEEE", "f" is "S".</summary>
        internal static string ToJavaPattern(string pattern) => Convert(pattern, false);

        internal static string ToNetPattern(string pattern) => Convert(pattern, true);

        private static string Convert(string pattern, bool toNet)
        {
            var result = new StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                char c = pattern[i];
                int run = 1;
                while (i + run < pattern.Length && pattern[i + run] == c) run++;
                if (c == '\'')
                {
                    int end = pattern.IndexOf('\'', i + 1);
                    end = end < 0 ? pattern.Length - 1 : end;
                    result.Append(pattern, i, end - i + 1);
                    i = end;
                    continue;
                }
                string piece = new string(c, run);
                if (toNet)
                {
                    piece = c == 'a' ? "tt" : c == 'E' ? (run >= 4 ? "dddd" : "ddd") : c == 'S' ? new string('f', run) : piece;
                }
                else
                {
                    piece = c == 't' ? "a" : c == 'd' && run >= 3 ? (run >= 4 ? "EEEE" : "EEE") : c == 'f' ? new string('S', run) : piece;
                }
                result.Append(piece);
                i += run - 1;
            }
            return result.ToString();
        }
    }

    [Register("java/text/SimpleDateFormat", DoNotGenerateAcw = true)]
    public partial class SimpleDateFormat : DateFormat
    {
        private string pattern;

        public SimpleDateFormat(string pattern) { this.pattern = pattern; }

        public string ToLocalizedPattern() => pattern;

        public void ApplyLocalizedPattern(string pattern) { this.pattern = pattern; }

        public override string Format(Java.Util.Date date) => TimeZoneInfo.ConvertTimeFromUtc(date.ToDateTime(), TimeZoneInfo.Local).ToString(ToNetPattern(pattern), CultureInfo.CurrentCulture);

        // The text is a time of the default zone; the date is its instant, which may lie before .NET's year 1.
        public override Java.Util.Date Parse(string source)
        {
            var value = DateTime.ParseExact(source.Trim(), ToNetPattern(pattern), CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces);
            return new Java.Util.Date((long)(value - DateTime.UnixEpoch - TimeZoneInfo.Local.GetUtcOffset(value)).TotalMilliseconds);
        }
    }

    [Register("java/text/DecimalFormatSymbols", DoNotGenerateAcw = true)]
    public partial class DecimalFormatSymbols : Java.Lang.Object
    {
        public static DecimalFormatSymbols Instance => new DecimalFormatSymbols();

        public char DecimalSeparator => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
    }
}
