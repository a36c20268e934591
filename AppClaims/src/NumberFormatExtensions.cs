/*
 * Formats numbers as megabyte text, tests inclusive ranges and converts Unix seconds to a UTC
 * DateTime.
 */
#nullable disable

using Bravavel.Mobile.MyBravavel.Core.Utility.Extensions;
using System;
using System.Text;

namespace App.Claims
{
	internal static partial class NumberFormatExtensions
	{
		private const string MegabyteUnit = "MB";

		public static string FormatDouble(this double value)
		{
			return value.ToString(StringTable3.GetString(94099)).TrimAndAppendUnit();
		}

		public static string FormatDecimal(this decimal value)
		{
			return value.ToString(StringTable3.GetString(94100)).TrimAndAppendUnit();
		}

		public static string FormatFloat(this float value)
		{
			return value.ToString(StringTable3.GetString(94070)).TrimAndAppendUnit();
		}

		/// <summary>
		/// Strips trailing zeros and then a trailing dot before adding MB. For example, "12.50"
		/// becomes "12.5MB" and "3.00" becomes "3MB".
		/// </summary>
		private static string TrimAndAppendUnit(this string value)
		{
			return value.TrimEnd('0').TrimEnd('.') + MegabyteUnit;
		}

		/// <summary>
		/// Both bounds are inclusive.
		/// </summary>
		public static bool IsInRange(this double value, double min, double max)
		{
			return value >= min && value <= max;
		}

		public static bool IsInRange(this float value, float min, float max)
		{
			return value >= min && value <= max;
		}

		public static bool IsInRange(this int value, int min, int max)
		{
			return value >= min && value <= max;
		}

        public static string FormatMegabytes(this long value)
        {
            // Divides a byte count by 1048576 (2^20) and rounds to a whole number using
            // Math.Round's default round-to-even rule. So 5242880 gives "5", and exactly 2.5 MB
            // gives "2".
            var valueAsString = $"{Math.Round((double)value / 1048576, 0)}";

            return $"{valueAsString}{StringTable3.GetString(93964)}";
        }

        public static DateTime FromUnixSeconds(this long value)
        {
            var result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            result = result.AddSeconds(value);

            return result;
        }
    }
}
