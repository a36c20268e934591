/*
 * Reads an error body keyed error, message or error_description; any key the payload lacks stays
 * null.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    internal sealed class ErrorResponse2
    {
        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "error_description")]
        public string ErrorDescription { get; set; }
    }
}
