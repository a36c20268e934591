/*
 * A validation rule from JSON: its rule type, read through NullableEnumConverter into a nullable
 * enum, plus the error message text and a regex pattern string.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ValidationRule3
    {
        [JsonProperty("type")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public GenericQuestionValidationRuleType? RuleType { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("regex")]
        public string Regex { get; set; }
    }
}
