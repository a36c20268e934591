/*
 * Shows one single-choice survey question in a list row. Bind builds a vertical RadioGroup of
 * option buttons, an optional free-text input for the "other" choice and an error label inside the
 * row's options container; later binds only refresh selection, visibility and error text, unless
 * the option list changes. Picking an option or typing runs OnCheckedChanged and
 * OnOtherTextChanged, which write the answer into the bound Question's Response and then, except
 * at their early returns, call the onResponseChanged callback. Every method shares the built views
 * through fields, so Bind must run before any handler fires. Dispose detaches both handlers before
 * releasing each view.
 */
#nullable enable
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidOrientationType = Android.Widget.Orientation;
using AndroidViewGroup = Android.Views.ViewGroup;
using AppCompatRadioButton = AndroidX.AppCompat.Widget.AppCompatRadioButton;
using Core = AndroidX.Core.Widget;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;
using TextInputEditText = Google.Android.Material.TextField.TextInputEditText;
using TextInputLayout = Google.Android.Material.TextField.TextInputLayout;

namespace App.Claims
{
    /// <summary>
    /// Implements IErrorViewProvider by handing out the error label built in Bind, so that view is
    /// null until the first bind.
    /// </summary>
    public class SurveyOptionViewHolder : RecyclerView.ViewHolder, IErrorViewProvider
    {
        private const string OtherInputPlaceholder = "{OtherInput}";
        /// <summary>
        /// Label shown on the other button; OnCheckedChanged finds that button by comparing each
        /// button's text with this exact string.
        /// </summary>
        private readonly string otherOptionText;
        private readonly Action onResponseChanged;
        /// <summary>
        /// Null until Bind; both event handlers read and write it without a null check.
        /// </summary>
        private Question? question;
        private RadioGroup? radioGroup;
        private TextView? questionTextView;
        private TextView? errorTextView;
        private TextInputEditText? otherEditText;
        private TextInputLayout? otherInputLayout;
        private TextView? otherLabelTextView;
        private LinearLayout? optionsContainer;
        private View? rootView;
        /// <summary>
        /// Set true at the end of each Bind and reset to false when the options change, which
        /// forces the views to be built again.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// Options from the previous bind, compared by sequence with the next question's options;
        /// null counts as an empty list.
        /// </summary>
        private string[]? boundOptions;

        public readonly TextQuestionView Ids;

        public SurveyOptionViewHolder(View? itemView, TextQuestionView ids, Action onResponseChanged)
            : base(itemView)
        {
            this.Ids = ids;
            this.rootView = itemView;
            this.onResponseChanged = onResponseChanged;
            // The other label comes from a string resource, so it is read once per holder.
            this.otherOptionText = this.rootView?.Context?.GetString(2131953335);
            this.questionTextView = this.rootView?.FindViewById<Android.Widget.TextView>(this.Ids.questionLabel.Id);
            this.optionsContainer = this.rootView?.FindViewById<Android.Widget.LinearLayout>(this.Ids.optionsContainer.Id);
        }
        #region Event Handlers

        /// <summary>
        /// Copies the typed text into Response on every edit. The error label follows whether the
        /// field is empty, not ErrorMessage: clearing the field shows it, and typing "a" makes it
        /// Invisible.
        /// </summary>
        private void OnOtherTextChanged(object? sender, TextChangedEventArgs e)
        {
            string otherText = this.otherInputLayout?.EditText?.Text;
            this.question.Response = otherText;

            if (this.errorTextView is null)
            {
                // Without an error label this returns before onResponseChanged is called.
                return;
            }

            this.errorTextView.Text = this.question.ErrorMessage;
            this.errorTextView.Visibility = string.IsNullOrEmpty(otherText) ? ViewStates.Visible : ViewStates.Invisible;
            this.onResponseChanged();
        }

        private void OnCheckedChanged(object? sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // When the selection is cleared, Android passes -1 as CheckedId, no button is found
            // and the handler returns.
            AppCompatRadioButton? appCompatRadioButton =
                this.radioGroup.FindViewById<AppCompatRadioButton>(e.CheckedId);

            if (appCompatRadioButton == null)
            {
                return;
            }

            bool isOtherOption = appCompatRadioButton.Text == this.otherOptionText;

            if (isOtherOption)
            {
                // Changes visibility and focus only when the input is not already shown, so
                // re-checking the other button does not steal focus again.
                if (this.otherInputLayout != null && this.otherInputLayout.Visibility != ViewStates.Visible)
                {
                    this.otherLabelTextView.Visibility = ViewStates.Visible;
                    this.otherInputLayout.Visibility = ViewStates.Visible;
                    this.otherInputLayout?.EditText?.RequestFocus();
                }
                // The answer becomes whatever is typed in the other field, which may be empty
                // until the user types.
                this.question.Response = this.otherInputLayout?.EditText?.Text;

                if (this.errorTextView is null)
                {
                    return;
                }

                this.errorTextView.Text = this.question.ErrorMessage;
                // Here the label follows ErrorMessage itself, unlike the text handler.
                this.errorTextView.Visibility = !string.IsNullOrEmpty(this.question.ErrorMessage)
                    ? ViewStates.Visible
                    : ViewStates.Invisible;

                this.onResponseChanged.Invoke();
            }
            else
            {
                // Hides the label and input completely (Gone), so they take no space when a listed
                // option is chosen.
                if (this.otherInputLayout != null && this.otherInputLayout.Visibility != ViewStates.Gone)
                {
                    this.otherLabelTextView.Visibility = ViewStates.Gone;
                    this.otherInputLayout.Visibility = ViewStates.Gone;
                    this.otherInputLayout?.EditText?.ClearFocus();
                }

                // A listed option stores its visible text as the response.
                this.question.Response = appCompatRadioButton.Text;
                this.onResponseChanged.Invoke();
            }
        }
        #endregion

