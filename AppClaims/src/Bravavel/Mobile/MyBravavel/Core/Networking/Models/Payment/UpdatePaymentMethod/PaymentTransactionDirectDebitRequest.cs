/*
 * Direct debit request body: it carries the one-off request's fields plus a payment option and an
 * escalation flag, but uses different JSON names for frequency (paymentFrequency) and debit date
 * (desiredDebitDate).
 */
using System;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethod
{
    public sealed class PaymentTransactionDirectDebitRequest
    {
        /// <summary>
        /// Cogid and the three amounts are non-nullable, so they go out as 0 when unset.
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

        [JsonProperty("paymentOption")]
        public PaymentOption PaymentOption { get; set; }

        [JsonProperty("paymentFrequency")]
        public PaymentFrequencyType PaymentFrequency { get; set; }

        [JsonProperty("desiredDebitDate")]
        public DateTime DesiredDebitDate { get; set; }

        /// <summary>
        /// A plain bool, so it is always sent, as false when unset.
        /// </summary>
        [JsonProperty("directDebitEscalationOption")]
        public bool DirectDebitEscalationOption { get; set; }

        [JsonProperty("paymentDetails")]
        public PaymentDetails PaymentDetails { get; set; }

        [JsonProperty("effectiveMonth")]
        public DateTime EffectiveMonth { get; set; }
    }
}
