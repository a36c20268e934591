namespace App.Claims
{
    /// <summary>
    /// Arguments for user feedback.
    /// </summary>
    public sealed class FeedbackArguments
    {
        /// <summary>
        /// Gets or sets the FeedbackType.
        /// </summary>
        public string FeedbackType { get; set; }

        /// <summary>
        /// Gets or sets the FeedbackFeature.
        /// </summary>
        public string FeedbackFeature { get; set; }

        /// <summary>
        /// Gets or sets the PrefilledInputText.
        /// </summary>
        public string PrefilledInputText { get; set; }
    }
}
