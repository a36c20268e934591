/*
 * Groups claim questions under a section id and title; GenericClaimRequest holds these but leaves
 * them out of its JSON.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class GenericQuestionSection
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("questions")]
        public ClaimQuestion2[] Questions { get; set; }
    }
}
