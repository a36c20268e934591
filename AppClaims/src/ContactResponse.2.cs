namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
    using Newtonsoft.Json;

    /// <summary>
    /// Save contact response.
    /// </summary>
    public class ContactResponse
    {
        /// <summary>
        /// Gets or sets the contact id.
        /// </summary>
        [JsonProperty("contactId")]
        public long? ContactId { get; set; }

        /// <summary>
        /// Gets or sets the status of contact.
        /// </summary>
        [JsonProperty("status")]
        public ContactResponseStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the validation results.
        /// </summary>
        [JsonProperty("validationResults")]
        public string[] ValidationResults { get; set; }
    }
}
