namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Submit result.
    /// </summary>
    public sealed class SubmitResult
    {
        /// <summary>
        /// Gets or sets a value indicating whether the submit is successful or not.
        /// </summary>
        [JsonProperty("isSuccessful")]
        public bool IsSuccessful { get; set; }
    }
}
