namespace App.Claims
{
    using System;

    /// <summary>
    /// Event data carrying the question that changed.
    /// </summary>
    public sealed class QuestionEventArgs : EventArgs
    {
        /// <summary>
        /// The changed question is carried so that listeners can tell whether the change was their
        /// own.
        /// </summary>
        private readonly ClaimQuestion _question;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuestionEventArgs"/> class.
        /// </summary>
        /// <param name="question">Question.</param>
        public QuestionEventArgs(ClaimQuestion question)
        {
            _question = question;
        }

        /// <summary>
        /// Gets the question.
        /// </summary>
        public ClaimQuestion Question => _question;
    }
}
