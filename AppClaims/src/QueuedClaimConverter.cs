/*
 * Rebuilds a queued claim from JSON. It reads a flow-type value and a request object from the
 * JSON, uses the flow type to pick the concrete request class to deserialize, and empties that
 * request's item or answer lists. It then fills the other QueuedClaim members from the same JSON.
 * Writing is switched off, so serializing falls back to Newtonsoft's default handling.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;

namespace App.Claims
{
    internal sealed class QueuedClaimConverter : global::Newtonsoft.Json.JsonConverter
    {
        /// <summary>
        /// Because this returns false, Newtonsoft never calls WriteJson and serializes the value
        /// with its default contract instead.
        /// </summary>
        public override global::System.Boolean CanWrite
        {
            get { return false; }
        }

        public override global::System.Boolean CanRead
        {
            get { return true; }
        }

        public override global::System.Object ReadJson(
            global::Newtonsoft.Json.JsonReader reader, 
            global::System.Type objectType, 
            global::System.Object existingValue, 
            global::Newtonsoft.Json.JsonSerializer serializer)
        {
            var result = new global::App.Claims.ClaimQueue.QueuedClaim();
            // A JSON null gives an empty QueuedClaim instead of null, so callers always receive an
            // instance.
            if (reader.TokenType == global::Newtonsoft.Json.JsonToken.Null)
            {
                return result;
            }

            // JObject.Load consumes the reader's object, so every later read goes through
            // jsonObject.
            var jsonObject = global::Newtonsoft.Json.Linq.JObject.Load(reader);
            var claimFlowTypeJsonValue = jsonObject[StringTable3.Get(63823)];
            // ToObject here and in the switch uses a default serializer, so settings on the
            // incoming serializer do not apply to these values.
            ClaimFlowType? claimFlowType = claimFlowTypeJsonValue == null ? null : claimFlowTypeJsonValue.ToObject<ClaimFlowType>();
            var claimRequestJsonValue = jsonObject[StringTable3.Get(63830)];
            // This early return also skips Populate below, so a missing flow type or request
            // leaves every QueuedClaim member at its default.
            if (claimFlowType == null || claimRequestJsonValue == null || claimRequestJsonValue.Type == global::Newtonsoft.Json.Linq.JTokenType.Null)
            {
                return result;
            }

            switch (claimFlowType.Value)
            {
                case ClaimFlowType.RetailStandard:
                case ClaimFlowType.RetailDental:
                case ClaimFlowType.Pharmacy:
                    var prescriptionClaim = claimRequestJsonValue.ToObject<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequestWithReceipts>();
                    // The null-conditional call skips a null list, so restored requests keep a
                    // null list or get an empty one.
                    prescriptionClaim.TreatmentItems?.Clear();
                    result.BaseClaimRequest = prescriptionClaim;
                    break;

                case ClaimFlowType.RetailOrthodontic:
                    var orthodontistPrescriptionClaim = claimRequestJsonValue.ToObject<global::App.Claims.UpfrontPaymentClaimRequest>();
                    orthodontistPrescriptionClaim.TreatmentItems?.Clear();
                    result.BaseClaimRequest = orthodontistPrescriptionClaim;
                    break;

                case ClaimFlowType.RetailNoReceipts:
                    var retailClaimRequest = claimRequestJsonValue.ToObject<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.RetailClaimRequest>();
                    retailClaimRequest.TreatmentItems?.Clear();
                    result.BaseClaimRequest = retailClaimRequest;
                    break;

                case ClaimFlowType.OshcMedicalProvider:
                    var medicalDocClaim = claimRequestJsonValue.ToObject<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.MedicalDoctorClaimRequest>();
                    medicalDocClaim.TreatmentItems?.Clear();
                    result.BaseClaimRequest = medicalDocClaim;
                    break;

                // Unlike the other cases, this request type has no list cleared.
                case ClaimFlowType.OshcOther:
                    var invoiceClaim = claimRequestJsonValue.ToObject<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc.OshcClaimRequest>();
                    result.BaseClaimRequest = invoiceClaim;
                    break;

                case ClaimFlowType.Generic:
                    var genericClaimRequest = claimRequestJsonValue.ToObject<global::Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.GenericClaimRequest>();
                    genericClaimRequest.AnswersSections?.Clear();
                    result.BaseClaimRequest = genericClaimRequest;
                    break;

                // Unknown flow types leave BaseClaimRequest unset, but the remaining members are
                // still populated.
                default:
                    break;
            }

            // CreateReader gives a fresh reader over the already loaded object, because the
            // original reader has moved past it.
            serializer.Populate(jsonObject.CreateReader(), result);
            return result;
        }

        public override void WriteJson(
            global::Newtonsoft.Json.JsonWriter writer, 
            global::System.Object value, 
            global::Newtonsoft.Json.JsonSerializer serializer)
        {
            throw new global::System.NotSupportedException();
        }

        /// <summary>
        /// Returns true for every type, so the converter applies to whatever member or type it is
        /// attached to.
        /// </summary>
        public override global::System.Boolean CanConvert(global::System.Type objectType)
        {
            return true;
        }
    }
}
