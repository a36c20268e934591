namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Model for server response of Metadata.
    /// </summary>
    internal sealed class ReferenceCode
    {
        /// <summary>
        /// Gets or sets the id of the document type
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the document type code.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the document type short description.
        /// </summary>
        [JsonProperty("shortDescription")]
        public string ShortDescription { get; set; }

        /// <summary>
        /// Gets or sets the document type long description.
        /// </summary>
        [JsonProperty("longDescription")]
        public string LongDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is accessable to certain list of organizations, organisation decides whether end user can access it.
        /// External term defines organisation.
        /// </summary>
        [JsonProperty("isExternallyAvailable")]
        public bool IsExternallyAvailable { get; set; }
    }
}
