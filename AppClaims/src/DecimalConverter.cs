/*
 * Reads money strings as decimals by removing the currency symbol of a shared culture and then
 * parsing with that culture's number format. Empty or unparseable text becomes zero instead of
 * raising an error. Writing turns decimals into strings using a format taken from resources.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace App.Claims
{
	/// <summary>
	/// Converter for the decimal type to ingnore the symbol and convert to a decimal
	/// </summary>
	internal sealed class DecimalConverter : JsonConverter
	{
		public override System.Boolean CanConvert(System.Type objectType)
		{
			return objectType == typeof (String);
		}

		public override void WriteJson(JsonWriter writer, System.Object value, JsonSerializer serializer)
		{
			if (value is Decimal)
			{
				var decimalValue = (Decimal) value;
				writer.WriteValue(decimalValue.ToString(ResourceStrings.GetString(86365), culture.Value));
			}
		}

		public override System.Object ReadJson(JsonReader reader, System.Type objectType, System.Object existingValue, JsonSerializer serializer)
		{
			var stringValue = serializer.Deserialize<System.String>(reader);

			if(String.IsNullOrEmpty(stringValue) == true)
				return Decimal.Zero;

			Decimal numericValue;
			// For a culture whose symbol is $ with comma grouping, "$1,234.50" becomes "1,234.50",
			// which NumberStyles.Number accepts, giving 1234.50.
			var isNumeric   = Decimal.TryParse(stringValue.Replace(culture.Value.NumberFormat.CurrencySymbol, String.Empty), NumberStyles.Number, culture.Value, out numericValue);

			return isNumeric == true ? numericValue : Decimal.Zero;
		}

		/// <summary>
		/// Created on first use and shared by all instances. Lazy's default mode makes that
		/// creation thread-safe.
		/// </summary>
		private static readonly System.Lazy<CultureInfo> culture = new System.Lazy<CultureInfo>(() => new CultureInfo(ResourceStrings.GetString(86389)));
	}
}
