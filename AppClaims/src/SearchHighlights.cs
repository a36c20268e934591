namespace App.Claims
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Highlight Model class
    /// </summary>
    public sealed class SearchHighlights
    {
        /// <summary>
        /// Gets or sets the highlight.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty("Name")]
        public List<string> Highlights { get; set; }
    }
}
