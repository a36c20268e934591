namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
    using global::Newtonsoft.Json;

    /// <summary>
    /// Models for deserializing person contact methods response.
    /// </summary>
    public class ContactResponse
    {
        /// <summary>
        /// Gets or sets the contactId
        /// </summary>
        [JsonProperty("contactId")]
        public long? ContactId { get; set; }

        /// <summary>
        /// Gets or sets the status
        /// </summary>
        [JsonProperty("status")]
        public ContactResponseStatus Status { get; set; }

        /// <summary>
        /// Gets or sets list of validation results
        /// </summary>
        [JsonProperty("validationResults")]
        public string[] ValidationResults { get; set; }
    }
}
