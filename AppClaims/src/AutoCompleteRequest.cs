namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Adds data to the serach request.
    /// </summary>
    public sealed class AutoCompleteRequest
    {
        /// <summary>
        /// The fields selected for the search.
        /// </summary>
        private const string SearchParameters = "*";

        /// <summary>
        /// The name of the suggester.
        /// </summary>
        private const string SuggesterName = "term-auto-complete";

        /// <summary>
        /// The search term string 
        /// </summary>
        private readonly string searchTerm;

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoCompleteRequest"/> class.
        /// </summary>
        public AutoCompleteRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AutoCompleteRequest"/> class.
        /// </summary>
        /// <param name="searchTerm">The search term</param>
        public AutoCompleteRequest(string searchTerm)
        {
            // Sent unchanged as the search field, unlike the name search request, which appends a
            // wildcard; a null term serialises as null since no default is applied.
            this.searchTerm = searchTerm;
        }

        /// <summary>
        /// Gets the search term.
        /// </summary>
        /// <value>The term.</value>
        [JsonProperty("search")]
        public string SearchTerm => this.searchTerm;

        /// <summary>
        /// Gets the search property.
        /// </summary>
        /// <value>The search property.</value>
        [JsonProperty("select")]
        public string SelectField => SearchParameters;

        /// <summary>
        /// Gets the top count of the search result.
        /// </summary>
        /// <value>The top count.</value>
        [JsonProperty("top")]
        public int TopCount => 100;

        /// <summary>
        /// Gets a value indicating whether fuzzy search should be used.
        /// </summary>
        /// <value><c>true</c> if fuzzy search should be used; otherwise, <c>false</c>.</value>
        [JsonProperty("fuzzy")]
        public bool UseFuzzyLogic => true;

        /// <summary>
        /// Gets the name of the suggester.
        /// </summary>
        /// <value>The suggester name.</value>
        [JsonProperty("suggesterName")]
        public string Suggester => SuggesterName;
    }
}
