namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// LocalityModel class
    /// </summary>
    public sealed class NameSearchResult
    {
        /// <summary>
        /// Gets or sets the score.
        /// </summary>
        /// <value>The score.</value>
        [JsonProperty("@search.score")]
        public float Score { get; set; }

        /// <summary>
        /// Gets or sets the item code.
        /// </summary>
        /// <value>The item code.</value>
        [JsonProperty("Id")]
        public string ItemCode { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the search highlight.
        /// </summary>
        /// <value>The search highlight.</value>
        [JsonProperty("@search.highlights")]
        public SearchHighlights SearchHighlight { get; set; }

        /// <summary>
        /// Gets or sets the validation code.
        /// </summary>
        /// <value>The validation code.</value>
        [JsonProperty("ValidationCode")]
        public string ValidationCode { get; set; }
    }
}
