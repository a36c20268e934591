/*
 * Builds a free-text question as a vertical LinearLayout holding the question text and a Material
 * text field, and copies every edit into the bound Question's Response. Question must be set
 * before BuildTextInputLayout, which reads its text, error message and saved response to fill the
 * views and then attaches the TextChanged handler. Each change stores the text and reapplies
 * Question.ErrorMessage to the field's error line. Dispose detaches that handler and releases the
 * three views.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class TextInputQuestionView : LinearLayout
    {
        /// <summary>
        /// Wraps answerEditText and shows the error text under it.
        /// </summary>
        public TextInputLayout errorInputLayout;

        public TextInputEditText answerEditText;

        public TextView labelView;

        public Question Question;

        public TextInputQuestionView(Context context) : base(context)
        {

        }

        public LinearLayout BuildTextInputLayout()
        {
            string questionTitle = Question?.QuestionText;
            string errorMessage = Question?.ErrorMessage;
            string response = Question?.Response;
            LinearLayout layout = new LinearLayout(Context)
            {
                Orientation = Orientation.Vertical
            };
            layout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
            labelView = new TextView(Context)
            {
                Id = GenerateViewId(),
                Text = questionTitle
            };
            // Multi-line, so long question text wraps instead of being cut to one line.
            labelView.SetSingleLine(false);
            TextViewCompat.SetTextAppearance(labelView, Resource.Style.TextAppearance_Bravavel_Luminary_Aurora);
            LinearLayout.LayoutParams titleLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
            layout.AddView(labelView, titleLayoutParams);
            // Without a Context only the label is returned, leaving answerEditText and
            // errorInputLayout null, which Dispose tolerates.
            if (Context == null)
            {
                return layout;
            }
            answerEditText = new TextInputEditText(Context)
            {
                Id = GenerateViewId(),
                Text = response
            };

            answerEditText.TextChanged += OnQuestionEditTextChanged;
            LinearLayout.LayoutParams textFieldLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            LinearLayout.LayoutParams editTextLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            errorInputLayout = new TextInputLayout(Context)
            {
                Id = GenerateViewId(),
                HintEnabled = false
            };
            // An empty or null message leaves the error unset, so no error line shows at build
            // time.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                errorInputLayout.Error = errorMessage;
            }
            errorInputLayout.SetErrorTextAppearance(Resource.Style.ErrorTextViewAppearance);
            errorInputLayout.AddView(answerEditText, textFieldLayoutParams);
            layout.AddView(errorInputLayout, editTextLayoutParams);
            return layout;
        }

        /// <summary>
        /// Runs on every edit. Example: typing one letter into an empty field sets Response to that
        /// letter, then copies Question.ErrorMessage to the error line; a null message clears the
        /// displayed error.
        /// </summary>
        void OnQuestionEditTextChanged(object sender, TextChangedEventArgs e)
        {
            string editTextValue = answerEditText.Text;
            Question.Response = editTextValue;
            errorInputLayout.Error = Question?.ErrorMessage;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (answerEditText != null)
                {
                    answerEditText.TextChanged -= OnQuestionEditTextChanged;
                    answerEditText.Dispose();
                    answerEditText = null;
                }
                if (errorInputLayout != null)
                {
                    errorInputLayout.Dispose();
                    errorInputLayout = null;
                }
                if (labelView != null)
                {
                    labelView.Dispose();
                    labelView = null;
                }
            }
            base.Dispose(disposing);
        }

    }
}
