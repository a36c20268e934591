/*
 * Request body with an optional individual id, an effective month, the three amount parts and a
 * due date; unlike the other payment requests it has no cogid, frequency or payment details.
 */
using System;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.UpdatePaymentMethodFrequency
{
    public sealed class PaymentTransactionRequest
    {
        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("effectiveMonth")]
        public DateTime EffectiveMonth { get; set; }

        [JsonProperty("paymentAmountBasic")]
        public decimal PaymentAmountBasic { get; set; }

        [JsonProperty("paymentAmountExtras")]
        public decimal PaymentAmountExtras { get; set; }

        [JsonProperty("paymentAmountHospital")]
        public decimal PaymentAmountHospital { get; set; }

        [JsonProperty("paymentDueDate")]
        public DateTime PaymentDueDate { get; set; }
    }
}
