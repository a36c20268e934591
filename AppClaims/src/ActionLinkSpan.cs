/*
 * A clickable text span that draws its text in a fixed colour with no underline and runs a
 * supplied callback when tapped.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Color = Android.Graphics.Color;

namespace App.Claims
{
	public class ActionLinkSpan : Android.Text.Style.ClickableSpan
	{
		private readonly Android.Graphics.Color color;
		private Action actionOnClick;

		/// <summary>
		/// Uses blue as the link colour when none is given.
		/// </summary>
		public ActionLinkSpan(Action actionOnClick)
            : this(Android.Graphics.Color.Blue, actionOnClick)
		{
		}

        /// <summary>
        /// Sets neither a colour nor a callback, so a click on a span built this way does nothing.
        /// </summary>
        public ActionLinkSpan(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public ActionLinkSpan(Color color, Action actionOnClick)
		{
			this.color = color;
			this.actionOnClick = actionOnClick;
		}

		/// <summary>
		/// A missing callback turns the click into a no-op.
		/// </summary>
		public override void OnClick(View widget)
		{
			if (this.actionOnClick == null)
			{
				return;
			}

			this.actionOnClick();
		}

		/// <summary>
		/// Replaces the default link styling each time the span is drawn: the underline is turned
		/// off and the stored colour is used.
		/// </summary>
		public override void UpdateDrawState(TextPaint paint)
		{
			paint.UnderlineText = false;
			paint.Color = this.color;
		}

        protected override void Dispose(bool disposing)
        {
            // Dropping the callback releases whatever it captured, and any later click does
            // nothing.
            this.actionOnClick = null!;
            base.Dispose(disposing);
        }
    }
}
