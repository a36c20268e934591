using System;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Membership notice details.
    /// </summary>
    public sealed class MembershipNotice
    {
        /// <summary>
        /// Gets or Sets Reference Identifier.
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or Sets Title.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or Sets Message.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or Sets Action Text.
        /// </summary>
        [JsonProperty("actionText")]
        public string ActionText { get; set; }

        /// <summary>
        /// Gets or Sets Action.
        /// </summary>
        [JsonProperty("action")]
        public string Action { get; set; }

        /// <summary>
        /// Gets or Sets Show Information Icon.
        /// </summary>
        [JsonProperty("showInfoIcon")]
        public bool ShowInfoIcon { get; set; }

        /// <summary>
        /// Gets or Sets IsUpdateOnly.
        /// </summary>
        [JsonProperty("isUpdateOnly")]
        public bool IsUpdateOnly { get; set; }

        /// <summary>
        /// Gets or sets Start Date.
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Gets or sets End Date.
        /// </summary>
        [JsonProperty("endDate")]
        public DateTime? EndDate { get; set; }
    }
}
