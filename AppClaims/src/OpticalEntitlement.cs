/*
 * Names an optical entitlement by name and code and links its EntitlementPeriod under the period
 * key.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class OpticalEntitlement
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("period")]
        public EntitlementPeriod Period { get; set; }
    }
}
