/*
 * Holds suggestion query results: each item maps the JSON "Term" property onto Suggestion, and
 * SuggestionResponse binds the generic collection response to that item type.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class SuggestionItem
    {
        private string suggestion;

        [JsonProperty("Term")]
        public string Suggestion
        {
            get
            {
                return suggestion;
            }
            set
            {
                suggestion = value;
            }
        }
    }

    public sealed class SuggestionResponse : CollectionResponse<SuggestionItem>
    {
        public SuggestionResponse()
        {
        }
    }
}
