/*
 * Wraps one claim question from the server model as a bindable item whose visibility, response and
 * error message drive the questionnaire view. Visibility comes from evaluating a prerequisite
 * expression over the responses of the questions in the owning Questionnaire, and it is recomputed
 * whenever that questionnaire reports a change. Setting Response raises ResponseChanged, which the
 * questionnaire relays back to all questions as QuestionnaireChanged, so one answer can show or
 * hide others. CheckValidity runs the rules built from the server question and records the first
 * failing message.
 */
namespace App.Claims
{
    using System.Collections.Generic;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using DynamicExpresso;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using System;
    using System.Linq;
    using System.Collections.ObjectModel;
    using WeakEvent;

    /// <summary>
    /// Claim question.
    /// </summary>
    public sealed class ClaimQuestion : MessengerViewModelBase
    {
        /// <summary>
        /// Owning questionnaire; its Questions list supplies the values for visibility expressions,
        /// and its change event triggers re-evaluation.
        /// </summary>
        private readonly Questionnaire _questionsPageModel;
        private readonly WeakEventSource<QuestionEventArgs> _questionChangedWeakEventSource;
        private bool _forceReload;
        private string _id;
        private string _questionText;
        private GenericClaimQuestionType? _type;
        private string[] _options;
        private string _visibilityExpression;
        private string _responseValue;
        private string _errorMessage;
        private bool _isVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimQuestion"/> class.
        /// </summary>
        /// <param name="questionPageModel">Questionnaire holding the question.</param>
        /// <param name="question">Question.</param>
        /// <param name="response">Response.</param>
        public ClaimQuestion(Questionnaire questionPageModel, ClaimQuestion2 question, string response)
        {
            _questionChangedWeakEventSource = new WeakEventSource<QuestionEventArgs>();
            this._questionsPageModel = questionPageModel;
            this.Id = question.Id;
            this.QuestionText = question.Question;
            this.Type = question.Type;

            // Options arrive as one string joined by "<||>"; for example "Yes<||>No<||>" splits
            // into ["Yes", "No"] with empty pieces dropped, and a missing string gives an empty
            // array.
            var options = question.Options?.Split(new[] { "<||>" }, StringSplitOptions.RemoveEmptyEntries);
            this.Options = options ?? new string[] { };

            this.VisibilityExpression = question.PreReq;
            // Runs before Response is set, against whatever Questions the owner holds now; inside
            // Questionnaire.SetPageIndex that is still the previous list or null, so the owner's
            // replay of answered questions refreshes it.
            this.UpdateVisibility();
            this._questionsPageModel.QuestionnaireChanged += this.OnQuestionnaireChanged;
            this.ValidationRules = ValidationRuleFactory.CreateRules(question);
            // Set last; no ResponseChanged subscriber can exist yet, so the initial answer raises
            // nothing and the owner must replay it.
            this.Response = response;
        }

