namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Suggestion class used for holding searched suggestion
    /// </summary>
    public sealed class AutoCompleteSuggestion
    {
        /// <summary>
        /// Gets or sets the suggestion.
        /// </summary>
        /// <value>The suggestion.</value>
        [JsonProperty("Term")]
        public string Suggestion { get; set; }
    }
}
