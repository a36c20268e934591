namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// A limit on a benefit tier, given as a value in a unit such as dollars, percent or visits.
    /// </summary>
    public sealed class ClaimLimit2
    {
        /// <summary>
        /// Gets or sets the unit. This will be one of $, %, HOUR, visit, unknown
        ///  values are unknown, % , $, visit, HOUR. Default value is unknown.
        /// </summary>
        [JsonProperty("unit")]
        public string Unit { get; set; }

        /// <summary>
        /// Gets or sets the type of limit. This will be one of unlimited, amount. Defaults to value unlimited.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the value as double.
        /// </summary>
        [JsonProperty("value")]
        public double Value { get; set; }

        /// <summary>
        /// When true the limit has no cap and Value carries no bound.
        /// </summary>
        [JsonProperty("unlimited")]
        public bool Unlimited { get; set; }
    }
}
