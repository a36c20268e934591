/*
 * Draws a short code of up to four characters stacked vertically, one character per row, near the
 * right edge of a bordered button. Layout attributes can supply the text, colour and an optional
 * fixed size. Each layout splits the height into equal rows and picks a text size. Each draw then
 * centres every character in its row, so layout must have run before drawing.
 */
using Android.Runtime;

namespace App.Claims
{
	[Register ("bravavel/mobile/mybupa/droid/controls/PinButton")]
	public class PinButton2 : BorderButton {
		/// <summary>
		/// Holds at most four characters; the Text setter enforces this.
		/// </summary>
		string text;
		float rowHeight;
		float halfRowHeight;
		float textX;
		float verticalPadding;
		float horizontalOffset;
		float textMargin;
		Android.Graphics.Paint textPaint;
		Android.Graphics.Color textColor;
		float? textSize;

		public PinButton2 (System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
			: base (handle, transfer)
		{
		}

		public PinButton2 (Android.Content.Context context) : base (context)
		{
			Initialize (null);
		}

		public PinButton2 (Android.Content.Context context, Android.Util.IAttributeSet attrs) : base (context, attrs)
		{
			Initialize (attrs);
		}

		public PinButton2 (Android.Content.Context context, Android.Util.IAttributeSet? attrs, int defStyleAttr) : base (context, attrs, defStyleAttr)
		{
			Initialize (attrs);
		}

		public string Text {
			get {
				return text;
			}

			set {
				// Null and empty values are accepted and make layout and drawing skip their work.
				if (!string.IsNullOrEmpty (value) && value.Length > 4)
					throw new System.Exception (ResourceStrings.GetString (3181));

				text = value;
			}
		}

		public Android.Graphics.Color TextColor {
			get {
				return textColor;
			}

			set {
				textColor = value;
			}
		}

		public float? TextSize {
			get {
				return textSize;
			}

			set {
				textSize = value;
			}
		}

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
			base.OnLayout (changed, left, top, right, bottom);
			// With no text there are no rows, so the row values keep their previous values and no
			// division by zero occurs.
			var c = string.IsNullOrEmpty (Text) ? 0 : Text.Length;
			if (c <= 0) {
				return;
			}

			// For example, a 200 px height, 10 px vertical padding and four characters give rows
			// of (200 − 20) / 4 = 45 px, with centres 22.5 px into each row.
			rowHeight = (base.Height - 2f * verticalPadding) / c;
			halfRowHeight = rowHeight / 2f;
			textX = base.Width - horizontalOffset;

			var d = TextSize;
			if (d.HasValue) {
				textPaint.TextSize = TextSize!.Value;
				return;
			}

			// With no explicit size, the font grows until the text reaches the row height less the
			// margin, leaving a small gap between stacked characters.
			textPaint.TextSize = CalculateTextSize (rowHeight - textMargin, textPaint);
		}

		protected override void OnDraw (Android.Graphics.Canvas canvas)
		{
			base.OnDraw (canvas);
			// Views shorter than 30 px draw only the base button.
			if (string.IsNullOrEmpty (Text) || base.Height < 30f) {
				return;
			}

			var b = new Android.Graphics.Rect ();
			for (int c = 0; c < Text.Length; c++) {
				char d = Text [c];
				string e = d.ToString ();
				textPaint.GetTextBounds (e, 0, 1, b);
				// Centres each glyph horizontally on textX, using its own measured bounds, so
				// narrow and wide characters share one column.
				float f = textX - b.Width () / 2 - 1f;
				// The baseline sits half the glyph height below the row centre, so the glyph looks
				// vertically centred in row c.
				float g = verticalPadding + c * rowHeight + halfRowHeight + b.Height () / 2;
				canvas.DrawText (e, f, g, textPaint);
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				if (textPaint != null) {
					textPaint.Dispose ();
					textPaint = null;
				}
			}

			base.Dispose (disposing);
		}

		private void Initialize (Android.Util.IAttributeSet? attrs)
		{
			// With no attributes, the text, colour and size keep their defaults.
			if (attrs != null) {
				var b = this.Resources.ObtainAttributes (attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.PinButton);
				// Goes through the Text setter, so a layout value longer than four characters
				// throws here.
				Text = b.GetString (1);
				TextColor = b.GetColor (0, Android.Graphics.Color.White.ToArgb ());
				if (b.HasValue (2)) {
					// Only set when the attribute is present; otherwise TextSize stays null and
					// OnLayout sizes the text automatically.
					TextSize = b.GetDimension (2, 41f);
				}
			}

			textPaint = new Android.Graphics.Paint ();
			textPaint.Color = TextColor;
			verticalPadding = DisplayExtensions.DpToPixels (5f);
			horizontalOffset = DisplayExtensions.DpToPixels (15f);
			textMargin = DisplayExtensions.DpToPixels (2f);
		}

		/// <summary>
		/// Tries integer sizes 1, 2, 3… on the paint and returns the first whose bounds for the
		/// whole Text are at least maxHeight tall. If size 1 already reaches maxHeight, it returns
		/// 1.
		/// </summary>
		private float CalculateTextSize (float maxHeight, Android.Graphics.Paint paint)
		{
			var b = 0;
			var g = new Android.Graphics.Rect ();
			for (; ;) {
				paint.TextSize = (float) (b = b + 1);
				paint.GetTextBounds (Text, 0, Text.Length, g);
				if (g.Height () < maxHeight) {
					continue;
				}

				return (float) b;
			}
		}
	}
}
