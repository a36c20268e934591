/*
 * Holds the amount and frequency for a recurring payment; both values are nullable.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class RecurringPaymentRequest
    {
        private decimal? amount;
        private PaymentFrequencyType? paymentFrequency;
        [JsonProperty(PropertyName = "amount")]
        public decimal? Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
            }
        }
        /// <summary>
        /// Written and read through NullableEnumConverter instead of the default enum handling. By
        /// contrast, the non-nullable frequency in ScheduledPaymentRequest has no converter.
        /// </summary>
        [JsonProperty(PropertyName = "paymentFrequency")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentFrequencyType? PaymentFrequency
        {
            get
            {
                return this.paymentFrequency;
            }
            set
            {
                this.paymentFrequency = value;
            }
        }
    }
}
