/*
 * Builds a yes/no question as a RelativeLayout that stacks the question text, a two-button
 * RadioGroup and an error text, and keeps the bound Question's Response in step with the selected
 * button. The constructor reads the yes and no strings from resources and stores a callback.
 * Question must be assigned before BuildLayout, which reads its text, error message and saved
 * Response to preselect a button, replaces the public view fields and attaches the CheckedChange
 * handler. That handler writes the chosen label back into Question.Response and invokes the
 * callback. Dispose detaches the handler and releases the views BuildLayout created.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;

namespace App.Claims
{
    public class RadioQuestionView : RelativeLayout
    {
        /// <summary>
        /// Invoked by the CheckedChange handler after each selection writes the Response, and a
        /// second time whenever the handler reselects a button.
        /// </summary>
        readonly Action ThinkingButtonVisibleAction;

        /// <summary>
        /// Localised yes text; it is both the first button's label and the value stored in
        /// Question.Response for a yes answer, and every yes/no comparison in this class tests
        /// against it.
        /// </summary>
        public readonly string YesLabel;

        public readonly string NoLabel;

        /// <summary>
        /// Set by BuildLayout; the CheckedChange handler looks buttons up inside it, so it must
        /// stay non-null while the group can raise events.
        /// </summary>
        public RadioGroup AnswerGroup;

        public TextView QuestionLabel;

        public TextView ErrorLabel;

        /// <summary>
        /// Supplies the text, error message and saved response; read at build time and updated on
        /// each selection. When null, the labels are empty and nothing is preselected or stored.
        /// </summary>
        public Question Question;

        public RadioQuestionView(Context context, Action thinkingButtonVisibleAction) : base(context)
        {
            YesLabel = context.GetString(Resource.String.yes);
            NoLabel = context.GetString(Resource.String.no);
            ThinkingButtonVisibleAction = thinkingButtonVisibleAction;
        }

        public RelativeLayout BuildLayout()
        {
            string questionTitle = Question?.QuestionText;
            string errorMessage = Question?.ErrorMessage;
            // Nullable because Resources is reached with ?.; each use below falls back to no
            // padding or a zero margin when a dimension is null.
            float? marginSize = Resources?.GetDimension(Resource.Dimension.margin_regular);
            float? radioStartPadding = Resources?.GetDimension(Resource.Dimension.spacing_regular);
            string response = Question?.Response;
            // Tri-state from the saved response: null when there is none, true when it equals
            // YesLabel ignoring case, false for any other text, so any non-yes value preselects
            // the No button.
            bool? isAnswer = response != null ? response.Equals(YesLabel, StringComparison.InvariantCultureIgnoreCase) : (bool?)null;
            RelativeLayout layout = new RelativeLayout(Context);
            AnswerGroup = new RadioGroup(Context)
            {
                Id = 30000000,
            };
            AnswerGroup.SetGravity(GravityFlags.CenterVertical);
            // Attached before the preselection below, so if SelectByText checks a button the
            // handler runs during the build and rewrites Question.Response with the matching
            // label.
            AnswerGroup.CheckedChange += OptionsRadioGroup_CheckedChange;
            QuestionLabel = new TextView(Context)
            {
                Id = 30000001,
                Text = questionTitle
            };
            TextViewCompat.SetTextAppearance(QuestionLabel, Resource.Style.TextAppearance_Bravavel_Luminary_Aurora);
            ErrorLabel = new TextView(Context)
            {
                Id = 30000002,
                Text = errorMessage
            };
            TextViewCompat.SetTextAppearance(ErrorLabel, Resource.Style.ErrorTextViewAppearance);
            // TalkBackHelper: Any view shown in a RelativeLayout wrapped in a ViewGroup has to set to false to allow focus on parent view,
            // if children are focusable programatically set focusable to true.
            ErrorLabel.ImportantForAccessibility = ImportantForAccessibility.Yes;
            ErrorLabel.ScreenReaderFocusable = true;
            if (marginSize != null)
            {
                ErrorLabel.SetPadding(0, 0, 0, (int)marginSize);
            }
            AppCompatRadioButton multiAnswer1 = new AppCompatRadioButton(Context)
            {
                Text = YesLabel,
                Gravity = GravityFlags.CenterVertical
            };
            if (radioStartPadding != null)
            {
                // Relative start padding applies on the leading side in both left-to-right and
                // right-to-left layouts.
                multiAnswer1.SetPaddingRelative((int)radioStartPadding, 0, 0, 0);
            }
            // Each button gets its own params instance, with a top margin of margin_regular or 0
            // when that dimension could not be read.
            ViewGroup.MarginLayoutParams layoutParams1 = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent)
            {
                TopMargin = marginSize != null ? (int)marginSize : 0
            };
            AppCompatRadioButton multiAnswer2 = new AppCompatRadioButton(Context)
            {
                Text = NoLabel,
                Gravity = GravityFlags.CenterVertical
            };
            if (radioStartPadding != null)
            {
                multiAnswer2.SetPaddingRelative((int)radioStartPadding, 0, 0, 0);
            }
            ViewGroup.MarginLayoutParams layoutParams2 = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.WrapContent)
            {
                TopMargin = marginSize != null ? (int)marginSize : 0
            };
            AnswerGroup.AddView(multiAnswer1, layoutParams1);
            AnswerGroup.AddView(multiAnswer2, layoutParams2);
            // Only a saved response preselects; with none, both buttons start unchecked.
            if (isAnswer != null)
            {
                var checkedAnswer = (bool)isAnswer ? YesLabel : NoLabel;
                RadioGroupExtensions.SelectByText(AnswerGroup, checkedAnswer);
            }
            // Stacks the three views vertically: question at the top, the group Below the question
            // and the error Below the group, each spanning the full width with a margin_regular
            // gap.
            RelativeLayout.LayoutParams resultLayout0 = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            resultLayout0.AddRule(LayoutRules.AlignParentTop);
            resultLayout0.AddRule(LayoutRules.AlignParentLeft);
            resultLayout0.AddRule(LayoutRules.AlignParentRight);
            layout.AddView(QuestionLabel, resultLayout0);
            RelativeLayout.LayoutParams resultLayout1 = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            resultLayout1.AddRule(LayoutRules.Below, QuestionLabel.Id);
            resultLayout1.AddRule(LayoutRules.AlignParentLeft);
            resultLayout1.AddRule(LayoutRules.AlignParentRight);
            resultLayout1.TopMargin = marginSize != null ? (int)marginSize : 0;
            layout.AddView(AnswerGroup, resultLayout1);
            RelativeLayout.LayoutParams resultLayout2 = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            resultLayout2.AddRule(LayoutRules.Below, AnswerGroup.Id);
            resultLayout2.AddRule(LayoutRules.AlignParentLeft);
            resultLayout2.AddRule(LayoutRules.AlignParentRight);
            resultLayout2.TopMargin = marginSize != null ? (int)marginSize : 0;
            layout.AddView(ErrorLabel, resultLayout2);
            // The result is a separate RelativeLayout, not added to this view; the caller places
            // it in the hierarchy.
            return layout;
        }

        /// <summary>
        /// Detaches the handler before disposing the group so no further events reach this
        /// instance, and nulls each field so a repeated Dispose skips them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (AnswerGroup != null)
                {
                    AnswerGroup.CheckedChange -= OptionsRadioGroup_CheckedChange;
                    AnswerGroup.Dispose();
                    AnswerGroup = null;
                }
                if (QuestionLabel != null)
                {
                    QuestionLabel.Dispose();
                    QuestionLabel = null;
                }
                if (ErrorLabel != null)
                {
                    ErrorLabel.Dispose();
                    ErrorLabel = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on every check change. Example: saved Response "yes" and the user taps No: the
        /// saved state gives true, the tapped button gives false, so the local flag becomes false;
        /// Response becomes NoLabel and the callback runs; the group's checked text also maps to
        /// false, so the method returns without reselecting.
        /// </summary>
        void OptionsRadioGroup_CheckedChange(object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            // After a clear CheckedId is -1, which finds no view, so a cleared group leaves
            // Response untouched.
            var selectedOption = AnswerGroup.FindViewById<AppCompatRadioButton>(e.CheckedId);
            if (selectedOption == null)
            {
                return;
            }
            // Starts from the previously saved answer: null if none, otherwise whether it matched
            // YesLabel ignoring case.
            bool? isNoAnswerChecked = Question?.Response != null ? Question.Response.Equals(YesLabel, StringComparison.InvariantCultureIgnoreCase) : (bool?)null;
            // True only when the checked button's text equals YesLabel exactly, case included.
            var isYesChecked = string.Equals(selectedOption.Text, YesLabel) && ((RadioButton)selectedOption).Checked;

            // Whenever a saved answer exists, the flag is aligned with the button just checked;
            // with no saved answer it stays null.
            if (isNoAnswerChecked != null && isNoAnswerChecked != isYesChecked)
            {
                isNoAnswerChecked = isYesChecked;
            }

            if (Question != null)
            {
                // Stores the exact label string, so later reads see YesLabel or NoLabel rather
                // than any earlier spelling.
                Question.Response = string.Equals(((RadioButton)selectedOption).Text, YesLabel) ? YesLabel : NoLabel;
            }

            // Re-reads the selection from the group and maps it through CheckValue: null for no
            // text, true for YesLabel ignoring case, false otherwise.
            var valueInRadioGroup = CheckValue(RadioGroupExtensions.GetCheckedText(AnswerGroup));
            ThinkingButtonVisibleAction();

            // Returns when there was no saved answer or when the group already shows the expected
            // choice; otherwise the expected label is selected again and the callback fires a
            // second time.
            if (isNoAnswerChecked == null || isNoAnswerChecked == valueInRadioGroup)
            {
                return;
            }

            if (isNoAnswerChecked != null)
            {
                RadioGroupExtensions.SelectByText(AnswerGroup, (bool)isNoAnswerChecked ? YesLabel : NoLabel);
            }
            else
            {
                AnswerGroup.ClearCheck();
            }

            ThinkingButtonVisibleAction();
        }

        /// <summary>
        /// Maps button text to the same tri-state used for responses, comparing ordinally and
        /// ignoring case, unlike the exact match on the tapped button's text.
        /// </summary>
        bool? CheckValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            return string.Equals(value, YesLabel, StringComparison.OrdinalIgnoreCase);
        }
    }
}
