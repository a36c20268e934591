namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// LocalitySearch class which is used as request model in request for searching locality
    /// </summary>
    public sealed class NameSearchRequest
    {
        /// <summary>
        /// The full property name.
        /// </summary>
        private const string FullPropertyName = "full";

        /// <summary>
        /// The property name for sort field
        /// </summary>
        private const string PropertyName = "Name";

        /// <summary>
        /// The HTML start tag
        /// </summary>
        private const string DivStartTag = "<strong>";

        /// <summary>
        /// The HTML end tag
        /// </summary>
        private const string DivEndTag = "</strong>";

        /// <summary>
        /// The search term string 
        /// </summary>
        private readonly string searchTerm;

        /// <summary>
        /// Initializes a new instance of the class LocalitySearch
        /// </summary>
        public NameSearchRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NameSearchRequest"/> class.
        /// </summary>
        /// <param name="search">The search term</param>
        public NameSearchRequest(string search)
        {
            // The term is kept raw; the wildcard suffix is added only when Search is read, so
            // SearchTerm stays the user's input.
            this.searchTerm = search;
        }

        /// <summary>
        /// Gets the search term.
        /// </summary>
        /// <value>The term.</value>
        [JsonIgnore]
        public string SearchTerm
        {
            // Ignored for JSON so the raw term is not sent alongside the wildcard form in Search.
            get { return this.searchTerm; }
        }

        /// <summary>
        /// Gets the search property.
        /// </summary>
        /// <value>The search property.</value>
        [JsonProperty("search")]
        public string Search => this.searchTerm + "*";

        /// <summary>
        /// Gets the query type.
        /// </summary>
        /// <value>The query type.</value>
        [JsonProperty("queryType")]
        public string QueryType => "simple";
        
        /// <summary>
        /// Gets the top count of the search result.
        /// </summary>
        /// <value>The top count.</value>
        [JsonProperty("top")]
        public int TopCount => 1000;

        /// <summary>
        /// Gets the highlight pre tag of the search result.
        /// </summary>
        /// <value>The highlight pre tag.</value>
        [JsonProperty("highlightPreTag")]
        public string HighlightPreTag => DivStartTag;

        /// <summary>
        /// Gets the highlight post tag of the search result.
        /// </summary>
        /// <value>The highlight post tag.</value>
        [JsonProperty("highlightPostTag")]
        public string HighlightPostTag => DivEndTag;

        /// <summary>
        /// Gets the highlight.
        /// </summary>
        /// <value>The highlight.</value>
        [JsonProperty("highlight")]
        public string HighlightField => PropertyName;
    }
}