        public void Bind(Question question)
        {
            this.question = question;

            // The field is assigned before the check, so binding null also clears the stored
            // question.
            if (this.question == null || this.rootView == null)
            {
                return;
            }

            this.questionTextView.Text = this.question.QuestionText;
            string errorText = this.question?.ErrorMessage;
            string[] options = this.question?.Options;
            string response;

            // An empty response is treated like no response, so no button is selected for it.
            if (!string.IsNullOrEmpty(this.question?.Response))
            {
                response = this.question?.Response;
            }
            else
            {
                response = null;
            }

            // Hidden questions collapse to Gone, so the row takes no space in the list.
            this.rootView.Visibility = question.IsVisible ? ViewStates.Visible : ViewStates.Gone;

            // When Resources or Context is null, these stay null and the padding and margin steps
            // below are skipped or use 0.
            float? topMargin = this.rootView.Resources?.GetDimension(2131165896);
            float? paddingStart = this.rootView.Resources?.GetDimension(2131166212);
            string? hint = this.rootView.Context?.GetString(2131953336);

            // Views are built on the first bind, and again when the options of the rebound question
            // differ; other binds only refresh state.
            if (this.isInitialized && !(this.boundOptions ?? Array.Empty<string>()).SequenceEqual(options ?? Array.Empty<string>()))
            {
                // Removes the views built for the old option list, so they do not stack up when a
                // new list is built below.
                this.optionsContainer.RemoveView(this.radioGroup);
                this.optionsContainer.RemoveView(this.otherLabelTextView);
                this.optionsContainer.RemoveView(this.otherInputLayout);
                this.optionsContainer.RemoveView(this.errorTextView);
                this.otherEditText = null;
                this.otherInputLayout = null;
                this.otherLabelTextView = null;
                this.isInitialized = false;
            }

            this.boundOptions = options;
            if (!this.isInitialized)
            {
                this.optionsContainer = this.Ids.optionsContainer;

                // Views get fixed ids, so each row builds its group, error label and input with
                // the same ids.
                this.radioGroup = new RadioGroup(this.rootView?.Context)
                { Id = 30000000, Orientation = AndroidOrientationType.Vertical };

                this.radioGroup.CheckedChange += this.OnCheckedChanged;

                this.AddOptions(options, paddingStart, topMargin);
            }

            bool showOther = false;

            // Example: response "Blue" with options "Yes"/"No" matches no button, so
            // GetCheckedText is expected to return null and showOther becomes true, treating
            // "Blue" as free text for the other choice.
            if (!string.IsNullOrEmpty(response))
            {
                RadioGroupExtensions.SelectByText(this.radioGroup, response);
                showOther = RadioGroupExtensions.GetCheckedText(this.radioGroup) == null;
            }

            if (!this.isInitialized)
            {
                // -1 and -2 are the Android MATCH_PARENT and WRAP_CONTENT sizes: full width,
                // natural height.
                AndroidViewGroup.MarginLayoutParams marginLayoutParams =
                    new AndroidViewGroup.MarginLayoutParams(-1, -2);
                this.optionsContainer.AddView(this.radioGroup, marginLayoutParams);
                // The other input is added after the radio group and before the error label, which
                // fixes their order in the container.
                this.AddOtherInput(options, hint, topMargin, showOther, response);

                this.errorTextView = new TextView(this.rootView?.Context)
                { Id = 30000002, Text = errorText };

                Core.TextViewCompat.SetTextAppearance(this.errorTextView, 2132017487);

                if (topMargin != null)
                {
                    this.errorTextView.SetPadding(0, (int)topMargin, 0, (int)topMargin);
                }

                AndroidViewGroup.MarginLayoutParams errorLayoutParams =
                    new AndroidViewGroup.MarginLayoutParams(-1, -2);
                this.optionsContainer.AddView(this.errorTextView, errorLayoutParams);
            }

            // On later binds AddOtherInput does not run, so this restores a free-text answer.
            // Setting Text raises TextChanged, which runs OnOtherTextChanged and writes the text
            // back into Response.
            if (showOther && this.otherEditText != null)
            {
                RadioGroupExtensions.SelectByText(this.radioGroup, this.otherOptionText);
                this.otherEditText.Text = response;
                this.otherInputLayout.Visibility = ViewStates.Visible;
                this.otherLabelTextView.Visibility = ViewStates.Visible;
            }

            // Lets screen readers land on the error label, for example after validation fails.
            this.errorTextView.ImportantForAccessibility = ImportantForAccessibility.Yes;
            this.errorTextView.ScreenReaderFocusable = true;
            // Invisible rather than Gone keeps the label's space, so the row does not change
            // height when an error appears.
            this.errorTextView.Visibility =
                !string.IsNullOrEmpty(errorText) ? ViewStates.Visible : ViewStates.Invisible;

            this.errorTextView.Text = errorText;
            this.isInitialized = true;
        }

