/*
 * One item entry with number and description strings and a popularity flag, mapped through
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class PopularItem
{
    [JsonProperty("itemNumber")]
    public string ItemNumber { get; set; }

    [JsonProperty("itemDescription")]
    public string ItemDescription { get; set; }

    [JsonProperty("isPopular")]
    public bool IsPopular { get; set; }
}
