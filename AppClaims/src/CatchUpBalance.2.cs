using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Amount and AdjustedBalance are strings as sent by the service, so any arithmetic needs
    /// parsing first, and either may be null.
    /// </summary>
    public sealed class CatchUpBalance
    {
        private string amount;
        private string adjustedBalance;
        private int catchUpDays;

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        [JsonProperty("amount")]
        public string Amount { get => amount; set => amount = value; }

        /// <summary>
        /// Gets or sets the amended balance.
        /// </summary>
        [JsonProperty("adjustedBalance")]
        public string AdjustedBalance { get => adjustedBalance; set => adjustedBalance = value; }

        /// <summary>
        /// Gets or sets the catch-up payment in days.
        /// </summary>
        [JsonProperty("catchUpDays")]
        public int CatchUpDays { get => catchUpDays; set => catchUpDays = value; }
    }
}
