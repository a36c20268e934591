/*
 * Request body for a one-off payment; Newtonsoft.Json writes each property under the name in its
 * JsonProperty attribute, such as cogid and paymentDetails.
 */
using System;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.MakeAPayment
{
    public sealed class PaymentTransactionOneOffRequest
    {
        /// <summary>
        /// Non-nullable, so an unset Cogid is sent as 0, while the nullable IndividualId is written
        /// as null under default settings.
        /// </summary>
        [JsonProperty("cogid")]
        public long Cogid { get; set; }

        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("paymentAmountBasic")]
        public decimal PaymentAmountBasic { get; set; }

        [JsonProperty("paymentAmountExtras")]
        public decimal PaymentAmountExtras { get; set; }

        [JsonProperty("paymentAmountHospital")]
        public decimal PaymentAmountHospital { get; set; }

        [JsonProperty("paymentFrequencyType")]
        public PaymentFrequencyType PaymentFrequencyType { get; set; }

        /// <summary>
        /// Unset dates serialise as DateTime.MinValue.
        /// </summary>
        [JsonProperty("effectiveMonth")]
        public DateTime EffectiveMonth { get; set; }

        [JsonProperty("desiredPaymentDebitDate")]
        public DateTime DesiredPaymentDebitDate { get; set; }

        [JsonProperty("paymentDetails")]
        public PaymentDetails PaymentDetails { get; set; }
    }
}
