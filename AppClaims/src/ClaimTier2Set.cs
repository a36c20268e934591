/*
 * Wraps the array of tier-two entries read from the tier2s key.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class ClaimTier2Set
    {
        [JsonProperty("tier2s")]
        public ClaimTier2[] Tier2s { get; set; }
    }
}
