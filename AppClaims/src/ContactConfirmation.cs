namespace App.Claims
{
    using global::Newtonsoft.Json;

    /// <summary>
    /// Error class for SetMailingFollow endpooint
    /// </summary>
    public sealed class ContactConfirmation : ContactResponse
    {
        /// <summary>
        /// Gets or sets the offline confirmation
        /// </summary>
        [JsonProperty(PropertyName = "offlineConfirmation")]
        public string OfflineConfirmation { get; set; }
    }
}
