/*
 * Reads a claim type string from JSON as a ClaimType and writes it back using Newtonsoft.Json;
 * input is lowercased and matched against three ResourceStrings lookups, and anything else reads
 * as Unknown.
 */
using System;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
namespace App.Claims
{
	internal sealed class ClaimTypeConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(string);
		}
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			string value = (string)reader.Value;
			string code = value?.ToLowerInvariant();
			// There is no separate null check here: a null token leaves code null, which reaches
			// Unknown provided each lookup returns a non-null string.
			if (code == ResourceStrings.GetString(84713))
			{
				return ClaimType.Extras;
			}
			if (code == ResourceStrings.GetString(84720))
			{
				return ClaimType.Medical;
			}
			if (code == ResourceStrings.GetString(84773))
			{
				return ClaimType.Hospital;
			}
			return ClaimType.Unknown;
		}
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Unknown and any value outside the three named types are written with the default
			// lookup string.
			switch ((ClaimType)value)
			{
			case ClaimType.Extras:
				writer.WriteValue(ResourceStrings.GetString(84877));
				break;
			case ClaimType.Hospital:
				writer.WriteValue(ResourceStrings.GetString(87144));
				break;
			case ClaimType.Medical:
				writer.WriteValue(ResourceStrings.GetString(87175));
				break;
			default:
				writer.WriteValue(ResourceStrings.GetString(87384));
				break;
			}
		}
	}
}
