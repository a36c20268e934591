/*
 * Renders one single-choice claim question inside a recycled list row. The constructor finds the
 * title and content container. Bind builds radio buttons, an optional free-text "other" field and
 * an error line into that container. Two event handlers write the user's choice back into the
 * bound question's Response and then call the supplied callback. Bind must run first, since both
 * handlers read the question field and the views it creates. Dispose unhooks both handlers and
 * releases every cached view.
 */
namespace App.Claims
{
    using System;
    using System.Linq;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using Google.Android.Material.TextField;
    using AndroidX.AppCompat.Widget;
    using AndroidX.Core.Widget;
    using AndroidX.RecyclerView.Widget;
    using Bravavel.Mobile.MyBravavel.Droid;

    /// <summary>
    /// Shows one ClaimQuestion as single-choice radio buttons, plus an optional free-text "other"
    /// input and an error line. Views are built once, on the first Bind, and then reused for later
    /// questions bound to this holder; they are built again when the options differ.
    /// </summary>
    public class QuestionViewHolder2 : RecyclerView.ViewHolder, IErrorViewProvider
    {
        /// <summary>
        /// An option equal to this placeholder becomes the "other" button, and it is the only thing
        /// that makes AddOtherInput build the free-text field.
        /// </summary>
        private const String OtherInputKey = "{OtherInput}";
        /// <summary>
        /// Localized text shown on the "other" button. OnCheckedChange and SelectByText find that
        /// button by comparing labels with this text, so a regular option with the same wording is
        /// handled as "other".
        /// </summary>
        private readonly String otherText;
        /// <summary>
        /// Called after a user action has written a new value into question.Response.
        /// </summary>
        private readonly Action onResponseChanged;

        private ClaimQuestion question;

        private RadioGroup radioGroup;
        private TextView titleView;
        private TextView errorView;
        private TextInputEditText otherEditText;
        private TextInputLayout otherInputLayout;
        private TextView otherLabel;
        private LinearLayout contentLayout;
        private View rootView;
        /// <summary>
        /// Set at the end of each full Bind. Cleared only when the options change, which forces the
        /// child views to be rebuilt.
        /// </summary>
        private Boolean isInitialized;
        /// <summary>
        /// The options the current buttons were built from, compared against the next question's
        /// options.
        /// </summary>
        private String[] boundOptions;

        /// <summary>
        /// Supplies the title and content container; Bind takes the container from it again each
        /// time it rebuilds.
        /// </summary>
        public readonly QuestionHeaderView resourceIds;

        public QuestionViewHolder2(View view, QuestionHeaderView headerView, Action responseChanged)
            : base(view)
        {
            resourceIds = headerView;

            rootView = view;
            onResponseChanged = responseChanged;

            // Stays null when the view or its context is missing, and then no button can match the
            // "other" label.
            otherText = rootView?.Context?.GetString(Resource.String.OtherInput);

            titleView = rootView?.FindViewById<TextView>(resourceIds.TitleText.Id);
            contentLayout = rootView?.FindViewById<LinearLayout>(resourceIds.ContentLayout.Id);
        }

