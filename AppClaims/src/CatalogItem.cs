/*
 * Describes one catalogue entry for JSON binding; the item number is a string, so its text is kept
 * exactly as received.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class CatalogItem
    {
        [JsonProperty("itemNumber")]
        public string ItemNumber { get; set; }

        [JsonProperty("itemDescription")]
        public string ItemDescription { get; set; }

        [JsonProperty("isPopular")]
        public bool IsPopular { get; set; }
    }
}
