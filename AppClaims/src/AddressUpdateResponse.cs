using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Address Update response model.
    /// </summary>
    internal sealed class AddressUpdateResponse
    {
        /// <summary>
        /// Gets or sets updatedAddress.
        /// </summary>
        [JsonProperty("updatedAddress")]
        public Address3 UpdatedAddress { get; set; }

        /// <summary>
        /// Gets or sets offline confirmation.
        /// </summary>
        [JsonProperty("offlineConfirmation")]
        public string OfflineConfirmation { get; set; }
    }
}
