/*
 * Builds a question that only shows text: a vertical LinearLayout holding the Question's title,
 * with no answer input. BuildTextQuestionLayout must run after Question is set and returns the
 * container, which Dispose later releases together with the label.
 */
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;

namespace App.Claims
{
    public class TextQuestionView : LinearLayout
    {
        public TextView questionLabel;

        public LinearLayout optionsContainer;

        /// <summary>
        /// Only QuestionText is read; a null Question leaves the label empty.
        /// </summary>
        public Question Question;

        public TextQuestionView(Context context) : base(context)
        {
        }

        public LinearLayout BuildTextQuestionLayout()
        {
            string questionTitle = Question?.QuestionText;
            optionsContainer = new LinearLayout(Context)
            {
                Orientation = Orientation.Vertical,
                ClipToOutline = true
            };
            questionLabel = new TextView(Context)
            {
                Id = 30000001,
                Text = questionTitle
            };
            TextViewCompat.SetTextAppearance(questionLabel, Resource.Style.TextAppearance_Bravavel_Luminary_Aurora);
            // No margins are set, so the label simply fills the container's width and wraps its
            // text height.
            ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent);
            optionsContainer.AddView(questionLabel, layoutParams);
            // The container is returned rather than added to this view; the caller places it,
            // while this view keeps the reference for Dispose.
            return optionsContainer;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (questionLabel != null)
                {
                    questionLabel.Dispose();
                    questionLabel = null;
                }
                if (optionsContainer != null)
                {
                    optionsContainer.Dispose();
                    optionsContainer = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
