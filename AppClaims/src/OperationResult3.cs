namespace App.Claims
{
    using global::Newtonsoft.Json;

    /// <summary>
    /// SetMailingFollowStatusResponse for deserialisation only
    /// </summary>
    public sealed class OperationResult3
    {
        /// <summary>
        /// Gets or sets a value indicating whether the network request is successful
        /// </summary>
        [JsonProperty("isSuccessful")]
        public bool IsSuccessful { get; set; }
    }
}
