/*
 * Converts claim type text in JSON to ClaimType values and back, for Newtonsoft.Json. Reading
 * ignores case, so "EXTRAS" gives Extras. Null or unrecognised text gives Unknown, and writing
 * produces text that reads back to the same value.
 */
namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Newtonsoft.Json;

    internal sealed class ClaimTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token becomes null after the ?. call and falls to the Unknown arm.
            var value = ((string)reader.Value)?.ToLowerInvariant();

            return value switch
            {
                "medical" => ClaimType.Medical,
                "hospital" => ClaimType.Hospital,
                "extras" => ClaimType.Extras,
                _ => ClaimType.Unknown,
            };
        }

        /// <summary>
        /// The value must be a ClaimType, or the cast throws. Unknown and unlisted values write
        /// "Unknown".
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            switch ((ClaimType)value)
            {
                case ClaimType.Extras:
                    writer.WriteValue("Extras");
                    break;
                case ClaimType.Hospital:
                    writer.WriteValue("Hospital");
                    break;
                case ClaimType.Medical:
                    writer.WriteValue("Medical");
                    break;
                default:
                    writer.WriteValue("Unknown");
                    break;
            }
        }
    }
}
