using Bravavel.Mobile.MyBravavel.Core.Networking;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps
{
    /// <summary>
    /// Claim form submission response.
    /// </summary>
    internal sealed class ClaimItemMessage
    {
        /// <summary>
        /// Gets or sets the claiim item numbers.
        /// </summary>
        [JsonProperty(PropertyName = "ClaimItem")]
        public string[] ClaimItemNumbers { get; set; }

        /// <summary>
        /// Gets or sets a message.
        /// </summary>
        public string Message { get; set; }
    }
}
