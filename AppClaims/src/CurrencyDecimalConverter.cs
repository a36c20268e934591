/*
 * Converts between en-AU currency text in JSON and decimal amounts. One culture instance is
 * created lazily and shared by every converter instance. Reading is tolerant: null, empty or
 * unparsable text becomes zero rather than an error.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class CurrencyDecimalConverter : JsonConverter
    {
        /// <summary>
        /// Static and lazy, so the culture is built once, on first read or write, and reused
        /// afterwards.
        /// </summary>
        private static readonly Lazy<CultureInfo> CultureInfo = new Lazy<CultureInfo>(() => new CultureInfo("en-AU"));

        public override bool CanConvert(Type objectType) => objectType == typeof(string);

        /// <summary>
        /// Only a boxed decimal is written, formatted as currency; for example 1234.5m becomes
        /// "$1,234.50".
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is decimal)
            {
                var amount = (decimal)value;
                writer.WriteValue(amount.ToString("C", CultureInfo.Value));
            }
        }

        /// <summary>
        /// NumberStyles.Number accepts a leading minus, thousands separators and one decimal point,
        /// so "-$5.00" becomes -5.00 once the symbol is removed.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = serializer.Deserialize<string>(reader);

            // A missing or empty amount reads as decimal.Zero, not null.
            if (string.IsNullOrEmpty(value))
            {
                return decimal.Zero;
            }

            // Only the currency symbol is stripped, and parsing uses the en-AU culture.
            // "$1,234.50" becomes 1234.50, whatever the device culture; any
            // unparsable text reads as zero.
            return decimal.TryParse(
                       value.Replace(
                           CultureInfo.Value.NumberFormat.CurrencySymbol,
                           string.Empty),
                       NumberStyles.Number,
                       CultureInfo.Value,
                       out var amount)
                       ? amount
                       : decimal.Zero;
        }
    }
}
