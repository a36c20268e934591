/*
 * Wraps a single opt-out flag, which defaults to false when JSON omits it.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class MarketingPreference2
{
    [JsonProperty("marketingOptOut")]
    public bool MarketingOptOut { get; set; }
}
