/*
 * Builds a vertical LinearLayout with the question prompt above a Material text field, prefilled
 * from Question.Response. Each edit writes the field's text back into Question.Response and
 * refreshes the field's error from Question.ErrorMessage. Set Question before calling BuildView.
 * The built views are kept in public fields for the edit handler and for Dispose, which detaches
 * the handler before releasing them.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class TextAnswerView : LinearLayout
    {
        public Google.Android.Material.TextField.TextInputLayout AnswerLayout;
        public Google.Android.Material.TextField.TextInputEditText AnswerInput;
        public Android.Widget.TextView PromptText;
        public ClaimQuestion Question;

        public TextAnswerView(Context context) : base(context)
        {
        }
        
        public LinearLayout BuildView()
        {
            
            var question = this.Question?.QuestionText;
            var errorMessage = this.Question?.ErrorMessage;
            var response = this.Question?.Response;

            var animateceView = new LinearLayout(this.Context)
            {
                Orientation = Orientation.Vertical
            };
            
            // The outer layout fills the parent's width and wraps its content's height.
            animateceView.LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            // GenerateViewId returns an id not used by other generated ids.
            this.PromptText = new Android.Widget.TextView(this.Context)
            {
                Id = Android.Views.View.GenerateViewId(),
                Text = question
            };
            TextViewCompat.SetTextAppearance(this.PromptText, Resource.Style.GCSS_Subhead1_Dark);
            // Allows long questions to wrap onto several lines.
            this.PromptText.SetSingleLine(false);
            var lableTextParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            animateceView.AddView(this.PromptText, lableTextParams);

            // Without a Context, only the prompt is returned. AnswerInput and AnswerLayout stay
            // unset, and no edit handler is attached.
            if(this.Context is null)
            {
                return animateceView;
            }
                      
            // The text is filled in before TextChanged is subscribed, so loading the stored
            // response does not write it back or refresh the error.
            this.AnswerInput = new Google.Android.Material.TextField.TextInputEditText(this.Context)
            {
                Id = Android.Views.View.GenerateViewId(),
                Text = response
            };
            this.AnswerInput.TextChanged += FcvSmallInput_TextChanged;

           var inputNumberParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            var textSmallInputLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            // The hint is turned off because the question already shows in the prompt above the
            // field.
            this.AnswerLayout = new Google.Android.Material.TextField.TextInputLayout(this.Context)
            {
                Id = Android.Views.View.GenerateViewId(),
                HintEnabled = false
            };

            // An initial error is set only when a message exists, so an empty message leaves the
            // field without an error.
            if(!string.IsNullOrEmpty(errorMessage)){
                this.AnswerLayout.Error = errorMessage;
            }
            this.AnswerLayout.SetErrorTextAppearance(Resource.Style.GCSS_White_Overline);
            
            this.AnswerLayout.AddView(this.AnswerInput, inputNumberParams);
            animateceView.AddView(this.AnswerLayout, textSmallInputLayoutParams);

            return animateceView;
        }
        
        /// <summary>
        /// The handler is removed before AnswerInput is disposed, so it cannot fire on a released
        /// view. Nulling each field makes a repeated Dispose skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            
            if (disposing)
            {
                if (this.AnswerInput != null)
                {
                    this.AnswerInput.TextChanged -= FcvSmallInput_TextChanged;
                    this.AnswerInput.Dispose();
                    this.AnswerInput = null;
                }
                if (this.AnswerLayout != null)
                {
                    this.AnswerLayout.Dispose();
                    this.AnswerLayout = null;
                }
                if (this.PromptText != null)
                {
                    this.PromptText.Dispose();
                    this.PromptText = null;
                }
            }
            
            base.Dispose(disposing);
            
        }

        /// <summary>
        /// This runs on every text change. ErrorMessage is read again after Response is stored, so
        /// the field shows the question's current message, and a null message clears the displayed
        /// error. When Question is null, edits are not saved.
        /// </summary>
        private void FcvSmallInput_TextChanged(object? sender, TextChangedEventArgs e)
        {
            
            var value = this.AnswerInput.Text;
            if(this.Question is not null)
            {
                this.Question.Response = value;
                this.AnswerLayout.Error = this.Question?.ErrorMessage;
            }
        }
    }
}
