using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Tealium payload custom values for mobile push notification.
    /// </summary>
    public sealed class PushPayload
    {
        /// <summary>
        /// Gets or sets the member hash.
        /// </summary>
        [JsonProperty("member_hash")]
        public string MemberHash { get; set; }

        /// <summary>
        /// Gets or sets the A/I tag to test A/I.
        /// </summary>
        [JsonProperty("ai_tag")]
        public string AiTag { get; set; }

        /// <summary>
        /// Gets or sets the correlation id.
        /// </summary>
        [JsonProperty("correlation_id")]
        public string CorrelationId { get; set; }

        /// <summary>
        /// Gets or sets the category tag.
        /// </summary>
        [JsonProperty("category_tag")]
        public string CategoryTag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether silent notification true or not.
        /// </summary>
        [JsonProperty("is_silent_notification")]
        public bool IsSilentNotification { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether targeted to the user or not.
        /// </summary>
        [JsonProperty("is_targeted_to_user")]
        public bool IsTargetedToUser { get; set; }

        /// <summary>
        /// Gets or sets redirect to the screen with Schema key.
        /// </summary>
        [JsonProperty("app_redirect_to_schema")]
        public string AppRedirectToSchema { get; set; }

        /// <summary>
        /// Gets or sets redirect to the screen with data key.
        /// </summary>
        [JsonProperty("app_redirect_to_data")]
        public string AppRedirectToData { get; set; }

        /// <summary>
        /// Gets or sets all additional application specific data. Data is an array of string or a json string.
        /// </summary>
        [JsonProperty("extra_data")]
        public string ExtraData { get; set; }
    }

    /// <summary>
    /// Tealium payload custom values for mobile push notification.
    /// </summary>
    public sealed class PushAlert
    {
        /// <summary>
        /// Gets or sets title.
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets subtitle.
        /// </summary>
        [JsonProperty("subtitle")]
        public string Subtitle { get; set; }

        /// <summary>
        /// Gets or sets body.
        /// </summary>
        [JsonProperty("body")]
        public string Body { get; set; }
    }

    /// <summary>
    /// PushEnvelope.
    /// </summary>
    internal sealed class PushEnvelope
    {
        /// <summary>
        /// Gets or sets NotificationContent.
        /// </summary>
        [JsonProperty("alert")]
        public PushAlert NotificationContent { get; set; }
    }
}
