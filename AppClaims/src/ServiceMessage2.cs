using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// A service message.
    /// </summary>
    public sealed class ServiceMessage2
    {
        /// <summary>
        /// Gets or sets the type of the message.
        /// </summary>
        [JsonProperty("messageType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public ServiceMessageType? MessageType { get; set; }

        /// <summary>
        /// Gets or sets the date that the message should come into effect.
        /// </summary>
        [JsonProperty("date")]
        public DateTime? EffectiveDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it's a lifetime message.
        /// </summary>
        [JsonProperty("isLifetimeLimit")]
        public bool IsLifetimeLimit { get; set; }

        /// <summary>
        /// Gets or sets the limit type of the message.
        /// </summary>
        [JsonProperty("limitType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public ServiceLimitType? LimitType { get; set; }

        /// <summary>
        /// Gets or sets the service limit type of the message.
        /// </summary>
        [JsonProperty("innerLimitType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public ServiceInnerLimitType? InnerLimitType { get; set; }

        [JsonProperty("excludedAmount")]
        public decimal? ExcludedAmount { get; set; }

        /// <summary>
        /// Gets or sets the unit type of the message.
        /// </summary>
        [JsonProperty("unitType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public UnitType? UnitType { get; set; }
    }
}
