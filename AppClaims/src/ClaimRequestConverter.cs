/*
 * Deserializes a queued claim from JSON in two passes. It reads the flow type first and turns the
 * request part into the concrete request class for that flow. It then fills the claim's other
 * properties from the same object. Item lists on the rebuilt request are emptied. Writing is not
 * supported, and CanConvert accepts any type.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App.Claims
{
    /// <summary>
    /// Reads queued claims with the claim request type that matches their flow.
    /// </summary>
    internal sealed class ClaimRequestConverter : JsonConverter
    {
        /// <inheritdoc />
        public override bool CanWrite => false;

        /// <inheritdoc />
        public override bool CanRead => true;

        /// <inheritdoc />
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // An empty claim is returned for a JSON null, and also when the flow type or the
            // request property is absent.
            var queuedClaim = new QueuedClaim2.QueuedClaim();
            if (reader.TokenType == JsonToken.Null)
            {
                return queuedClaim;
            }

            JObject jsonObject = JObject.Load(reader);
            // Both property names come from resource strings. The flow token is turned into the
            // enum and stays null when the property is missing.
            JToken flowTypeToken = jsonObject[ResourceStrings.GetString(39830)];
            ClaimFlowType? flowType = flowTypeToken == null
                ? null
                : flowTypeToken.ToObject<ClaimFlowType>();
            JToken requestToken = jsonObject[ResourceStrings.GetString(42007)];

            // On this early return the claim's remaining properties are not populated either.
            if (!flowType.HasValue || requestToken == null)
            {
                return queuedClaim;
            }

            // A flow value with no case here leaves the request unset, but the other properties
            // are still populated.
            switch (flowType.Value)
            {
                case ClaimFlowType.RetailStandard:
                case ClaimFlowType.RetailDental:
                case ClaimFlowType.Pharmacy:
                    var retailWithReceipts = requestToken.ToObject<RetailClaimRequestWithReceipts>();
                    // Treatment items read from JSON are cleared, so the request starts with no
                    // items. The null check covers a missing list.
                    retailWithReceipts.TreatmentItems?.Clear();
                    queuedClaim.BaseClaimRequest = retailWithReceipts;
                    break;
                case ClaimFlowType.RetailOrthodontic:
                    var instalment = requestToken.ToObject<InstalmentClaimRequest>();
                    instalment.TreatmentItems?.Clear();
                    queuedClaim.BaseClaimRequest = instalment;
                    break;
                case ClaimFlowType.RetailNoReceipts:
                    var retail = requestToken.ToObject<RetailClaimRequest>();
                    retail.TreatmentItems?.Clear();
                    queuedClaim.BaseClaimRequest = retail;
                    break;
                case ClaimFlowType.OshcMedicalProvider:
                    var medical = requestToken.ToObject<MedicalDoctorClaimRequest>();
                    medical.TreatmentItems?.Clear();
                    queuedClaim.BaseClaimRequest = medical;
                    break;
                // This flow's request is kept as read, and no list is cleared.
                case ClaimFlowType.OshcOther:
                    queuedClaim.BaseClaimRequest = requestToken.ToObject<OshcClaimRequest>();
                    break;
                case ClaimFlowType.Generic:
                    var generic = requestToken.ToObject<GenericClaimRequest>();
                    generic.AnswersSections?.Clear();
                    queuedClaim.BaseClaimRequest = generic;
                    break;
            }

            // The object was already loaded into a JObject, so this second pass needs a fresh
            // reader over it.
            serializer.Populate(jsonObject.CreateReader(), queuedClaim);
            return queuedClaim;
        }

        /// <inheritdoc />
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override bool CanConvert(Type objectType)
        {
            return true;
        }
    }
}
