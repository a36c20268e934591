/*
 * Converts claim result status text in JSON to ClaimResultStatus values and back, for
 * Newtonsoft.Json. Reading lowercases the token and matches it against nine known phrases. Any
 * other text, and a null token, becomes Unknown. Writing emits title-cased forms of the same
 * phrases. Because reading ignores case, each value this converter writes reads back to the same
 * value.
 */
namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Newtonsoft.Json;

    internal sealed class ClaimResultStatusConverter : JsonConverter
    {
        /// <summary>
        /// Reports support only when the target type is System.String, not ClaimResultStatus.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token gives a null value here, which falls to the Unknown arm. A non-string
            // token, such as a number, makes the cast throw.
            var value = ((string)reader.Value)?.ToLowerInvariant();

            return value switch
            {
                "paid" => ClaimResultStatus.Paid,
                "action required" => ClaimResultStatus.ActionRequired,
                "no benefits payable" => ClaimResultStatus.NoBenefitsPayable,
                "assessment required" => ClaimResultStatus.AssessmentRequired,
                "processed" => ClaimResultStatus.Processed,
                "duplicate for benefit paid" => ClaimResultStatus.DuplicateForBenefitPaid,
                "duplicate for assessment required" => ClaimResultStatus.DuplicateForAssessmentRequired,
                "duplicate for receipt required" => ClaimResultStatus.DuplicateForReceiptRequired,
                "receipts received" => ClaimResultStatus.ReceiptsReceived,
                _ => ClaimResultStatus.Unknown,
            };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value must be a ClaimResultStatus, or the cast throws.
            switch ((ClaimResultStatus)value)
            {
                case ClaimResultStatus.Paid:
                    writer.WriteValue("Paid");
                    break;
                case ClaimResultStatus.ActionRequired:
                    writer.WriteValue("Action Required");
                    break;
                case ClaimResultStatus.NoBenefitsPayable:
                    writer.WriteValue("No Benefits Payable");
                    break;
                case ClaimResultStatus.AssessmentRequired:
                    writer.WriteValue("Assessment Required");
                    break;
                case ClaimResultStatus.Processed:
                    writer.WriteValue("Processed");
                    break;
                // Mixed case is fine on the way back: "Duplicate for Benefit Paid" lowercases to
                // "duplicate for benefit paid", which maps to DuplicateForBenefitPaid again.
                case ClaimResultStatus.DuplicateForBenefitPaid:
                    writer.WriteValue("Duplicate for Benefit Paid");
                    break;
                case ClaimResultStatus.DuplicateForAssessmentRequired:
                    writer.WriteValue("Duplicate for Assessment Required");
                    break;
                case ClaimResultStatus.DuplicateForReceiptRequired:
                    writer.WriteValue("Duplicate for Receipt Required");
                    break;
                case ClaimResultStatus.ReceiptsReceived:
                    writer.WriteValue("Receipts Received");
                    break;
                // Unknown, and any value not listed, writes "Unknown", which ReadJson maps back to
                // Unknown through its fallback arm.
                default:
                    writer.WriteValue("Unknown");
                    break;
            }
        }
    }
}
