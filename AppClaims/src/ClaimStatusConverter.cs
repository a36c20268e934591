/*
 * Converts claim status text in JSON to Status values and back, for Newtonsoft.Json. Reading
 * lowercases the token and matches seven phrases, with anything else or null giving Unknown.
 * Writing emits display text, which for two statuses carries a "Finalised" suffix that reading
 * does not accept.
 */
namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Newtonsoft.Json;

    internal sealed class ClaimStatusConverter : JsonConverter
    {
        /// <summary>
        /// Reports support only when the target type is System.String.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Lowercasing makes the match case-insensitive, so "Receipts Requested" and "RECEIPTS
            // REQUESTED" both give ReceiptsRequested. A null token yields Unknown.
            var value = ((string)reader.Value)?.ToLowerInvariant();

            return value switch
            {
                "submitted" => Status.Submitted,
                "receipts requested" => Status.ReceiptsRequested,
                "paid" => Status.Paid,
                "rejected" => Status.Rejected,
                "referred for manual assessment" => Status.ReferredForManualAssessment,
                "receipts received" => Status.ReceiptsReceived,
                "processed" => Status.Processed,
                _ => Status.Unknown,
            };
        }

        /// <summary>
        /// Text written here does not always read back to the same value: "Rejected Finalised" and
        /// "Processed Finalised" read as Unknown.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value must be a Status, or the cast throws.
            var status = (Status)value;
            switch (status)
            {
                case Status.Submitted:
                    writer.WriteValue("Submitted");
                    break;
                case Status.ReceiptsRequested:
                    writer.WriteValue("Receipts Requested");
                    break;
                case Status.Paid:
                    writer.WriteValue("Paid");
                    break;
                case Status.Rejected:
                    writer.WriteValue("Rejected Finalised");
                    break;
                case Status.ReferredForManualAssessment:
                    writer.WriteValue("Referred For Manual Assessment");
                    break;
                case Status.ReceiptsReceived:
                    writer.WriteValue("Receipts Received");
                    break;
                case Status.Processed:
                    writer.WriteValue("Processed Finalised");
                    break;
                // Unknown, and any value not listed, writes a fixed placeholder. Its lowercased
                // form matches no arm in ReadJson, so it reads back as Unknown.
                default:
                    writer.WriteValue("UNREADABLE_STATUS");
                    break;
            }
        }
    }
}
