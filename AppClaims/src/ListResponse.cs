namespace App.Claims
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Class to handle the search result.
    /// This class defines generic type as its generated from different responses
    /// </summary>
    public abstract class ListResponse<T>
        where T : class
    {
        /// <summary>
        /// Gets or sets Results.
        /// </summary>
        /// <value>The results.</value>
        [JsonProperty("value")]
        public List<T> Results { get; set; }
    }
}
