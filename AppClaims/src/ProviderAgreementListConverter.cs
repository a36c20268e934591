/*
 * Reads a JSON array of provider agreement codes into a ProviderAgreement array with
 * Newtonsoft.Json; writing is not supported. ReadJson deserializes the strings, ParseAgreements
 * maps each one through ParseAgreement and drops those that yield no value, and an empty result is
 * replaced by a single None entry, so the returned array has at least one element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.FindProvider;
namespace App.Claims
{
	internal sealed class ProviderAgreementListConverter : JsonConverter
	{
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			List<ProviderAgreement> agreements = new List<ProviderAgreement>();
			// A JSON null gives null here and an empty array gives no codes; both end in the None
			// fallback.
			string[] codes = serializer.Deserialize<string[]>(reader);
			if (codes != null && codes.Any())
			{
				IEnumerable<ProviderAgreement> parsed = ParseAgreements(codes);
				if (parsed != null && parsed.Any())
				{
					// ParseAgreements returns a lazy query, so the Any check above runs only until
					// the first recognised code; input order is kept and duplicates are not
					// removed.
					agreements.AddRange(ParseAgreements(codes));
				}
			}
			if (!agreements.Any())
			{
				// For example, a null element and one unmatched code both parse to null and are
				// filtered out, leaving the list empty, so the result is a one-element array
				// holding None.
				agreements.Add(ProviderAgreement.None);
			}
			return agreements.ToArray();
		}
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Throwing keeps the converter read-only: serializing a property that uses it fails.
			throw new NotSupportedException();
		}
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(string);
		}
		private IEnumerable<ProviderAgreement> ParseAgreements(string[] codes)
		{
			if (codes == null || !codes.Any())
			{
				return Array.Empty<ProviderAgreement>();
			}
			return codes.Select(ParseAgreement).Where(agreement => agreement.HasValue)
				.Select(agreement => agreement.Value);
		}
		private ProviderAgreement? ParseAgreement(string value)
		{
			// Codes are uppercased before comparison, unlike in the claim converters, so only
			// all-uppercase lookup strings can match.
			string code = value?.ToUpperInvariant();
			if (code == null)
			{
				return null;
			}
			if (code == ResourceStrings.GetString(48058) || code == ResourceStrings.GetString(47869))
			{
				return ProviderAgreement.MembersFirst;
			}
			if (code == ResourceStrings.GetString(82986))
			{
				return ProviderAgreement.MembersFirstPlatinum;
			}
			if (code == ResourceStrings.GetString(82985))
			{
				return ProviderAgreement.Partners;
			}
			if (code == ResourceStrings.GetString(82988))
			{
				return ProviderAgreement.BravavelOwnedOpticalProvider;
			}
			if (code == ResourceStrings.GetString(82995))
			{
				return ProviderAgreement.MembersFirstUltimate;
			}
			if (code == ResourceStrings.GetString(48009))
			{
				return ProviderAgreement.Network;
			}
			if (code == ResourceStrings.GetString(48048))
			{
				return ProviderAgreement.FixedFee;
			}
			// Returning null rather than None lets ParseAgreements drop unknown codes instead of
			// keeping a None for each one.
			return null;
		}
	}
}