        public void Bind(ClaimQuestion claimQuestion)
        {
            question = claimQuestion;

            // With a null question or view, the row keeps whatever the previous Bind put on
            // screen.
            if (question == null || rootView == null)
            {
                return;
            }

            titleView.Text = question.QuestionText;
            String errorMessage = question?.ErrorMessage;
            String[] options = question?.Options;
            // An empty response becomes null, so the selection step below is skipped for it.
            String response = !String.IsNullOrEmpty(question?.Response) ? question?.Response : null;

            rootView.Visibility = question.IsVisible ? ViewStates.Visible : ViewStates.Gone;
            // These stay null when resources are unavailable; padding is then skipped and margins
            // fall back to 0.
            Single? smallMargin = rootView?.Resources?.GetDimension(Resource.Dimension.default_small);
            Single? buttonPadding = rootView?.Resources?.GetDimension(Resource.Dimension.twenty_dp);
            String otherLabelText = rootView?.Context?.GetString(Resource.String.RadioButtonOptionOther);

            // The child views are created on the first Bind, and again when the options of the
            // rebound question differ. Other binds reuse the same buttons.
            if (isInitialized && !(boundOptions ?? Array.Empty<String>()).SequenceEqual(options ?? Array.Empty<String>()))
            {
                // The old views are detached and the "other" fields cleared so that AddOtherInput
                // can rebuild them. radioGroup and errorView are replaced below once isInitialized
                // is false.
                contentLayout.RemoveView(radioGroup);
                contentLayout.RemoveView(otherLabel);
                contentLayout.RemoveView(otherInputLayout);
                contentLayout.RemoveView(errorView);
                otherEditText = null;
                otherInputLayout = null;
                otherLabel = null;
                isInitialized = false;
            }

            // Recorded before any rebuild. For example, binding ["Yes","No"] after
            // ["Yes","No","{OtherInput}"] rebuilds the views, while binding equal arrays reuses
            // them.
            boundOptions = options;
            if (!isInitialized)
            {
                contentLayout = resourceIds.ContentLayout;
                radioGroup = new RadioGroup(rootView?.Context)
                {
                    Id = 30000000,
                    Orientation = Orientation.Vertical
                };
                // Attached before the buttons exist and before the saved response is restored, so
                // restoring a selection also runs the handler.
                radioGroup.CheckedChange += OnCheckedChange;

                AddRadioButtons(options, buttonPadding, smallMargin);
            }

            Boolean hasCustomResponse = false;
            if (!String.IsNullOrEmpty(response))
            {
                // Selecting a button here fires OnCheckedChange. On the first Bind
                // otherInputLayout is still null at this point, so that handler returns early for
                // the "other" button; any other button stores its label, which equals the response.
                RadioGroupExtensions.SelectByText(radioGroup, response);
                // When GetCheckedText returns null after the attempt, the saved response is taken
                // as text typed into "other". For example, "Cracked lid" matches no button label.
                hasCustomResponse = RadioGroupExtensions.GetCheckedText(radioGroup) == null;
            }

            // Views are added in a fixed order: radio group, then the "other" label and input,
            // then the error line.
            if (!isInitialized)
            {
                ViewGroup.MarginLayoutParams radioGroupParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                contentLayout.AddView(radioGroup, radioGroupParams);
                // On this first build, AddOtherInput itself restores a typed answer when
                // hasCustomResponse is true.
                AddOtherInput(options, otherLabelText, smallMargin, hasCustomResponse, response);

                errorView = new TextView(rootView?.Context)
                {
                    Id = 30000002,
                    Text = errorMessage,
                };
                TextViewCompat.SetTextAppearance(errorView, Resource.Style.CaptionText);
                if (smallMargin != null)
                {
                    errorView.SetPadding(0, (Int32)smallMargin, 0, (Int32)smallMargin);
                }

                ViewGroup.MarginLayoutParams errorParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                contentLayout.AddView(errorView, errorParams);
            }

            // Restores a typed answer when the existing views are reused; on a first build this
            // repeats what AddOtherInput already did.
            if (hasCustomResponse && otherEditText != null)
            {
                RadioGroupExtensions.SelectByText(radioGroup, otherText);
                otherEditText.Text = response;
                otherInputLayout.Visibility = ViewStates.Visible;
                otherLabel.Visibility = ViewStates.Visible;
            }

            // An empty message leaves the line Invisible rather than Gone, so it keeps its space
            // in the layout.
            errorView.ImportantForAccessibility = ImportantForAccessibility.Yes;
            errorView.ScreenReaderFocusable = true;
            errorView.Visibility = String.IsNullOrEmpty(errorMessage) ? ViewStates.Invisible : ViewStates.Visible;
            errorView.Text = errorMessage;
            isInitialized = true;
        }

        /// <summary>
        /// Null before the first full Bind and after Dispose.
        /// </summary>
        public View GetErrorView()
        {
            return errorView;
        }

        protected override void Dispose(Boolean disposing)
        {
            // Handlers are detached before the views are released below.
            if (radioGroup != null)
            {
                radioGroup.CheckedChange -= OnCheckedChange;
            }

            if (otherEditText != null)
            {
                otherEditText.TextChanged -= OnOtherTextChanged;
            }

            errorView?.Dispose();
            errorView = null;
            otherEditText?.Dispose();
            otherEditText = null;
            otherInputLayout?.Dispose();
            otherInputLayout = null;
            otherLabel?.Dispose();
            otherLabel = null;
            contentLayout?.Dispose();
            contentLayout = null;
            radioGroup?.Dispose();
            radioGroup = null;
            rootView?.Dispose();
            rootView = null;
            titleView?.Dispose();
            titleView = null;
            base.Dispose(disposing);
        }

