namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    using System.Collections.Generic;
    using App.Claims;
    using Newtonsoft.Json;

    /// <summary>
    /// Retail claim request class.
    /// </summary>
    public class RetailClaimRequestWithReceipts : RetailClaimRequest
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [JsonProperty(PropertyName = "serviceCategory")]
        [JsonConverter(typeof(LenientStringEnumConverter))]
        public ClaimType? Type { get; set; }

        /// <summary>
        /// Gets or sets the posted files.
        /// </summary>
        [JsonIgnore]
        public IList<UploadItem> PostedFiles { get; set; }
    }
}
