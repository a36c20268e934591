/*
 * Parses search hits from a "value" array. Each item maps the score, Id, Name, ValidationCode and
 * the Name fragments nested under "@search.highlights".
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class SearchResultItem
    {
        [JsonProperty("@search.score")]
        public float Score { get; set; }

        /// <summary>
        /// The JSON key "Id" lands in ItemCode, not in a property named Id.
        /// </summary>
        [JsonProperty("Id")]
        public string ItemCode { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("@search.highlights")]
        public HighlightSet SearchHighlight { get; set; }

        [JsonProperty("ValidationCode")]
        public string ValidationCode { get; set; }
    }

    public sealed class HighlightSet
    {
        [JsonProperty("Name")]
        public List<string> Highlights { get; set; }
    }

    public sealed class SearchResultResponse : CollectionResponse<SearchResultItem>
    {
    }
}
