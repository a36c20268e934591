namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Object model of Tier one.
    /// </summary>
    public sealed class ClaimTier1
    {
        /// <summary>
        /// Gets or sets the code for a tier1.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the name of the Tier1.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the icon for the Tier1.
        /// </summary>
        [JsonProperty("icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Gets or sets the description for this Teir1 object.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether member has configured member first.
        /// </summary>
        [JsonProperty("hasMemberFirstOptions")]
        public bool HasMemberFirstOptions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is member first.
        /// </summary>
        [JsonProperty("isMemberFirst")]
        public bool IsMemberFirst { get; set; }

        /// <summary>
        /// Gets or sets the date time value denoting End of Waiting period.
        /// </summary>
        [JsonProperty("endOfWait")]
        public DateTime EndOfWait { get; set; }

        /// <summary>
        /// Gets or sets the allowable limit for the setting.
        /// </summary>
        [JsonProperty("limits")]
        public ClaimLimit2[] Limits { get; set; }

        /// <summary>
        /// Gets or sets the amount of service used for this Teir1.
        /// </summary>
        [JsonProperty("usage")]
        public ClaimUsage Usage { get; set; }
    }
}
