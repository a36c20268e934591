/*
 * Holds a code with its type and description as read from JSON.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class ReferenceCode2
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Nullable, so a code without an end date reads as null.
        /// </summary>
        [JsonProperty("endDate")]
        public System.DateTime? EndDate { get; set; }
    }
}
