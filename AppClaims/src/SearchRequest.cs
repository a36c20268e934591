/*
 * Request body for a search that uses the full query syntax. When serialized, it sends the term
 * with a trailing wildcard ("cardio" becomes "cardio*"), asks for up to 1000 hits and highlights
 * matches in Name with strong tags.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class SearchRequest
    {
        private const string FULL = "full";
        private const string Name = "Name";
        private const string StrongStartTag = "<strong>";
        private const string StrongEndTag = "</strong>";
        /// <summary>
        /// Set only by the one-argument constructor. The parameterless one leaves it null, and
        /// Search then serializes as just "*".
        /// </summary>
        private readonly string _searchTerm;

        public SearchRequest()
        {
        }

        public SearchRequest(string searchTerm) =>
            _searchTerm = searchTerm;

        [JsonIgnore]
        public string SearchTerm => _searchTerm;

        [JsonProperty("search")]
        public string Search => SearchTerm + "*";

        [JsonProperty("queryType")]
        public string QueryType => "full";

        [JsonProperty("top")]
        public int TopCount => 1000;

        [JsonProperty("highlightPreTag")]
        public string HighlightPreTag => "<strong>";

        [JsonProperty("highlightPostTag")]
        public string HighlightPostTag => "</strong>";

        [JsonProperty("highlight")]
        public string HighlightField => "Name";
    }
}