        public View? GetErrorView()
        {
            return this.errorTextView;
        }

        /// <summary>
        /// Handlers are removed before the views are disposed, so no event reaches a released view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.radioGroup != null)
            {
                this.radioGroup.CheckedChange -= this.OnCheckedChanged;
            }

            if (this.otherEditText != null)
            {
                this.otherEditText.TextChanged -= this.OnOtherTextChanged;
            }

            this.errorTextView?.Dispose();
            this.errorTextView = null;
            this.otherEditText?.Dispose();
            this.otherEditText = null;
            this.otherInputLayout?.Dispose();
            this.otherInputLayout = null;
            this.otherLabelTextView?.Dispose();
            this.otherLabelTextView = null;
            this.optionsContainer?.Dispose();
            this.optionsContainer = null;
            this.radioGroup?.Dispose();
            this.radioGroup = null;
            this.rootView?.Dispose();
            this.rootView = null;
            this.questionTextView?.Dispose();
            this.questionTextView = null;
            base.Dispose(disposing);
        }

        #region Helper
        /// <summary>
        /// Adds one radio button per option, in array order; a null array adds nothing.
        /// </summary>
        private void AddOptions(string[]? options, float? paddingStart, float? topMargin)
        {
            if (options == null)
            {
                return;
            }

            for (int i = 0; i < options.Length; i++)
            {
                string option = options[i];
                // The option matching this ResourceStrings entry is labeled with otherOptionText,
                // which is how OnCheckedChanged later recognises it.
                string optionLabel = option.Equals(ResourceStrings.GetString(26065)) ? this.otherOptionText : option;

                AppCompatRadioButton view = new AppCompatRadioButton(this.rootView?.Context)
                {
                    Text = optionLabel,
                    Gravity = GravityFlags.CenterVertical
                };

                // Start padding is relative, so in right-to-left layouts it lands on the right.
                if (paddingStart != null)
                {
                    view.SetPaddingRelative((int)paddingStart, 0, 0, 0);
                }

                // Each button gets the same top margin; without a dimension the margin is 0.
                AndroidViewGroup.MarginLayoutParams marginLayoutParams =
                    new AndroidViewGroup.MarginLayoutParams(-1, -2)
                    { TopMargin = topMargin != null ? (int)topMargin : 0 };

                this.radioGroup.AddView(view, marginLayoutParams);
            }
        }

        private void AddOtherInput(string[]? options, string? hint, float? topMargin, bool showOther, string? response)
        {
            // Builds nothing unless the options contain this ResourceStrings entry, so questions
            // without an other choice get no input.
            if (options?.Contains(ResourceStrings.GetString(26213)) != true)
            {
                return;
            }

            // The label and input start as Gone and only become visible when the other choice is
            // selected.
            this.otherLabelTextView = new TextView(this.rootView?.Context)
            {
                Text = hint,
                Visibility = ViewStates.Gone
            };

            this.otherLabelTextView.SetSingleLine(false);
            Core.TextViewCompat.SetTextAppearance(this.otherLabelTextView, 2132017567);

            AndroidViewGroup.MarginLayoutParams marginLayoutParams =
                new AndroidViewGroup.MarginLayoutParams(-1, -2)
                { TopMargin = topMargin != null ? (int)topMargin : 0 };

            // The edit text is created before the layout and added to it, so otherEditText is the
            // layout's EditText used by both handlers.
            if (this.rootView != null)
            {
                this.otherEditText = new TextInputEditText(this.rootView.Context);
                this.otherEditText.TextChanged += this.OnOtherTextChanged;

                this.otherInputLayout =
                    new TextInputLayout(this.rootView?.Context)
                    {
                        Id = 30000003,
                        Visibility = ViewStates.Gone,
                        HintEnabled = false
                    };

                this.otherInputLayout.AddView(this.otherEditText);
            }

            this.optionsContainer.AddView(this.otherLabelTextView, marginLayoutParams);
            this.optionsContainer.AddView(this.otherInputLayout);

            // With a stored free-text answer, the other button is selected and the input is shown
            // filled with that response.
            if (!showOther)
            {
                return;
            }

            RadioGroupExtensions.SelectByText(this.radioGroup, this.otherOptionText);
            this.otherEditText.Text = response;
            this.otherInputLayout.Visibility = ViewStates.Visible;
            this.otherLabelTextView.Visibility = ViewStates.Visible;
        }
        #endregion
    }
}
#nullable disable
