namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Used to deserialize a question and its answer.
    /// </summary>
    public sealed class QuestionAnswer
    {
        /// <summary>
        /// Gets or sets the question.
        /// </summary>
        [JsonProperty("question")]
        public string Question { get; set; }

        /// <summary>
        /// Gets or sets the answer.
        /// </summary>
        [JsonProperty("answer")]
        public string Answer { get; set; }
    }
}
