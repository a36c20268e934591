/*
 * Converts nullable ProductTier values to and from JSON strings, using names stored in resources.
 * Reading upper-cases the incoming text before comparing it with each stored name. An unknown name
 * or a JSON null gives null instead of an error.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;

namespace App.Claims
{
	internal sealed class NullableProductTierConverter : JsonConverter<ProductTier?>
	{
		public override void WriteJson(JsonWriter writer, ProductTier? value, JsonSerializer serializer)
		{
 // A null tier writes no token at all.
 if (value.HasValue == false)
				return;
 switch (value.GetValueOrDefault())
			{
				case ProductTier.BasicPlus:
					writer.WriteValue(ResourceStrings.GetString(87402));
					break;
				// Basic and any tier without its own case fall into default, so every non-null
				// tier writes some string.
				default:
					writer.WriteValue(ResourceStrings.GetString(87392));
					break;
				case ProductTier.Bronze:
					writer.WriteValue(ResourceStrings.GetString(87409));
					break;
				case ProductTier.BronzePlus:
					writer.WriteValue(ResourceStrings.GetString(87416));
					break;
				case ProductTier.Silver:
					writer.WriteValue(ResourceStrings.GetString(87428));
					break;
				case ProductTier.SilverPlus:
					writer.WriteValue(ResourceStrings.GetString(87439));
					break;
				case ProductTier.Gold:
					writer.WriteValue(ResourceStrings.GetString(87451));
					break;
			}
		}

		public override ProductTier? ReadJson(JsonReader reader, Type objectType, ProductTier? existingValue, Boolean hasExistingValue, JsonSerializer serializer)
		{
			if(reader.Value == null)
				return null;

			// The cast throws if the token is not a string, for example a JSON number.
			var value = (String)reader.Value;
			// ToUpper follows the current culture, so matching depends on the stored names being
			// upper case in that culture.
			value = value?.ToUpper();

			if (value == null)
				return null;

			if (value == ResourceStrings.GetString(87643))
				return new ProductTier?(ProductTier.Basic);

			if (value == ResourceStrings.GetString(87645))
				return new ProductTier?(ProductTier.BasicPlus);

			if (value == ResourceStrings.GetString(87687))
				return new ProductTier?(ProductTier.Silver);

			if (value == ResourceStrings.GetString(87990))
				return new ProductTier?(ProductTier.Bronze);

			if (value == ResourceStrings.GetString(87993))
				return new ProductTier?(ProductTier.SilverPlus);

			if (value == ResourceStrings.GetString(86213))
				return new ProductTier?(ProductTier.BronzePlus);

			if (value == ResourceStrings.GetString(86225))
				return new ProductTier?(ProductTier.Gold);

			// Text that matches no name returns null rather than throwing.
			return null;
		}
	}
}
