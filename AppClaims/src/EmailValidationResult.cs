/*
 * Reads a two-flag email check; absent keys leave flags false.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    internal sealed class EmailValidationResult
    {
        [JsonProperty("isValid")]
        public bool IsValid { get; set; }

        [JsonProperty("hasEmail")]
        public bool HasEmail { get; set; }
    }
}
