/*
 * Gives BottomButtonBar a second set of property names; every property reads and writes a base
 * member, so the view keeps no state of its own.
 */
using Android.Content;
using Android.Util;

namespace App.Claims
{
    /// <summary>
    /// The other version's name of <see cref="BottomButtonBar"/>, with its member names.
    /// </summary>
    public class ActionButtonView : BottomButtonBar
    {
        /// <summary>
        /// Android layout inflation calls this constructor when the view is declared in XML.
        /// </summary>
        public ActionButtonView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ActionButtonView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public ActionCommand PrimaryCommand
        {
            get => this.PrimaryClick;
            set => this.PrimaryClick = value;
        }

        public ActionCommand SecondaryCommand
        {
            get => this.SecondaryClick;
            set => this.SecondaryClick = value;
        }

        /// <summary>
        /// Variant and ButtonType both map to the base Style, so setting either one changes both.
        /// </summary>
        public Priority2 Variant
        {
            get => this.Style;
            set => this.Style = value;
        }

        public Priority2 ButtonType
        {
            get => this.Style;
            set => this.Style = value;
        }

        /// <summary>
        /// Title and Text both map to PrimaryText, so a value set through one reads back through
        /// the other.
        /// </summary>
        public string Title
        {
            get => this.PrimaryText;
            set => this.PrimaryText = value;
        }

        public string Subtitle
        {
            get => this.SecondaryText;
            set => this.SecondaryText = value;
        }

        public string Text
        {
            get => this.PrimaryText;
            set => this.PrimaryText = value;
        }

        /// <summary>
        /// Command and PrimaryCommand share the same PrimaryClick.
        /// </summary>
        public ActionCommand Command
        {
            get => this.PrimaryClick;
            set => this.PrimaryClick = value;
        }
    }
}
