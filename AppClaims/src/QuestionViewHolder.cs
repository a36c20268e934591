/*
 * Holds the views of one yes/no question row and fills them from a ClaimQuestion. The constructor
 * finds the radio group, question text and error text by the ids carried in the ChoiceQuestionView
 * styles, and reads a localized true label from the row's context. Bind shows or hides the row and
 * copies in the texts. It then selects Yes or No by comparing the stored response with that label.
 * GetErrorView hands the error TextView to callers, such as the question list, for accessibility
 * announcements.
 */
using System;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using RadioGroup = Android.Widget.RadioGroup;
using TextView = Android.Widget.TextView;

namespace App.Claims
{
    public class QuestionViewHolder : RecyclerView.ViewHolder, IErrorViewProvider
    {
        private readonly string trueValueLocalization;
        public readonly ChoiceQuestionView Styles;
        private RadioGroup radioGroup;
        private TextView questionTextView;
        private TextView errorMessageTextView;
        private View parentView;

        public QuestionViewHolder(
            View view,
            ChoiceQuestionView styles)
            : base(view)
        {
            // Bind compares responses with this label. Any response that differs from it, ignoring
            // case, selects No.
            this.trueValueLocalization = view?.Context?.GetString(Resource.String.AlertSettingsTrueLabel);

            this.Styles = styles;
            this.parentView = view;
            this.radioGroup = this.parentView.FindViewById<RadioGroup>(this.Styles.OptionGroup.Id);
            this.questionTextView = this.parentView.FindViewById<TextView>(this.Styles.QuestionText.Id);
            this.errorMessageTextView = this.parentView.FindViewById<TextView>(this.Styles.ErrorText.Id);
        }

        public void Bind(ClaimQuestion question)
        {
            if (question == null)
            {
                return;
            }

            // Hidden questions are still bound but collapse with Gone, so they take no space in
            // the list.
            this.parentView.Visibility = question.IsVisible ? ViewStates.Visible : ViewStates.Gone;

            this.questionTextView.Text = question.QuestionText;
            // The error text is rewritten on every bind, so a question whose ErrorMessage is null
            // shows no error.
            this.errorMessageTextView.Text = question.ErrorMessage;

            // Without a response, the texts are still updated but no option is selected here.
            if (question == null || question.Response == null)
            {
                return;
            }

            // The comparison is culture-invariant and ignores case, so a response that differs
            // from the label only in letter case counts as true.
            var answerIsTrue = question?.Response?.Equals(this.trueValueLocalization, StringComparison.InvariantCultureIgnoreCase);
            if (!answerIsTrue.HasValue)
            {
                return;
            }

            var optionText = answerIsTrue.Value
                ? this.Styles.YesLabel
                : this.Styles.NoLabel;

            // The option is found by its displayed text rather than by an id. This is why the Yes
            // and No labels come from the same styles as the layout.
            RadioGroupExtensions.SelectByText(this.radioGroup, optionText);
        }

        public View GetErrorView()
        {
            return this.errorMessageTextView;
        }

        /// <summary>
        /// Each child view is released and cleared before the base holder is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.radioGroup?.Dispose();
            this.radioGroup = null;

            this.questionTextView?.Dispose();
            this.questionTextView = null;

            this.errorMessageTextView?.Dispose();
            this.errorMessageTextView = null;

            this.parentView?.Dispose();
            this.parentView = null;

            base.Dispose(disposing);
        }
    }
}
