namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Contact response with offline confirmation.
    /// </summary>
    public sealed class OfflineConfirmationDetails : ContactResponse
    {
        /// <summary>
        /// Gets or sets the offline confirmation.
        /// </summary>
        [JsonProperty(PropertyName = "offlineConfirmation")]
        public string OfflineConfirmation { get; set; }
    }
}
