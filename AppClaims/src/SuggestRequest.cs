/*
 * Builds the body of a suggestion query, serialized by Newtonsoft.Json under the attribute names.
 * Only the search term varies; the selected fields, the cap of 100 results, fuzzy matching and the
 * suggester name are fixed getters.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class SuggestRequest
    {
        private const string SelectAllFields = "*";
        private const string TermSuggesterName = "term-auto-complete";
        private readonly string searchTerm;

        /// <summary>
        /// Leaves the search term null.
        /// </summary>
        public SuggestRequest()
        {
        }

        public SuggestRequest(string searchTerm)
        {
            this.searchTerm = searchTerm;
        }

        [JsonProperty("search")]
        public string SearchTerm => searchTerm;

        [JsonProperty("select")]
        public string SelectField => StringTable3.Get(53829);

        [JsonProperty("top")]
        public int TopCount => 100;

        [JsonProperty("fuzzy")]
        public bool UseFuzzyLogic => true;

        [JsonProperty("suggesterName")]
        public string Suggester => StringTable3.Get(53851);
    }
}
