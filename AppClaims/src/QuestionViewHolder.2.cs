/*
 * Binds one yes/no question to a recycled list row. The constructor finds the row's label, radio
 * group and error label by the ids of the matching controls in the given RadioQuestionView. Bind
 * then copies a Question's visibility, text, error and stored answer onto those views. The error
 * label is exposed through IErrorViewProvider so that a caller can move accessibility focus to it.
 */
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Com.Airbnb.Lottie;

namespace App.Claims
{
    public class QuestionViewHolder : RecyclerView.ViewHolder, IErrorViewProvider
    {
        private readonly string _yesResponse;
        public readonly RadioQuestionView QuestionView;
        private RadioGroup _radioGroup;
        private TextView _questionTextView;
        private TextView _errorMessage;
        private View _itemView;

        public QuestionViewHolder(View itemView, RadioQuestionView questionView) : base(itemView)
        {
            // Localized yes string that a stored Response is matched against when choosing which
            // radio button to check.
            _yesResponse = itemView?.Context?.GetString(Resource.String.questionnaire_yes_radio);
            QuestionView = questionView;
            _itemView = itemView;
            _questionTextView = _itemView.FindViewById<TextView>(QuestionView.QuestionLabel.Id);
            _radioGroup = _itemView.FindViewById<RadioGroup>(QuestionView.AnswerGroup.Id);
            _errorMessage = _itemView.FindViewById<TextView>(QuestionView.ErrorLabel.Id);
        }

        public void Bind(Question question)
        {
            if (question == null)
            {
                return;
            }

            // Hidden questions are set to Gone, so the row takes no space in the list.
            _itemView.Visibility = question?.IsVisible == true ? ViewStates.Visible : ViewStates.Gone;
            _questionTextView.Text = question.QuestionText;
            _errorMessage.Text = question.ErrorMessage;

            // With no stored answer, the radio group's checked state is left as it is.
            if (question == null || question.Response == null)
            {
                return;
            }

            var isYesResponse = question?.Response?.Equals(_yesResponse, System.StringComparison.InvariantCultureIgnoreCase);
            if (isYesResponse == null)
            {
                return;
            }

            // Any answer other than the yes string selects the no label. With a yes string of
            // "Yes", a Response of "YES" checks YesLabel and "No" checks NoLabel.
            var responseText = isYesResponse == true ? QuestionView.YesLabel : QuestionView.NoLabel;
            RadioGroupExtensions.SetCheckedByText(_radioGroup, responseText);
        }

        public View GetErrorView()
        {
            return _errorMessage;
        }

        protected override void Dispose(bool disposing)
        {
            _radioGroup?.Dispose();
            _radioGroup = null;
            _questionTextView?.Dispose();
            _questionTextView = null;
            _errorMessage?.Dispose();
            _errorMessage = null;
            _itemView?.Dispose();
            _itemView = null;
            base.Dispose(disposing);
        }
    }
}
