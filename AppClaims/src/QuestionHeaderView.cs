/*
 * Builds a vertical LinearLayout containing only the question's title text, taken from Question,
 * which must be set before BuildView. The returned layout is a new view, not this one, and its
 * children are also kept in public fields so Dispose can release them.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class QuestionHeaderView : LinearLayout
    {
        public Android.Widget.TextView TitleText;
        public Android.Widget.LinearLayout ContentLayout;
        public ClaimQuestion Question;

        public QuestionHeaderView(Context context) : base(context)
        {
        }
        
        public LinearLayout BuildView()
        { 
            // Zero keeps the title flush with the top of the content layout.
            var topMargin = 0;
            
            var question = this.Question?.QuestionText;

            // The title text is null when Question is unset, so the layout then shows an empty
            // title.
            this.TitleText = new Android.Widget.TextView(this.Context)
            {
                Id = 30000001,
                Text = question
            };
            TextViewCompat.SetTextAppearance(this.TitleText, Resource.Style.GCSS_Subhead1_Dark);
            
            // ClipToOutline makes children draw only inside the layout's outline.
            this.ContentLayout = new LinearLayout(this.Context)
            {
                Orientation = Orientation.Vertical,
                ClipToOutline = true
            };
    
            var animateceSelectoParms = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                TopMargin = topMargin
            };
            
            this.ContentLayout.AddView(this.TitleText, animateceSelectoParms);
            
            return this.ContentLayout; 
        }

        /// <summary>
        /// Both fields are nulled whether or not they held a view, so a repeated Dispose skips the
        /// release calls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.TitleText != null)
                {
                    this.TitleText.Dispose();
                }
                this.TitleText = null;
                if (this.ContentLayout != null)
                {
                    this.ContentLayout.Dispose();
                }
                this.ContentLayout = null;
            }

            base.Dispose(disposing);
        }
    }
}
