namespace App.Claims;

using CommonMark;
using Java.Text;
using System.Globalization;

public static class StringConversionExtensions
{
    private const string DefaultDecimalSeparator = ".";
    
    /// <summary>
    /// Converts Markdown string to HTML
    /// </summary>
    /// <param name="value">Markdown string</param>
    /// <returns>HTML string.</returns>
    public static string ToHtml(this string value)
    {
        // One substring is replaced before the text is handed to CommonMark with default settings.
        return CommonMarkConverter.Convert(value.Replace(StringTable3.Get(28557), StringTable3.Get(28492)), null);
    }

    /// <summary>
    /// Converts a string to a decimal,and if it fails, returns 0.00
    /// </summary>
    /// <param name="value">The string to be parsed.</param>
    /// <returns>
    /// The decimal, and 0.0 if an invalid string is sent to this helper method.
    /// </returns>
    public static decimal ToDecimal(this string value)
    {
        decimal result;
        // Null or empty input gives zero rather than null; ToNullableDecimal gives null instead.
        if (string.IsNullOrEmpty(value))
        { 
            return decimal.Zero;
        }

        // The currency symbol of the parsing culture is removed before parsing.
        var sanitisedDecimalValue = value.Replace(Culture.NumberFormat.CurrencySymbol, "");

        // The device's Java locale separator is mapped to the separator the parsing culture
        // expects, so input typed under another locale still parses.
        var separator = DecimalFormatSymbols.Instance?.DecimalSeparator.ToString();

        if (!string.IsNullOrEmpty(separator)
            && !StringTable3.Get(28385).Equals(separator))
        {
            sanitisedDecimalValue = sanitisedDecimalValue.Replace(separator, StringTable3.Get(28385));
        }

        // Unparseable input returns zero, so zero cannot be told apart from bad input.
        if (!decimal.TryParse(sanitisedDecimalValue, NumberStyles.Number, Culture, out result))
        {
            return decimal.Zero;
        }

        return result;
    }

    /// <summary>
    /// Converts a string to a decimal, returns null for an empty string and 0.00 if parsing fails
    /// </summary>
    /// <param name="value">The string to be parsed.</param>
    /// <returns>The decimal, null if an empty string is sent to this helper method, and 0.0 if an invalid string is sent.</returns>
    public static decimal? ToNullableDecimal(this string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        var sanitisedDecimalValue = value.Replace(Culture.NumberFormat.CurrencySymbol, "");

        var separator = DecimalFormatSymbols.Instance?.DecimalSeparator.ToString();

        // Input that holds only the currency symbol or whitespace counts as empty and returns
        // null.
        if (string.IsNullOrWhiteSpace(sanitisedDecimalValue))
        {
            return null;
        }

        if (!string.IsNullOrEmpty(separator)
            && !StringTable3.Get(28338).Equals(separator))
        {
            sanitisedDecimalValue = sanitisedDecimalValue.Replace(separator, StringTable3.Get(28338));
        }

        // Non-empty input that does not parse gives zero, not null.
        return decimal.TryParse(sanitisedDecimalValue, NumberStyles.Number, Culture, out decimal parsed) ? parsed : decimal.Zero;
    }

    private static readonly CultureInfo Culture = CultureInfo.GetCultureInfo(StringTable3.Get(28341));
}
