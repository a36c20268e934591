using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Request to Update Amount.
    /// </summary>
    public sealed partial class ScheduledPaymentAmount
    {
        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        [JsonProperty(PropertyName = "amount")]
        public decimal? Amount { get; set; }

        /// <summary>
        /// Gets or sets the PaymentFrequency.
        /// </summary>
        [JsonProperty(PropertyName = "paymentFrequency")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PaymentFrequencyType? PaymentFrequency { get; set; }
    }
}
