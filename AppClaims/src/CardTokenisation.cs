/*
 * Carries one card tokenisation record as JSON. Each camelCase key maps to a property through
 * Newtonsoft's JsonProperty attributes, and the class holds only data, with no behaviour.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class CardTokenisation
    {
        [JsonProperty("tokenisationRefId")]
        public string TokenisationRefId { get; set; }

        /// <summary>
        /// When this key is absent, the property keeps default(DateTime), which is
        /// DateTime.MinValue, because the type is not nullable.
        /// </summary>
        [JsonProperty("tokenisationDate")]
        public DateTime TokenisationDate { get; set; }

        [JsonProperty("membershipId")]
        public long MembershipId { get; set; }

        [JsonProperty("membershipPaymentCardId")]
        public long MembershipPaymentCardId { get; set; }

        [JsonProperty("externalRefId")]
        public string ExternalRefId { get; set; }

        /// <summary>
        /// All response fields are plain strings, so the code, result and card type are stored
        /// without any parsing.
        /// </summary>
        [JsonProperty("responseToken")]
        public string ResponseToken { get; set; }

        [JsonProperty("responseMaskedCardNumber")]
        public string ResponseMaskedCardNumber { get; set; }

        [JsonProperty("responseCode")]
        public string ResponseCode { get; set; }

        [JsonProperty("responseResult")]
        public string ResponseResult { get; set; }

        [JsonProperty("responseCardType")]
        public string ResponseCardType { get; set; }
    }
}
