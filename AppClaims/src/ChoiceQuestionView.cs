/*
 * Builds a yes/no radio question as a standalone RelativeLayout and writes the user's choice back
 * into the attached ClaimQuestion. Set Question before calling BuildLayout. BuildLayout reads the
 * question text, the error message and any stored Response, and creates the views, which it also
 * keeps in public fields. When the selection changes, the CheckedChange handler stores one of the
 * two localized labels as the Response and calls the onChangeValue callback. It can then re-select
 * a button and call the callback again. Dispose detaches that handler before releasing the views.
 */
using System;
using System.Text;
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
    public class ChoiceQuestionView : RelativeLayout
    {
        /// <summary>
        /// Callback run after each change to the selection. It may run twice for one change when
        /// the handler re-selects a button.
        /// </summary>
        private readonly Action onChangeValue;
        /// <summary>
        /// Read once from resources at construction. They serve both as button text and as the
        /// stored Response values, so a saved answer only matches while these labels stay the same.
        /// </summary>
        public readonly string YesLabel;
        public readonly string NoLabel;
        public Android.Widget.RadioGroup OptionGroup;
        public Android.Widget.TextView QuestionText;
        public Android.Widget.TextView ErrorText;
        public ClaimQuestion Question;

        public ChoiceQuestionView(Context context, Action onChangeValue) : base(context)
        {
            
            // config var
            this.YesLabel = context.GetString(Resource.String.plusHealthProgram_yes);
            this.NoLabel = context.GetString(Resource.String.plusHealthProgram_no);
            this.onChangeValue = onChangeValue;
            
        }
        
        public Android.Widget.RelativeLayout BuildLayout()
        {
            
            // Each value is null when Question is unset, so the texts can be empty and no button
            // is preselected.
            var question = this.Question?.QuestionText;
            var errorMessage = this.Question?.ErrorMessage;
            // GetDimension returns pixels as a float. Later casts to int truncate it, so 16.5
            // becomes 16.
            var outerSpace = this.Resources?.GetDimension(Resource.Dimension.gcss_default_space);
            var innerSpace = this.Resources?.GetDimension(Resource.Dimension.gcss_small_x1_space);
            
            // The result has three states. It is null when there is no Response, true when the
            // Response equals YesLabel ignoring case (so "YES" matches "Yes"), and false for any
            // other text, which selects No.
            var isYesChecked = this.Question?.Response?.Equals(this.YesLabel, StringComparison.InvariantCultureIgnoreCase);

            // Create view
            var result = new Android.Widget.RelativeLayout(this.Context);
            
            // Fixed ids are needed because the RelativeLayout rules below position views by id.
            this.OptionGroup = new Android.Widget.RadioGroup(this.Context) {Id = 30000000};
            this.OptionGroup.SetGravity(Android.Views.GravityFlags.CenterVertical);
            // The handler is attached before the initial selection. If that selection raises
            // CheckedChange, the handler runs during the build, rewriting Response and calling
            // onChangeValue.
            this.OptionGroup.CheckedChange += FcvHealthProgramSelector_CheckedChange;
            
            
            this.QuestionText = new Android.Widget.TextView(this.Context)
            {
                Id = 30000001,
                Text = question
            };
            TextViewCompat.SetTextAppearance(this.QuestionText, Resource.Style.GCSS_Subhead1_Dark);
            
            this.ErrorText = new Android.Widget.TextView(this.Context)
            {
                Id = 30000002,
                Text = errorMessage
            };
            TextViewCompat.SetTextAppearance(this.ErrorText, Resource.Style.GCSS_White_Overline);
            this.ErrorText.ImportantForAccessibility = ImportantForAccessibility.Yes;
            this.ErrorText.ScreenReaderFocusable = true;
            if (outerSpace != null)
            {
                // The bottom padding leaves space under the error text for the next view.
                this.ErrorText.SetPadding(0, 0, 0, (int?) outerSpace.Value ?? 0);
            }

            var radioButtonYes = new AppCompatRadioButton(this.Context);
            radioButtonYes.Text = this.YesLabel;
            radioButtonYes.Gravity = Android.Views.GravityFlags.CenterVertical;
            
            if(innerSpace != null)
            {
                radioButtonYes.SetPaddingRelative((int?) innerSpace.Value ?? 0, 0, 0, 0);
            }
            
            var radioButtonYesLayoutParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                TopMargin = outerSpace.HasValue ? (int) outerSpace : 0
            };

            var radioButtonNo = new AppCompatRadioButton(this.Context);
            radioButtonNo.Text = this.NoLabel;
            radioButtonNo.Gravity = Android.Views.GravityFlags.CenterVertical;
            
            if(innerSpace != null)
            {
                radioButtonNo.SetPaddingRelative((int?) innerSpace.Value ?? 0, 0, 0, 0);
            }
            
            var radioButtonNoLayoutParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            {
                TopMargin = outerSpace.HasValue ? (int) outerSpace : 0
            };
            
            this.OptionGroup.AddView(radioButtonYes, radioButtonYesLayoutParams);
            this.OptionGroup.AddView(radioButtonNo, radioButtonNoLayoutParams);
            
            // A null value leaves both buttons unchecked until the user chooses.
            if(isYesChecked != null) {
                var answerToCheck = isYesChecked is true ? this.YesLabel : this.NoLabel;
                this.OptionGroup.SelectByText(answerToCheck);
            }

            var labelTextParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            labelTextParams.AddRule(LayoutRules.AlignParentTop);
            labelTextParams.AddRule(LayoutRules.AlignParentLeft);
            labelTextParams.AddRule(LayoutRules.AlignParentRight);
            result.AddView(this.QuestionText, labelTextParams);

            var radioGroupParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Places the group under the question text, and the error text is then placed under
            // the group, stacking all three vertically.
            radioGroupParams.AddRule(LayoutRules.Below, this.QuestionText.Id);
            radioGroupParams.AddRule(LayoutRules.AlignParentLeft);
            radioGroupParams.AddRule(LayoutRules.AlignParentRight);
            radioGroupParams.TopMargin = outerSpace.HasValue ? (int) outerSpace : 0;
            result.AddView(this.OptionGroup, radioGroupParams);
            
            var errorLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            errorLayoutParams.AddRule(LayoutRules.Below, this.OptionGroup.Id);
            errorLayoutParams.AddRule(LayoutRules.AlignParentLeft);
            errorLayoutParams.AddRule(LayoutRules.AlignParentRight);
            errorLayoutParams.TopMargin = outerSpace.HasValue ? (int) outerSpace : 0;
            result.AddView(this.ErrorText, errorLayoutParams);
            
            return result;
        }
        
        /// <summary>
        /// Unsubscribing first keeps the handler from running against the disposed group. Nulling
        /// the fields makes a second Dispose skip the work.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            
            if (disposing)
            {
                if (this.OptionGroup != null)
                {
                    this.OptionGroup.CheckedChange -= FcvHealthProgramSelector_CheckedChange;
                    this.OptionGroup.Dispose();
                    this.OptionGroup = null;
                }
                if (this.QuestionText != null)
                {
                    this.QuestionText.Dispose();
                    this.QuestionText = null;
                }
                if (this.ErrorText != null)
                {
                    this.ErrorText.Dispose();
                    this.ErrorText = null;
                }
            }
            
            base.Dispose(disposing);
            
        }

        private void FcvHealthProgramSelector_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // Returns early when the reported id matches no radio button in the group, for example
            // when the selection is cleared.
            var radioButton = this.OptionGroup.FindViewById<AppCompatRadioButton>(e.CheckedId);  
            if (radioButton is null) 
            {
                return;
            }
            
            // This is the stored answer before this change: null when none exists, true for Yes
            // and false otherwise.
            var previousValue = this.Question?.Response?.Equals(this.YesLabel, StringComparison.InvariantCultureIgnoreCase);

            // This comparison is case-sensitive, unlike the one above. It is true only when the
            // reported button shows YesLabel and is checked.
            var newValue = radioButton.Text == this.YesLabel && radioButton.Checked;

            // When a stored answer exists, previousValue ends up equal to newValue. Tapping Yes
            // over a stored No gives false, then true.
            if( previousValue != null)
            {
                if(previousValue != newValue)
                {
                    previousValue = newValue;
                }
            }

            if (this.Question is not null)
            {
                // Any button whose text is not exactly YesLabel is stored as NoLabel.
                this.Question.Response = radioButton.Text == this.YesLabel ? this.YesLabel : this.NoLabel;
            }

            var currentValueAnswer = this.OptionGroup.GetCheckedText();
            var currentValue = this.ValidateSelector(currentValueAnswer);

            this.onChangeValue();

            // The method returns unless the group's checked text disagrees with previousValue. For
            // example, after tapping Yes the checked text is Yes, currentValue is true and
            // matches, so nothing more happens.
            if(previousValue == null || previousValue == currentValue)
            {
                return;
            }

            // Re-selecting the group raises CheckedChange again.
            var textToCheck = previousValue is true ? this.YesLabel : this.NoLabel;
            this.OptionGroup.SelectByText(textToCheck);
            this.onChangeValue();
        }
        
        /// <summary>
        /// Returns null for null or empty input, true when the value equals YesLabel ignoring case
        /// (so "yes" matches "Yes"), and false for anything else.
        /// </summary>
        private bool? ValidateSelector(string? value)
        {
            return string.IsNullOrEmpty(value)? null: string.Equals(value, this.YesLabel, StringComparison.OrdinalIgnoreCase);
        }
    }
}
