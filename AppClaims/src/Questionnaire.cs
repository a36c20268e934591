/*
 * Shows one page of a claim questionnaire: SetPageIndex builds ClaimQuestion items for a page of
 * the claim flow and prefills them with stored answers. Each item's ResponseChanged feeds
 * OnQuestionChanged, which relays the change to every question through QuestionnaireChanged and
 * then rewrites the stored answers for the page. A registered field rule validates all questions
 * and reports the first error.
 */
namespace App.Claims
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using WeakEvent;

    /// <summary>
    /// Questionnaire page.
    /// </summary>
    public sealed class Questionnaire : WizardStepBase<Questionnaire>, IQuestionPage, IClaimFlowStep
    {
        private readonly WeakEventSource<QuestionEventArgs> _weakEventSource = new ();
        private string _title;
        private IList<ClaimQuestion> _questions;

        /// <summary>
        /// Initializes a new instance of the <see cref="Questionnaire"/> class.
        /// </summary>
        public Questionnaire(Lazy<IAnalyticsService> analyticsService, Lazy<IClaimFlowService> claimFlowService)
            : base(analyticsService, claimFlowService)
        {
            // Registered for the Questions property; it runs CheckValidity on each item.
            this.RegisterRule(new QuestionsValidationRule());
        }

        /// <summary>
        /// Occurs when a question of the questionnaire changed.
        /// </summary>
        public event EventHandler<QuestionEventArgs> QuestionnaireChanged
        {
            add
            {
                this._weakEventSource.Subscribe(value);
            }

            remove
            {
                this._weakEventSource.Unsubscribe(value);
            }
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }

            private set
            {
                this.SetProperty(ref this._title, value);
            }
        }

        /// <summary>
        /// Gets the questions.
        /// </summary>
        public IList<ClaimQuestion> Questions
        {
            get
            {
                return this._questions;
            }

            private set
            {
                this.SetProperty(ref this._questions, value);
            }
        }

        /// <summary>
        /// Sets the index of the page.
        /// </summary>
        /// <param name="index">Index.</param>
        public void SetPageIndex(int index)
        {
            // Without a flow implementing IQuestionnaire there are no pages or stored answers, so
            // nothing is loaded.
            var claimFlow = this.ClaimFlow as IQuestionnaire;
            if (claimFlow == null)
            {
                return;
            }

            // An out-of-range index leaves the current title and questions unchanged.
            if (index >= 0 && index < claimFlow.QuestionPages.Count)
            {
                try
                {
                    // Validation stays off while the page is rebuilt and replayed, and the finally
                    // block turns it back on even if building throws.
                    this.ValidationDisabled = true;
                    var questionPage = claimFlow.QuestionPages[index];
                    this.Title = questionPage.Title;
                    this.Questions = questionPage.Questions.Select((q) =>
                    {
                        // Prefills from stored answers keyed by question id; a question with no
                        // stored answer starts with null.
                        string response = claimFlow.QuestionAnswers.ContainsKey(q.Id) ? claimFlow.QuestionAnswers[q.Id] : null;
                        var model = new ClaimQuestion(this, q, response);
                        model.ResponseChanged += this.OnQuestionChanged;
                        return model;
                    }).ToList();

                    // Replays each prefilled answer, because responses set in the ClaimQuestion
                    // constructor raised no event; the replay re-evaluates visibility against the
                    // new Questions list and saves. Empty responses are not replayed.
                    foreach (var item in this.Questions)
                    {
                        if (!string.IsNullOrEmpty(item.Response))
                        {
                            this.OnQuestionChanged(this, new QuestionEventArgs(item));
                        }
                    }
                }
                finally
                {
                    this.ValidationDisabled = false;
                }
            }
        }

        private void SaveQuestionAnswers()
        {
            var claimFlow = this.ClaimFlow as IQuestionnaire;
            if (claimFlow == null)
            {
                return;
            }

            // The stored answers of this page are rebuilt, so the answers of questions that are
            // now hidden are dropped. Answers keyed to other pages are kept.
            foreach (var question in this.Questions)
            {
                claimFlow.QuestionAnswers.Remove(question.Id);
            }

            foreach (var question in this.Questions)
            {
                if (question.IsVisible)
                {
                    claimFlow.QuestionAnswers.Add(question.Id, question.Response);
                }
            }

            claimFlow.SaveQuestionAnswers();
        }

        private void OnQuestionChanged(object sender, QuestionEventArgs args)
        {
            // Raised before saving so each question's IsVisible already reflects the new answer
            // when SaveQuestionAnswers filters on it.
            this._weakEventSource.Raise(this, args);
            this.SaveQuestionAnswers();
        }

        private class QuestionsValidationRule : IFieldRule<Questionnaire>
        {
            public string Property => nameof(Questionnaire.Questions);

            public Func<Questionnaire, bool> Method => this.Validation;

            public string Message { get; private set; }

            private bool Validation(Questionnaire model)
            {
                var messageSet = false;
                var validated = true;
                if (model.Questions != null)
                {
                    foreach (var question in model.Questions)
                    {
                        // The &= keeps calling CheckValidity on every question after a failure, so
                        // each item gets its own ErrorMessage, while Message takes the first
                        // failing question's message; null Questions counts as valid.
                        validated &= question.CheckValidity();
                        if (!validated && !messageSet)
                        {
                            this.Message = question.ErrorMessage;
                            messageSet = true;
                        }
                    }
                }

                return validated;
            }
        }
    }
}
