/*
 * Converts claim status strings in JSON to Status values and back with Newtonsoft.Json. ReadJson
 * lowercases the token and tests it against ResourceStrings lookups in order, where several
 * statuses accept either of two strings, and null or unmatched input yields Unknown. WriteJson
 * maps each Status member to one lookup string, with the default branch covering Unknown and any
 * unlisted member.
 */
using System;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
namespace App.Claims
{
	internal sealed class ClaimStatusConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(string);
		}
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			string value = (string)reader.Value;
			string code = value?.ToLowerInvariant();
			if (code == null)
			{
				return Status.Unknown;
			}
			// The first matching branch wins, so if two lookups ever held the same string, the
			// earlier status would be returned.
			if (code == ResourceStrings.GetString(85503) || code == ResourceStrings.GetString(85100))
			{
				return Status.Paid;
			}
			if (code == ResourceStrings.GetString(85563) || code == ResourceStrings.GetString(85255))
			{
				return Status.Rejected;
			}
			if (code == ResourceStrings.GetString(85227))
			{
				return Status.Processed;
			}
			if (code == ResourceStrings.GetString(84061) || code == ResourceStrings.GetString(85233))
			{
				return Status.ReceiptsRequested;
			}
			if (code == ResourceStrings.GetString(84044))
			{
				return Status.ReceiptsReceived;
			}
			if (code == ResourceStrings.GetString(84076) || code == ResourceStrings.GetString(85568))
			{
				return Status.ReferredForManualAssessment;
			}
			return Status.Unknown;
		}
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Submitted can be written, but ReadJson has no branch that returns it, so reading
			// never produces Submitted.
			switch ((Status)value)
			{
			case Status.Submitted:
				writer.WriteValue(ResourceStrings.GetString(84450));
				break;
			case Status.ReceiptsRequested:
				writer.WriteValue(ResourceStrings.GetString(84455));
				break;
			case Status.Paid:
				writer.WriteValue(ResourceStrings.GetString(84450));
				break;
			case Status.Rejected:
				writer.WriteValue(ResourceStrings.GetString(84470));
				break;
			case Status.ReferredForManualAssessment:
				writer.WriteValue(ResourceStrings.GetString(84544));
				break;
			case Status.ReceiptsReceived:
				writer.WriteValue(ResourceStrings.GetString(84567));
				break;
			case Status.Processed:
				writer.WriteValue(ResourceStrings.GetString(84707));
				break;
			default:
				writer.WriteValue(ResourceStrings.GetString(84307));
				break;
			}
		}
	}
}
