using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// The catch up balance.
    /// </summary>
    public sealed class CatchUpBalance
    {
        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        [JsonProperty("amount")]
        public string Amount { get; set; }

        /// <summary>
        /// Gets or sets the adjusted balance.
        /// </summary>
        [JsonProperty("adjustedBalance")]
        public string AdjustedBalance { get; set; }

        /// <summary>
        /// Gets or sets the catch up days.
        /// </summary>
        [JsonProperty("catchUpDays")]
        public int CatchUpDays { get; set; }
    }
}
