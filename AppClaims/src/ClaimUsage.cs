/*
 * Holds a usage amount as a double together with its unit string.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class ClaimUsage
    {
        [JsonProperty("unit")]
        public string Unit { get; set; }

        [JsonProperty("value")]
        public double Value { get; set; }
    }
}
