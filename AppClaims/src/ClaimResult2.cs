/*
 * Holds the result code and message read from the resultCode and resultMessage JSON keys.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class ClaimResult2
    {
        [JsonProperty(PropertyName = "resultCode")]
        public string ResultCode { get; set; }

        [JsonProperty(PropertyName = "resultMessage")]
        public string ResultMessage { get; set; }
    }
}
