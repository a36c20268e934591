/*
 * Describes one service a member can pick within a ServiceSelection, with its selection state and
 * display order.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class SelectableService
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("serviceSelectionCode")]
        public string ServiceSelectionCode { get; set; }

        [JsonProperty("isSelected")]
        public bool IsSelected { get; set; }

        [JsonProperty("displayOrder")]
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Stays null when the JSON omits the key.
        /// </summary>
        [JsonProperty("claimGroupCodes")]
        public string[] ClaimGroupCodes { get; set; }
    }
}
