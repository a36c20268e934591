/*
 * Pairs a payment's receipt with an optional new paid-to date and serves as the entity of
 * PaymentStatusResponse.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentStatusEntity
    {
        private PaymentReceipt paymentStatus;
        private System.Nullable<System.DateTime> newDatePaidTo;
        /// <summary>
        /// The JSON key status holds a whole PaymentReceipt object, not a status string.
        /// </summary>
        [JsonProperty("status")]
        public PaymentReceipt PaymentStatus
        {
            get
            {
                return this.paymentStatus;
            }
            set
            {
                this.paymentStatus = value;
            }
        }
        [JsonProperty("newDatePaidTo")]
        public System.Nullable<System.DateTime> NewDatePaidTo
        {
            get
            {
                return this.newDatePaidTo;
            }
            set
            {
                this.newDatePaidTo = value;
            }
        }
    }
}
