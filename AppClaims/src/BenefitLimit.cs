using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Order of Cover.
    /// </summary>
    public sealed class BenefitLimit
    {
        /// <summary>
        /// Gets or sets a value indicating whether Gets or sets waitingPeriod
        /// is applicable for medicare.
        /// </summary>
        [JsonProperty("waitingPeriodIndicator")]
        public bool WaitingPeriodIndicator { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Gets or sets bonus
        /// is applicable for medicare.
        /// </summary>
        [JsonProperty("bonusType")]
        [JsonConverter(
            typeof(NullableEnumConverter))]
        public BonusType? BonusType { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether Gets or sets the bonus
        /// amount applicable for medicare.
        /// </summary>
        [JsonProperty("bonusAmount")]
        public decimal? BonusAmount { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether Gets or sets the
        /// loyalty year applicable for medicare benefits.
        /// </summary>
        [JsonProperty("loyaltyYear")]
        public int? LoyaltyYear { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether Gets or sets the financial
        /// year amount used.
        /// </summary>
        [JsonProperty("amountUsed")]
        public decimal? AmountUsed { get; set; }

        /// <summary>
        /// Gets or sets amount remaining.
        /// </summary>
        [JsonProperty("amountRemaining")]
        public decimal? AmountRemaining { get; set; }

        /// <summary>
        /// Gets or sets Feature Policy Number.
        /// </summary>
        [JsonProperty("featurePolicy")]
        public string FeaturePolicy { get; set; }

        /// <summary>
        /// Gets or sets the order of cover id.
        /// </summary>
        [JsonProperty("id")]
        public long? Id { get; set; }

        /// <summary>
        /// Gets or sets the order of cover name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the order of cover description.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
