/*
 * Wraps one claim question for binding: it holds the response, decides visibility by evaluating
 * the question's prerequisite expression against the other answers on its page, and validates the
 * response with rules built from the question definition. Changing Response raises
 * ResponseChanged. The owning QuestionPage relays that as PageChanged, which makes every question
 * on the page recompute its visibility and the changed one revalidate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using DynamicExpresso;
using WeakEvent;

namespace App.Claims;

public sealed class Question : MessengerViewModel
{
    private readonly QuestionPage page;
    private readonly WeakEventSource<QuestionEventArgs> responseChanged = new WeakEventSource<QuestionEventArgs>();
    private GenericClaimQuestionType? type;
    private bool isVisible;
    private string? id;
    private string? questionText;
    private string[]? options;
    private string? visibilityExpression;
    private string? response;
    private string? errorMessage;
    private bool forceReload;
    private readonly IList<IValidationRule> validationRules;

    public Question(QuestionPage page, ClaimQuestion2 question, string? response)
    {
        this.page = page;
        this.Type = question.Type;
        this.Id = question.Id;
        this.QuestionText = question.Question;
        // Options arrive as one string split on a separator read from resources. Empty pieces are
        // dropped and a missing value becomes an empty array, so Options is non-null after
        // construction.
        Options = question.Options?.Split(new[] { ResourceStrings.GetString(52958) }, StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
        this.VisibilityExpression = question.PreReq;
        this.validationRules = ValidationRuleFactory.CreateRules(question);
        // No handler can be subscribed yet, so this initial response raises ResponseChanged with
        // no listeners; the page replays non-empty answers afterwards.
        Response = response;
        this.page.PageChanged += OnPageChanged;
        // This first evaluation can run before the page has assigned its new question list, so the
        // result is refreshed by later PageChanged events.
        UpdateVisibility();
    }

    public event EventHandler<QuestionEventArgs>? ResponseChanged
    {
        add => this.responseChanged.Subscribe(value!);
        remove => this.responseChanged.Unsubscribe(value!);
    }

    public bool ForceReload
    {
        get => this.forceReload;
        set => SetProperty(ref this.forceReload, value);
    }

    public string? Id
    {
        get => this.id;
        set => SetProperty(ref this.id, value);
    }

    public string? QuestionText
    {
        get => this.questionText;
        set => SetProperty(ref this.questionText, value);
    }

    public GenericClaimQuestionType? Type
    {
        get => this.type;
        set => SetProperty(ref this.type, value);
    }

    public string[]? Options
    {
        get => this.options;
        set => SetProperty(ref this.options, value);
    }

    public string? VisibilityExpression
    {
        get => this.visibilityExpression;
        set => SetProperty(ref this.visibilityExpression, value);
    }

    public IList<IValidationRule> ValidationRules => this.validationRules;

    public string? Response
    {
        get => this.response;

        set
        {
            if (SetProperty(ref this.response, value))
            {
                this.responseChanged.Raise(this, new QuestionEventArgs(this));
            }
        }
    }

    public string? ErrorMessage
    {
        get => this.errorMessage;
        private set => SetProperty(ref this.errorMessage, value);
    }

    public bool IsVisible
    {
        get => this.isVisible;
        private set => SetProperty(ref this.isVisible, value);
    }

    /// <summary>
    /// Hidden questions pass without touching ErrorMessage. Rules run in order: the first failure
    /// stores its message and stops, and each passing rule clears it. A regex rule is skipped when
    /// the response equals an option. With options A and B, response A passes whatever the pattern
    /// says. Any other response is checked against the pattern, and so is every response when there
    /// are no options.
    /// </summary>
    public bool IsValid()
    {
        if (!IsVisible)
        {
            return true;
        }

        foreach (var rule in this.ValidationRules)
        {
            var valid = true;
            if (rule is not RegexRule)
            {
                valid = rule.Validate(this);
            }
            else
            {
                if (Options != null)
                {
                    if (!Options.Contains(Response))
                    {
                        valid = rule.Validate(this);
                    }
                }
            }

            if (!valid)
            {
                ErrorMessage = rule.Message;
                return false;
            }

            ErrorMessage = null;
        }

        return true;
    }

    /// <summary>
    /// Every question on the page recomputes visibility on any answer change, but only the question
    /// carried in the event revalidates.
    /// </summary>
    private void OnPageChanged(object? sender, QuestionEventArgs e)
    {
        UpdateVisibility();
        if (e.Question == this)
        {
            IsValid();
        }
    }

    /// <summary>
    /// Each question on the page becomes an interpreter parameter named by its Id, and the
    /// expression is evaluated case-insensitively to a bool. Any failure, such as bad syntax or an
    /// unknown identifier, hides the question.
    /// </summary>
    private void UpdateVisibility()
    {
        if (string.IsNullOrEmpty(this.VisibilityExpression))
        {
            IsVisible = true;
            return;
        }

        try
        {
            var questions = this.page?.Questions ?? new ObservableCollection<Question>();
            var parameters = questions.Select(this.CreateParameter).ToArray();
            IsVisible = new Interpreter(InterpreterOptions.DefaultCaseInsensitive).Eval<bool>(this.VisibilityExpression, parameters);
        }
        catch (Exception)
        {
            IsVisible = false;
        }
    }

    /// <summary>
    /// Null or empty gives null, so an unanswered yes/no question reads as null in expressions. A
    /// case-insensitive match with any listed resource string or the localized Yes gives true;
    /// anything else gives false.
    /// </summary>
    private bool? ParseBool(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        return
            string.Equals(value, ResourceStrings.GetString(51210), StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, ResourceStrings.GetString(51214), StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, ResourceStrings.GetString(51227), StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, ResourceStrings.GetString(51244), StringComparison.OrdinalIgnoreCase) ||
            string.Equals(value, AppResources.Yes, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Bool questions are exposed as nullable bool via ParseBool; all others are exposed as
    /// strings, with a null response passed as an empty string.
    /// </summary>
    private Parameter CreateParameter(Question question)
    {
        if (question.Type is {} questionType && questionType == GenericClaimQuestionType.Bool)
        {
            return new Parameter(question.Id!, typeof(bool?), this.ParseBool(question.Response));
        }

        return new Parameter(question.Id!, typeof(string), question.Response ?? string.Empty);
    }
}
