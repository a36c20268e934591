/*
 * Reads a JSON array of provider agreement code strings into a ProviderAgreement array for
 * Newtonsoft.Json. Known codes are mapped to enum values and unknown or null codes are dropped.
 * When nothing maps, the result is a single-element array holding None. Writing is not supported
 * and throws.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.FindProvider;
    using Newtonsoft.Json;

    internal sealed class ProviderAgreementArrayConverter : JsonConverter
    {
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var providerAgreements = new List<ProviderAgreement>();

            // A JSON null gives a null array here, which skips mapping and ends as [None].
            var items = serializer.Deserialize<string[]>(reader);
            if (items != null && items.Any())
            {
                var agreements = this.ConvertFromString(items);
                if (agreements != null && agreements.Any())
                {
                    providerAgreements.AddRange(this.ConvertFromString(items));
                }
            }

            // An empty result is never returned. A null array, an empty array, or one where no
            // code is recognised all produce [None].
            if (!providerAgreements.Any())
            {
                providerAgreements.Add(ProviderAgreement.None);
            }

            return providerAgreements.ToArray();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        /// <summary>
        /// Builds a lazy sequence: null codes map to null and unrecognised codes map to null, then
        /// the nulls are filtered out. For example, ["80", "99", null, "83"] gives MembersFirst,
        /// Network. Because the sequence is lazy, the mapping is re-run each time it is enumerated.
        /// </summary>
        private IEnumerable<ProviderAgreement> ConvertFromString(string[] codes)
        {
            if (codes == null || !codes.Any())
            {
                return new ProviderAgreement[0];
            }

            return codes
                .Select(code => code?.ToUpperInvariant() switch
                {
                    "80" => ProviderAgreement.MembersFirst,
                    "81" => ProviderAgreement.MembersFirstPlatinum,
                    "85" => ProviderAgreement.Partners,
                    "82" => ProviderAgreement.MembersFirstUltimate,
                    "83" => ProviderAgreement.Network,
                    "97" => ProviderAgreement.FixedFee,
                    "88" => ProviderAgreement.BravavelOwnedOpticalProvider,
                    _ => (ProviderAgreement?)(null),
                })
                .Where((agreement) => agreement.HasValue)
                .Select((agreement) => agreement.Value);
        }
    }
}