        private void AddRadioButtons(String[] options, Single? padding, Single? topMargin)
        {
            // Null options leave the radio group empty.
            if (options == null)
            {
                return;
            }

            foreach (String option in options)
            {
                // The button text is what OnCheckedChange later stores, except for the "other"
                // button, whose selection stores the typed text instead.
                String label = option.Equals(OtherInputKey) ? otherText : option;

                AppCompatRadioButton radioButton = new AppCompatRadioButton(rootView?.Context)
                {
                    Text = label,
                    Gravity = GravityFlags.CenterVertical,
                };
                if (padding != null)
                {
                    // Start padding, which Android mirrors in right-to-left layouts.
                    radioButton.SetPaddingRelative((Int32)padding, 0, 0, 0);
                }

                ViewGroup.MarginLayoutParams buttonParams;
                radioGroup.AddView(radioButton, buttonParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
                {
                    TopMargin = topMargin != null ? (Int32)topMargin : 0,
                });
            }
        }

        private void AddOtherInput(String[] options, String labelText, Single? topMargin, Boolean isSelected, String response)
        {
            // Without the OtherInputKey option, otherLabel, otherEditText and otherInputLayout
            // stay null. OnCheckedChange then only writes the checked button label to
            // question.Response.
            if (!(options?.Contains(OtherInputKey) ?? false))
            {
                return;
            }

            otherLabel = new TextView(rootView?.Context)
            {
                Text = labelText,
                Visibility = ViewStates.Gone,
            };
            otherLabel.SetSingleLine(false);
            TextViewCompat.SetTextAppearance(otherLabel, Resource.Style.ErrorTheme);

            ViewGroup.MarginLayoutParams labelParams = new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent) { TopMargin = topMargin != null ? (Int32)topMargin : 0 };

            if (rootView != null)
            {
                otherEditText = new TextInputEditText(rootView?.Context);
                otherEditText.TextChanged += OnOtherTextChanged;
                otherInputLayout = new TextInputLayout(rootView?.Context)
                {
                    Id = 30000003,
                    Visibility = ViewStates.Gone,
                    HintEnabled = false,
                };
                otherInputLayout.AddView(otherEditText);
            }

            contentLayout.AddView(otherLabel, labelParams);
            contentLayout.AddView(otherInputLayout);

            // isSelected is Bind's hasCustomResponse.
            if (!isSelected)
            {
                return;
            }

            RadioGroupExtensions.SelectByText(radioGroup, otherText);
            otherEditText!.Text = response;
            otherInputLayout.Visibility = ViewStates.Visible;
            otherLabel.Visibility = ViewStates.Visible;
        }

        private void OnOtherTextChanged(Object sender, TextChangedEventArgs e)
        {
            // Read through the layout's EditText, which is otherEditText once it has been added.
            String response = otherInputLayout?.EditText?.Text;
            question.Response = response;
            if (errorView == null)
            {
                return;
            }

            errorView.Text = question.ErrorMessage;
            // The error shows only while the field is empty. Typing "a" hides it, and clearing the
            // text shows question.ErrorMessage again.
            errorView.Visibility = String.IsNullOrEmpty(response) ? ViewStates.Visible : ViewStates.Invisible;

            onResponseChanged();
        }

        private void OnCheckedChange(Object sender, RadioGroup.CheckedChangeEventArgs e)
        {
            AppCompatRadioButton checkedButton = radioGroup?.FindViewById<AppCompatRadioButton>(e.CheckedId);

            // Returns with no button, for example when the group is cleared. It also returns for
            // the "other" button while its input does not exist yet, as during the first Bind.
            if (checkedButton == null || (otherInputLayout == null && checkedButton.Text == otherText))
            {
                return;
            }

            if (checkedButton.Text == otherText)
            {
                // The field is revealed and focused only when it was hidden; later checks of
                // "other" leave focus alone.
                if (otherInputLayout.Visibility != ViewStates.Visible)
                {
                    otherLabel.Visibility = ViewStates.Visible;
                    otherInputLayout.Visibility = ViewStates.Visible;
                    otherInputLayout?.EditText?.RequestFocus();
                }

                // Response takes the typed text, which may be empty, and never the "other" label
                // itself.
                question.Response = otherInputLayout?.EditText?.Text;
                if (errorView == null)
                {
                    return;
                }

                errorView.Text = question.ErrorMessage;
                // Unlike the text handler, this depends only on whether the question has a
                // message.
                errorView.Visibility = !String.IsNullOrEmpty(question.ErrorMessage) ? ViewStates.Visible : ViewStates.Invisible;
                onResponseChanged();
            }
            else
            {
                // The hidden field keeps its text, so checking "other" again puts that text back
                // into Response.
                if (otherInputLayout != null && otherInputLayout.Visibility != ViewStates.Gone)
                {
                    otherLabel.Visibility = ViewStates.Gone;
                    otherInputLayout.Visibility = ViewStates.Gone;
                    otherInputLayout?.EditText?.ClearFocus();
                }

                // Stores the label as shown, for example "Yes".
                question.Response = checkedButton.Text;
                onResponseChanged();
            }
        }
    }
}
