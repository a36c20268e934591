namespace App.Claims
{
    using global::Newtonsoft.Json;

    /// <summary>
    /// SetMailingFollowErrorResponse for deserialisation only
    /// </summary>
    public sealed class ContactConfirmations
    {
        /// <summary>
        /// Gets or sets the postal error
        /// </summary>
        [JsonProperty("postal")]
        public ContactConfirmation Postal
        {
            // Either side may be null when the response carries only one of "postal" or
            // "residential"; callers must check each before reading it.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the residential error
        /// </summary>
        [JsonProperty("residential")]
        public ContactConfirmation Residential
        {
            get;
            set;
        }
    }
}
