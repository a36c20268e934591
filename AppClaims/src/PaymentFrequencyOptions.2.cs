/*
 * Maps a JSON object with membershipId and paymentFrequencies keys onto two plain get/set
 * properties that do no checks.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentFrequencyOptions
    {
        private long? membershipId;
        /// <summary>
        /// The setter stores the caller's array reference as is, so later changes to that array
        /// show through PaymentFrequencies; it can be null.
        /// </summary>
        private Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType[] paymentFrequencies;

        /// <summary>
        /// Gets or sets membershipId.
        /// </summary>
        [JsonProperty(PropertyName = "membershipId")]
        public long? MembershipId { get => membershipId; set => membershipId = value; }

        /// <summary>
        /// Gets or sets paymentFrequencies.
        /// </summary>
        [JsonProperty(PropertyName = "paymentFrequencies")]
        public Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment.PaymentFrequencyType[] PaymentFrequencies { get => paymentFrequencies; set => paymentFrequencies = value; }
    }
}
