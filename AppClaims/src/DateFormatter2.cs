using System;

namespace App.Claims
{
	/// <inheritdoc cref="IDateFormatter"/>
	public abstract class DateFormatter2 : IDateFormatter
	{
		#region Date format strings

		/// <summary>
		/// The date format code for dates such as 01 May 13.
		/// </summary>
		protected const string ShortDateFormat = "dd MMM yy";

		/// <summary>
		/// The date format code for dates such as 08/13.
		/// </summary>
		protected const string CardExpiryFormat = "MM/yy";

		/// <summary>
		/// The date format code for dates such as May 01, 2013.
		/// </summary>
		protected const string MonthDayYearFormat = "MMM dd, yyyy";

		/// <summary>
		/// The date format code for dates such as 01 May 2013.
		/// </summary>
		protected const string LongDayMonthYearFormat = "dd MMM yyyy";

		/// <summary>
		/// The date format code for dates such as 01 May 2013 3:18 PM.
		/// </summary>
		protected const string DateTimeWithMeridiemFormat = "dd MMM yyyy h:mm a";

		/// <summary>
		/// The date format code for dates such as May 1, 2013.
		/// </summary>
		protected const string FullMonthDayYearFormat = "MMMM d, yyyy";

		/// <summary>
		/// The date format code for dates such as 01 May 2013.
		/// </summary>
		protected const string FullDayMonthYearFormat = "dd MMMM yyyy";

		#endregion

		/// <summary>
		/// Gets the native date format.
		/// </summary>
		/// <value>The native date format.</value>
		protected abstract string NativeDateFormat { get; }

		/// <inheritdoc cref="IDateFormatter"/>
		public abstract DateTime? ToDateTime(string value, DateFormat2 dateFormat = DateFormat2.Short);

		/// <inheritdoc cref="IDateFormatter"/>
		public abstract string FormatDate(DateTime value, DateFormat2 dateFormat = DateFormat2.Short);

		/// <inheritdoc cref="IDateFormatter"/>
		public abstract string FormatTime(DateTime value, TimeFormat timeFormat);

		/// <inheritdoc cref="IDateFormatter"/>
		public string GetDateFormat(DateFormat2 dateFormat)
		{
			// Only Short is taken from the platform; every other value maps to a fixed pattern,
			// and values outside the enum get an empty string rather than an exception.
			switch (dateFormat)
			{
				case DateFormat2.Short:
					var systemDateFormat = NativeDateFormat;

					// A missing platform format gives null, not a fallback pattern, so callers of
					// Short must handle null.
					if (string.IsNullOrEmpty(systemDateFormat))
					{
						return null;
					}

					// Single quotes are escaped only when no escaped quote is already present, so
					// a pattern that is already escaped is not escaped a second time.
					if (!systemDateFormat.Contains("\\'"))
					{
						systemDateFormat = systemDateFormat.Replace("'", "\\'");
					}

					// Each "c" becomes "E" only when the pattern has no "E" at all; a pattern that
					// already uses "E" keeps any "c" as it is.
					if (!systemDateFormat.Contains("E"))
					{
						systemDateFormat = systemDateFormat.Replace("c", "E");
					}

					return systemDateFormat;
				case DateFormat2.Medium:
					return ShortDateFormat;
				// Long maps to the card expiry pattern and Iso to the day-month-year pattern, so
				// the enum name does not describe the output; change the enum and this mapping
				// together.
				case DateFormat2.Long:
					return CardExpiryFormat;
				case DateFormat2.Full:
					return MonthDayYearFormat;
				case DateFormat2.Iso:
					return LongDayMonthYearFormat;
				case DateFormat2.Compact:
					return DateTimeWithMeridiemFormat;
				case DateFormat2.Relative:
					return FullMonthDayYearFormat;
				case DateFormat2.Verbose:
					return FullDayMonthYearFormat;
				default:
					return string.Empty;
			}
		}
	}
}
