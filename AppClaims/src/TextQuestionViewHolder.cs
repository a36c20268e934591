namespace App.Claims
{
    using Android.Animation;
    using Android.Graphics;
    using Android.Text;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using AndroidX.RecyclerView.Widget;
    using Google.Android.Material.TextField;

    /// <summary>
    /// A Custom <see cref="RecyclerView.ViewHolder"/> Implementation.
    /// </summary>
    public class TextQuestionViewHolder : RecyclerView.ViewHolder, IErrorViewProvider
    {
        /// <summary>
        /// Represents a header text view.
        /// </summary>
        private TextView componentHeader;

        /// <summary>
        /// Represents a inputfield layout.
        /// </summary>
        private TextInputLayout inputFieldLayout;

        /// <summary>
        /// Represents a input field textview.
        /// </summary>
        private TextInputEditText inputFieldText;

        /// <summary>
        /// Represents a parent container.
        /// </summary>
        private View parentContainer;

        /// <summary>
        /// Represents a <see cref="TextInputQuestionView"/> class.
        /// </summary>
        public readonly TextInputQuestionView Layout;

        /// <summary>
        /// Initializes a new instance of the <see cref="TextQuestionViewHolder"/> class.
        /// </summary>
        /// <param name="view">The <see cref="View"/> container view.</param>
        /// <param name="stringContainer">The <see cref="TextInputQuestionView"/> container string view.</param>
        public TextQuestionViewHolder(View view, TextInputQuestionView stringContainer)
            : base(view)
        {
            this.Layout = stringContainer;

            this.parentContainer = view;
            // The views are found by the ids TextInputQuestionView gave them, so those ids must be
            // set and unique inside the container before this runs.
            this.inputFieldText = this.parentContainer.FindViewById<TextInputEditText>(this.Layout.answerEditText.Id);
            this.inputFieldLayout = this.parentContainer.FindViewById<TextInputLayout>(this.Layout.errorInputLayout.Id);
            this.componentHeader = this.parentContainer.FindViewById<TextView>(this.Layout.labelView.Id);
        }

        /// <summary>
        /// Bind view.
        /// </summary>
        /// <param name="claimQuestion">The <see cref="Question"/> claim question.</param>
        public void Bind(Question claimQuestion)
        {
            if (claimQuestion == null)
            {
                return;
            }

            // The adapter binds visible questions only, so Gone here only matters if a question
            // turns hidden without the list being refreshed.
            this.parentContainer.Visibility = claimQuestion.IsVisible ? ViewStates.Visible : ViewStates.Gone;

            this.componentHeader.Text = claimQuestion.QuestionText;
            // Setting Text on rebind replaces whatever the field showed, so a typed answer
            // survives recycling only if it was written to Response.
            this.inputFieldText.Text = claimQuestion.Response;
            this.inputFieldLayout.ImportantForAccessibility = ImportantForAccessibility.Yes;

            this.inputFieldLayout.ScreenReaderFocusable = true;
            // A null ErrorMessage clears any error left from the question this holder showed
            // before.
            this.inputFieldLayout.Error = claimQuestion.ErrorMessage;
        }

        /// <inheritdoc/>
        public View GetErrorView()
        {
            // Returns the layout, not the edit text, so callers focus or scroll to the whole field
            // with its error line.
            return this.inputFieldLayout;
        }

        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing">A value indicating whether the dispose.</param>
        protected override void Dispose(bool disposing)
        {
            this.componentHeader?.Dispose();
            this.componentHeader = null;

            this.inputFieldLayout?.Dispose();
            this.inputFieldLayout = null;

            this.inputFieldText?.Dispose();
            this.inputFieldText = null;

            this.parentContainer?.Dispose();
            this.parentContainer = null;

            base.Dispose(disposing);
        }
    }
}
