/*
 * Holds one claim question as read from JSON, with its text, summary, prerequisite, options and
 * validation rules; these questions are listed under a question section.
 */
namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Newtonsoft.Json;

    public sealed class ClaimQuestion2
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("question")]
        public string Question { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        /// <summary>
        /// Nullable, so a question may have no type; reading and writing the value go through
        /// NullableEnumConverter.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public GenericClaimQuestionType? Type { get; set; }

        [JsonProperty("preReq")]
        public string PreReq { get; set; }

        [JsonProperty("options")]
        public string Options { get; set; }

        [JsonProperty("validations")]
        public ValidationRule3[] Validations { get; set; }
    }
}