        /// <summary>
        /// Occurs when the response changed.
        /// </summary>
        public event EventHandler<QuestionEventArgs> ResponseChanged
        {
            add
            {
                this._questionChangedWeakEventSource.Subscribe(value);
            }

            remove
            {
                this._questionChangedWeakEventSource.Unsubscribe(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to force a reload.
        /// </summary>
        public bool ForceReload
        {
            get
            {
                return this._forceReload;
            }

            set
            {
                this.SetProperty(ref this._forceReload, value);
            }
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public string Id
        {
            get
            {
                return this._id;
            }

            set
            {
                this.SetProperty(ref this._id, value);
            }
        }

        /// <summary>
        /// Gets or sets the question text.
        /// </summary>
        public string QuestionText
        {
            get
            {
                return this._questionText;
            }

            set
            {
                this.SetProperty(ref this._questionText, value);
            }
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public GenericClaimQuestionType? Type
        {
            get
            {
                return this._type;
            }

            set
            {
                this.SetProperty(ref this._type, value);
            }
        }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        public string[] Options
        {
            get
            {
                return this._options;
            }

            set
            {
                this.SetProperty(ref this._options, value);
            }
        }

        /// <summary>
        /// Gets or sets the visibility expression.
        /// </summary>
        public string VisibilityExpression
        {
            get
            {
                return this._visibilityExpression;
            }

            set
            {
                this.SetProperty(ref this._visibilityExpression, value);
            }
        }

        /// <summary>
        /// Gets the validation rules.
        /// </summary>
        public IList<IValidationRule> ValidationRules { get; }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public string Response
        {
            get
            {
                return this._responseValue;
            }

            set
            {
                // Raises only when SetProperty reports an actual change, so assigning the same
                // answer again triggers no visibility update or save.
                if (this.SetProperty(ref this._responseValue, value))
                {
                    this._questionChangedWeakEventSource.Raise(this, new QuestionEventArgs(this));
                }
            }
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }

            private set
            {
                this.SetProperty(ref this._errorMessage, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return this._isVisible;
            }

            private set
            {
                this.SetProperty(ref this._isVisible, value);
            }
        }

        /// <summary>
        /// Checks the validity of the response.
        /// </summary>
        /// <returns><c>true</c>, if the response is valid, <c>false</c> otherwise.</returns>
        public bool CheckValidity()
        {
            // Hidden questions always pass, so answers hidden by a prerequisite never block the
            // page; their ErrorMessage is left as it was.
            if (!this.IsVisible)
            {
                return true;
            }

            foreach (var validationRule in this.ValidationRules)
            {
                var valid = true;
                // The pattern is skipped when the response is one of the listed options; with
                // options ["N/A"], a response "N/A" passes without matching, while an empty
                // options array never skips it.
                if (validationRule is RegexRule)
                {
                    if (this.Options != null && !this.Options.Contains(this.Response))
                    {
                        valid = validationRule.Validate(this);
                    }
                }
                else
                {
                    valid = validationRule.Validate(this);
                }

                if (!valid)
                {
                    this.ErrorMessage = validationRule.Message;
                    return false;
                }

                // Cleared after each passing rule so a stale message disappears; the loop stops at
                // the first failing rule, whose message stays.
                this.ErrorMessage = null;
            }

            return true;
        }

        private void OnQuestionnaireChanged(object sender, QuestionEventArgs args)
        {
            // Every question re-evaluates visibility on any change, but only the changed question
            // is revalidated, so untouched questions show no errors early.
            this.UpdateVisibility();

            if (args.Question == this)
            {
                _ = this.CheckValidity();
            }
        }

        private void UpdateVisibility()
        {
            if (string.IsNullOrEmpty(this.VisibilityExpression))
            {
                this.IsVisible = true;
                return;
            }

            try
            {
                // Each question becomes a parameter named by its Id: Bool questions pass a
                // nullable bool from ConvertVisibiltyType, others their text with null as "". For
                // example, a Bool question "q1" answered "Yes" under the prerequisite "q1 == true"
                // makes this question visible.
                var gridQuestions = this._questionsPageModel?.Questions ?? new ObservableCollection<ClaimQuestion>();
                var parameters = gridQuestions.Select((q) =>
                {
                    if (q.Type != null && q.Type == GenericClaimQuestionType.Bool)
                    {
                        return new Parameter(q.Id, typeof(bool?), ConvertVisibiltyType(q.Response));
                    }

                    return new Parameter(q.Id, typeof(string), q.Response ?? string.Empty);
                }).ToArray();

                // The case-insensitive options let an expression name ids without matching their
                // letter case.
                Interpreter interpreter = new (InterpreterOptions.DefaultCaseInsensitive);
                var visible = interpreter.Eval<bool>(this.VisibilityExpression, parameters);

                this.IsVisible = visible;
            }
            catch (Exception)
            {
                // Any failure to parse or evaluate the expression hides the question instead of
                // propagating.
                this.IsVisible = false;
            }
        }

        private bool? ConvertVisibiltyType(string questionValue)
        {
            // An unanswered question yields null rather than false, so "not answered" stays
            // distinct from "no".
            if (string.IsNullOrEmpty(questionValue))
            {
                return null;
            }

            // Matches a fixed set of yes-words plus the localized Yes resource, ignoring case;
            // "TRUE" and "1" give true, while "No" or "0" give false.
            return string.Equals(questionValue, "Y", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(questionValue, "Yes", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(questionValue, "True", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(questionValue, "1", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(questionValue, AppResources.Yes, StringComparison.OrdinalIgnoreCase);
        }
    }
}
