using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Request to Get PaymentFrequencies.
    /// </summary>
    public sealed class PaymentFrequencyOptions
    {
        /// <summary>
        /// Gets or sets the member id.
        /// </summary>
        [JsonProperty(PropertyName = "membershipId")]
        public long? MembershipId { get; set; }

        /// <summary>
        /// Gets or sets the PaymentFrequencies.
        /// </summary>
        [JsonProperty(PropertyName = "paymentFrequencies")]
        public PaymentFrequencyType[] PaymentFrequencies { get; set; }
    }
}
