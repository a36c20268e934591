namespace App.Claims
{
    /// <summary>
    /// Validation rule for a claim question.
    /// </summary>
    public interface IValidationRule
    {
        /// <summary>
        /// Gets the validation message.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Validates the question.
        /// </summary>
        /// <param name="question">The question.</param>
        /// <returns><c>true</c> when valid.</returns>
        bool Validate(ClaimQuestion question);
    }
}
