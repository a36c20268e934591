namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Survey request.
    /// </summary>
    public sealed class SurveyRequest
    {
        /// <summary>
        /// Gets or sets survey type.
        /// </summary>
        [JsonProperty(PropertyName = "surveyType")]
        public string SurveyType { get; set; }
    }
}
