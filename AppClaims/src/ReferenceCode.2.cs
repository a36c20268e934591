namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Reference code.
    /// </summary>
    internal sealed class ReferenceCode
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the short description.
        /// </summary>
        [JsonProperty("shortDescription")]
        public string ShortDescription { get; set; }

        /// <summary>
        /// Gets or sets the long description.
        /// </summary>
        [JsonProperty("longDescription")]
        public string LongDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the code is active or not.
        /// </summary>
        [JsonProperty("isActive")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the code is available externally or not.
        /// </summary>
        [JsonProperty("isExternallyAvailable")]
        public bool IsExternallyAvailable { get; set; }
    }
}
