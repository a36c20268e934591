namespace App.Claims
{
    using System.Collections.Generic;

    /// <summary>
    /// All questions question view model.
    /// </summary>
    internal interface IQuestionnaire
    {
        /// <summary>
        /// Gets the question pages.
        /// </summary>
        IList<GenericQuestionSection> QuestionPages { get; }

        /// <summary>
        /// Gets the question answers.
        /// </summary>
        IDictionary<string, string> QuestionAnswers { get; }

        /// <summary>
        /// Saves the question answers.
        /// </summary>
        void SaveQuestionAnswers();
    }

    /// <summary>
    /// Page of questions view model.
    /// </summary>
    internal interface IQuestionPage : IClaimFlowStep
    {
        /// <summary>
        /// Gets the title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets the questions.
        /// </summary>
        IList<ClaimQuestion> Questions { get; }

        /// <summary>
        /// Sets the page index.
        /// </summary>
        /// <param name="index">Page index to update to.</param>
        void SetPageIndex(int index);
    }
}
