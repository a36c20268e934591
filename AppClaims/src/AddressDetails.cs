using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Info body for the AddressUpdate info.
    /// </summary>
    public sealed class AddressDetails
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddressDetails"/> class.
        /// </summary>
        public AddressDetails()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddressDetails"/> class
        /// as a copy of the given details.
        /// </summary>
        /// <param name="other">The details to copy.</param>
        public AddressDetails(AddressDetails other)
        {
            // Each address is cloned rather than shared, so editing the copy never changes the
            // original; a null address stays null through the null-conditional call.
            Postal = (Address3)other.Postal?.Clone();
            // The cast assumes Clone on Address3 returns an Address3; any other type would throw
            // an InvalidCastException here.
            Residential = (Address3)other.Residential?.Clone();
            // Copied as is, so the flag carries over even if the two cloned addresses differ.
            IsResidentialSameAsPostal = other.IsResidentialSameAsPostal;
        }

        /// <summary>
        /// Gets or sets postal type.
        /// </summary>
        [JsonProperty("postal")]
        public Address3 Postal { get; set; }

        /// <summary>
        /// Gets or sets residential type.
        /// </summary>
        [JsonProperty("residential")]
        public Address3 Residential { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the residential address
        /// is same as postal address.
        /// </summary>
        [JsonProperty("isResidentialSameAsPostal")]
        public bool IsResidentialSameAsPostal { get; set; }

        /// <summary>
        /// Creates a copy of these details.
        /// </summary>
        /// <returns>The copy.</returns>
        public object Clone()
        {
            // The returned object holds its own address clones, so callers can edit it without
            // touching these details.
            return new AddressDetails(this);
        }
    }
}
