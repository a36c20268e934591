/*
 * Converts claim result status strings in JSON to ClaimResultStatus values and back, as a
 * Newtonsoft.Json converter. Reading lowercases the token with the invariant culture and compares
 * it, in a fixed order, against strings looked up by number from ResourceStrings, falling back to
 * Unknown. Writing picks one lookup string per enum member, using different lookup numbers from
 * those used for reading.
 */
using System;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
namespace App.Claims
{
	internal sealed class ClaimResultStatusConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(string);
		}
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The cast assumes a string or null token; a non-string value such as a number makes
			// it throw InvalidCastException.
			string value = (string)reader.Value;
			// Because of the lowercasing, only all-lowercase lookup strings can ever match, and a
			// null token leaves code null, which returns Unknown below.
			string code = value?.ToLowerInvariant();
			if (code == null)
			{
				return ClaimResultStatus.Unknown;
			}
			if (code == ResourceStrings.GetString(83070))
			{
				return ClaimResultStatus.Paid;
			}
			if (code == ResourceStrings.GetString(83075))
			{
				return ClaimResultStatus.ActionRequired;
			}
			if (code == ResourceStrings.GetString(83111))
			{
				return ClaimResultStatus.NoBenefitsPayable;
			}
			if (code == ResourceStrings.GetString(83254))
			{
				return ClaimResultStatus.AssessmentRequired;
			}
			if (code == ResourceStrings.GetString(83269))
			{
				return ClaimResultStatus.Processed;
			}
			if (code == ResourceStrings.GetString(83283))
			{
				return ClaimResultStatus.DuplicateForBenefitPaid;
			}
			if (code == ResourceStrings.GetString(83307))
			{
				return ClaimResultStatus.DuplicateForAssessmentRequired;
			}
			// Two distinct strings both map to DuplicateForReceiptRequired, so reading is
			// many-to-one while writing emits a single string.
			if (code == ResourceStrings.GetString(83338) || code == ResourceStrings.GetString(83466))
			{
				return ClaimResultStatus.DuplicateForReceiptRequired;
			}
			if (code == ResourceStrings.GetString(83494))
			{
				return ClaimResultStatus.ReceiptsReceived;
			}
			// A string that matches none of the lookups becomes Unknown instead of raising an
			// error.
			return ClaimResultStatus.Unknown;
		}
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// The unboxing cast requires value to be a ClaimResultStatus; Unknown and any member
			// not listed fall through to the default string.
			switch ((ClaimResultStatus)value)
			{
			case ClaimResultStatus.Paid:
				writer.WriteValue(ResourceStrings.GetString(83623));
				break;
			case ClaimResultStatus.ActionRequired:
				writer.WriteValue(ResourceStrings.GetString(83657));
				break;
			case ClaimResultStatus.NoBenefitsPayable:
				writer.WriteValue(ResourceStrings.GetString(83672));
				break;
			case ClaimResultStatus.AssessmentRequired:
				writer.WriteValue(ResourceStrings.GetString(83694));
				break;
			case ClaimResultStatus.Processed:
				writer.WriteValue(ResourceStrings.GetString(83826));
				break;
			case ClaimResultStatus.DuplicateForBenefitPaid:
				writer.WriteValue(ResourceStrings.GetString(82415));
				break;
			case ClaimResultStatus.DuplicateForAssessmentRequired:
				writer.WriteValue(ResourceStrings.GetString(82673));
				break;
			case ClaimResultStatus.DuplicateForReceiptRequired:
				writer.WriteValue(ResourceStrings.GetString(82704));
				break;
			case ClaimResultStatus.ReceiptsReceived:
				writer.WriteValue(ResourceStrings.GetString(82732));
				break;
			default:
				writer.WriteValue(ResourceStrings.GetString(85092));
				break;
			}
		}
	}
}
