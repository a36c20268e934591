namespace App.Claims
{
    using global::Newtonsoft.Json;

    /// <summary>
    /// UpdateAddressResponse for deserialisation only
    /// </summary>
    public sealed class OptionPair
    {
        /// <summary>
        /// Gets or sets the standard address
        /// </summary>
        [JsonProperty("standard")]
        public AddressDetails Standard
        {
            // The standard and alternate options are deserialized into different types, so code
            // comparing or swapping them cannot treat them as one shape.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the alternate address
        /// </summary>
        [JsonProperty("alternate")]
        public Address3 Alternate
        {
            get;
            set;
        }
    }
}
