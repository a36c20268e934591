/*
 * Converts Markdown to HTML with CommonMark and parses currency text into decimals. Both parsers
 * strip the en-AU currency symbol, map the device locale's decimal separator to '.', then parse
 * with en-AU rules. They differ in what empty input produces.
 */
using System;
using System.Globalization;
using Java.Text;

namespace App.Claims
{
    public static class TextParsingExtensions
    {
        private const string DecimalPoint = ".";

        private static readonly CultureInfo culture = CultureInfo.GetCultureInfo("en-AU");

        public static string MarkdownToHtml(this string str)
        {
            // "<br/>" is normalised to "<br />" before conversion.
            return CommonMark.CommonMarkConverter.Convert(str.Replace("<br/>", "<br />"), null);
        }

        public static decimal ParseCurrencyDecimal(this string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return Decimal.Zero;
            }

            var number = str.Replace(culture.NumberFormat.CurrencySymbol, "");
            // Follows the default Java locale. Where the separator is ',', "$1234,50" becomes
            // "1234,50", then "1234.50", and parses to 1234.50.
            var symbol = DecimalFormatSymbols.Instance;
            var decimalSepartor = symbol?.DecimalSeparator.ToString();
            if (!string.IsNullOrEmpty(decimalSepartor) && !DecimalPoint.Equals(decimalSepartor))
            {
                number = number.Replace(decimalSepartor, DecimalPoint);
            }

            // NumberStyles.Number accepts a sign, surrounding whitespace and en-AU ',' grouping,
            // so "1,234.50" parses as 1234.50.
            var result = decimal.TryParse(number,
                NumberStyles.Number, culture, out var decimalResult);

            if (!result)
            {
                // Unparseable input returns zero, the same as empty input, so callers cannot tell
                // the two apart.
                return Decimal.Zero;
            }

            return decimalResult;
        }

        /// <summary>
        /// Returns null for null or empty text, or text that is blank once the symbol is stripped,
        /// and zero for unparseable text.
        /// </summary>
        public static decimal? ParseCurrencyOrNull(this string str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return null;
            }

            var number = str.Replace(culture.NumberFormat.CurrencySymbol, "");
            var symbol = DecimalFormatSymbols.Instance;
            var decimalSepartor = symbol?.DecimalSeparator.ToString();

            // For example, "$" alone becomes "" here and yields null rather than zero.
            if (string.IsNullOrWhiteSpace(number))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(decimalSepartor) && !DecimalPoint.Equals(decimalSepartor))
            {
                number = number.Replace(decimalSepartor, DecimalPoint);
            }

            var result = decimal.TryParse(number,
                NumberStyles.Number, culture, out var decimalResult);

            if (!result)
            {
                // Unparseable text gives zero here, not null.
                return new decimal(0.00);
            }

            return decimalResult;
        }

    }
}
