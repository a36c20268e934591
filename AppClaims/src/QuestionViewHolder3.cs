/*
 * Holds the widgets of a text-answer question row, which it locates through the ids of the views
 * built by its TextAnswerView. Bind copies the question's prompt, stored response and error into
 * those widgets and hides the row when the question is not visible. GetErrorView exposes the
 * answer layout as the view that carries the error.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class QuestionViewHolder3 : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder, IErrorViewProvider
    {
        private TextView promptText;
        private TextInputLayout answerLayout;
        private TextInputEditText answerInput;
        private View rootView;

        /// <summary>
        /// QuestionAdapter sets Binder.Question before each call to Bind.
        /// </summary>
        public readonly TextAnswerView Binder;

        public QuestionViewHolder3(View itemView, TextAnswerView binder)
            : base(itemView)
        {
            Binder = binder;

            rootView = itemView;
            // The item view wraps the binder's built view, so the lookups search within it using
            // the ids of the binder's own views.
            promptText = rootView.FindViewById<TextView>(Binder.PromptText.Id);
            answerInput = rootView.FindViewById<TextInputEditText>(Binder.AnswerInput.Id);
            answerLayout = rootView.FindViewById<TextInputLayout>(Binder.AnswerLayout.Id);
        }

        public void Bind(ClaimQuestion question)
        {
            if (question == null)
            {
                return;
            }

            rootView.Visibility = question.IsVisible ? ViewStates.Visible : ViewStates.Gone;

            promptText.Text = question.QuestionText;
            // Writes the stored response on every bind, which replaces any text left in a recycled
            // view from an earlier question.
            answerInput.Text = question.Response;
            // A null ErrorMessage clears any error shown earlier.
            answerLayout.Error = question.ErrorMessage;
            answerLayout.ImportantForAccessibility = ImportantForAccessibility.Yes;
            answerLayout.ScreenReaderFocusable = true;
        }

        public View GetErrorView()
        {
            // The layout is returned, rather than the input, because Bind sets the error on the
            // layout.
            return answerLayout;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes each cached wrapper and nulls it, and the null-conditional calls skip
            // wrappers that are already gone.
            promptText?.Dispose();
            promptText = null;

            answerLayout?.Dispose();
            answerLayout = null;

            answerInput?.Dispose();
            answerInput = null;

            rootView?.Dispose();
            rootView = null;

            base.Dispose(disposing);
        }
    }
}
