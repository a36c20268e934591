/*
 * View model for one page of a claim questionnaire. SetPageIndex loads a page definition from the
 * claim flow's questionnaire session, wraps each question with its stored answer and listens for
 * response changes. Each change is rebroadcast as PageChanged so sibling questions recompute
 * visibility, then the page's visible answers are written back to the session. The registered
 * QuestionsValidation rule validates all questions and reports the first error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeakEvent;

namespace App.Claims;

public sealed class QuestionPage : ViewModelBase2<QuestionPage>, IClaimFlowHost
{
    private readonly WeakEventSource<QuestionEventArgs> pageChanged = new WeakEventSource<QuestionEventArgs>();
    private string? title;
    private IList<Question>? questions;

    public QuestionPage(Lazy<IAnalyticsTracker> analyticsTracker, Lazy<ClaimFlowContext> claimFlowContext)
        : base(analyticsTracker, claimFlowContext) =>
        this.RegisterRule(new QuestionsValidation());

    public event EventHandler<QuestionEventArgs>? PageChanged
    {
        add => this.pageChanged.Subscribe(value!);
        remove => this.pageChanged.Unsubscribe(value!);
    }

    public string Title
    {
        get => this.title!;
        private set => SetProperty(ref this.title, value);
    }

    public IList<Question> Questions
    {
        get => this.questions!;
        private set => SetProperty(ref this.questions, value);
    }

    /// <summary>
    /// Does nothing when the flow is not a questionnaire or the index is out of range.
    /// ValidationDisabled stays true while the list is rebuilt and is reset in finally even if
    /// building throws.
    /// </summary>
    public void SetPageIndex(int index)
    {
        var session = this.ClaimFlow as IQuestionnaire;
        if (session == null || index < 0 || index >= session.QuestionPages.Count)
        {
            return;
        }

        try
        {
            this.ValidationDisabled = true;
            var pageDefinition = session.QuestionPages[index];
            Title = pageDefinition.Title;
            Questions = pageDefinition.Questions.Select(question =>
            {
                var answer = session.QuestionAnswers.ContainsKey(question.Id)
                    ? session.QuestionAnswers[question.Id]
                    : null;

                var item = new Question(this, question, answer);
                item.ResponseChanged += OnQuestionResponseChanged;
                return item;
            }).ToList();

            // Handlers are attached only after each Question is built, so preloaded answers raised
            // no events. Replaying them now, with Questions fully assigned, lets every question
            // recompute visibility against the whole page and saves the answers.
            foreach (var item in Questions)
            {
                if (!string.IsNullOrEmpty(item.Response))
                {
                    OnQuestionResponseChanged(this, new QuestionEventArgs(item));
                }
            }
        }
        finally
        {
            this.ValidationDisabled = false;
        }
    }

    /// <summary>
    /// Replaces this page's stored answers with only its visible ones, so answers to questions now
    /// hidden are dropped from the session.
    /// </summary>
    private void SaveAnswers()
    {
        if (this.ClaimFlow is not IQuestionnaire session)
        {
            return;
        }

        // All of this page's ids are removed first, so the Add calls below cannot hit duplicate
        // keys.
        foreach (var question in Questions)
        {
            session.QuestionAnswers.Remove(question.Id!);
        }

        foreach (var question in Questions)
        {
            if (question.IsVisible)
            {
                session.QuestionAnswers.Add(question.Id!, question.Response!);
            }
        }

        session.SaveQuestionAnswers();
    }

    private void OnQuestionResponseChanged(object? sender, QuestionEventArgs e)
    {
        // Raised before saving so visibility is already updated when SaveAnswers filters on
        // IsVisible.
        this.pageChanged.Raise(this, e);
        SaveAnswers();
    }

    private class QuestionsValidation : IFieldRule<QuestionPage>
    {
        private readonly string property = ResourceStrings.GetString(51329);
        private readonly Func<QuestionPage, bool> method;

        public QuestionsValidation()
        {
            this.method = ValidateQuestions;
            Message = null;
        }

        public string Property => this.property;

        public Func<QuestionPage, bool> Method => this.method;

        public string? Message { get; private set; }

        private bool ValidateQuestions(QuestionPage page)
        {
            var messageSet = false;
            var valid = true;
            if (page.Questions == null)
            {
                return true;
            }

            // The &= still calls IsValid on every question, so each one updates its own
            // ErrorMessage. Message takes the first failing question's error.
            foreach (var question in page.Questions)
            {
                valid &= question.IsValid();
                if (!valid && !messageSet)
                {
                    Message = question.ErrorMessage;
                    messageSet = true;
                }
            }

            return valid;
        }
    }
}
