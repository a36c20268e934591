/*
 * Holds one error's code, message and type as read from JSON, all as plain strings.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class ErrorDetail2
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
