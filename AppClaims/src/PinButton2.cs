/*
 * Draws up to four characters stacked top to bottom in equal-height slots near the right edge of a
 * bordered button. Initialize reads the styled attributes, creates the paint, and converts the
 * fixed dp paddings to pixels. On each layout pass, OnLayout splits the usable height into one
 * slot per character and sets the paint's text size. OnDraw then centres each character in its
 * slot using that geometry, so it relies on OnLayout having run first.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;

namespace App.Claims
{
    [Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/PinButton")]
    public class PinButton2 : BorderButton
    {
        private string text;
        /// <summary>
        /// Height of one character slot, recomputed in OnLayout from the view height and the
        /// character count.
        /// </summary>
        private float pinHeight;
        private float halfPinHeight;
        private float textCenterX;
        private float verticalPadding;
        private float rightOffset;
        private float textMargin;
        private Paint textPaint;
        private Color textColor;
        /// <summary>
        /// Null means the text size is derived from the slot height in OnLayout; a value fixes the
        /// size.
        /// </summary>
        private float? textSize;

        public PinButton2(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public PinButton2(Context context)
            : base(context)
        {
            Initialize(null);
        }

        public PinButton2(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(attrs);
        }

        public PinButton2(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(attrs);
        }

        public string Text
        {
            get => text;
            set
            {
                // Null, empty and up to four characters are accepted, so "1234" passes and "12345"
                // throws with a message from the string table.
                if (!string.IsNullOrEmpty(value) && value.Length > 4)
                {
                    throw new System.Exception(StringTable3.GetString(28761));
                }

                text = value;
            }
        }

        public Color TextColor
        {
            get => textColor;
            set => textColor = value;
        }

        public float? TextSize
        {
            get => textSize;
            set => textSize = value;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            var numberOfPins = !string.IsNullOrEmpty(Text) ? Text.Length : 0;

            if (numberOfPins <= 0)
            {
                return;
            }

            // For example, with Height 110 px, verticalPadding 10 px and Text "123", each slot is
            // (110 - 20) / 3 = 30 px.
            pinHeight = (base.Height - (2 * verticalPadding)) / numberOfPins;
            halfPinHeight = pinHeight / 2;
            textCenterX = base.Width - rightOffset;

            // An explicit TextSize wins and skips the auto-sizing search.
            if (TextSize.HasValue)
            {
                textPaint.TextSize = TextSize.Value;
                return;
            }

            textPaint.TextSize = CalculateTextSize(pinHeight - textMargin, textPaint);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // Views shorter than 30 px draw no characters.
            if (string.IsNullOrEmpty(Text) || (base.Height < 30))
            {
                return;
            }

            var bounds = new Rect();
            for (var index = 0; index < Text.Length; index++)
            {
                var pinValue = Text[index].ToString();
                textPaint.GetTextBounds(pinValue, 0, 1, bounds);
                // The x position is shifted left by half the glyph width so the character is
                // centred on textCenterX, then moved one more pixel left.
                float x = (textCenterX - (bounds.Width() / 2)) - 1;
                // The baseline is the slot's vertical centre plus half the glyph height, which
                // centres the glyph. For index 1 with 10 px padding and 30 px slots, that is 10 +
                // 30 + 15 + h/2.
                float y = verticalPadding + (index * pinHeight) + halfPinHeight + (bounds.Height() / 2);

                canvas.DrawText(pinValue, x, y, textPaint);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (textPaint != null)
                {
                    textPaint.Dispose();
                    textPaint = null;
                }
            }

            base.Dispose(disposing);
        }

        private void Initialize(IAttributeSet attrs)
        {
            if (attrs != null)
            {
                // Index 1 of the PinButton styleable is the text, index 0 the colour (white by
                // default) and index 2 an optional text size.
                var styledAttrs = this.Resources.ObtainAttributes(attrs, Bravavel.Mobile.MyBravavel.Droid.Resource.Styleable.PinButton);

                Text = styledAttrs.GetString(1);
                TextColor = styledAttrs.GetColor(0, (int)Color.White);

                if (styledAttrs.HasValue(2))
                {
                    TextSize = styledAttrs.GetDimension(2, 41);
                }
            }

            // The paint is created after the attributes are read, so it picks up the TextColor
            // from XML.
            textPaint = new Paint();
            textPaint.Color = TextColor;
            verticalPadding = DensityExtensions.ToPixels(5);
            rightOffset = DensityExtensions.ToPixels(15);
            textMargin = DensityExtensions.ToPixels(2);
        }

        /// <summary>
        /// Raises the size by 1 from 1 until the bounds of the whole Text reach maxHeight. It
        /// returns the first size at or above that height and leaves the paint set to it.
        /// </summary>
        private float CalculateTextSize(float maxHeight, Paint paint)
        {
            var size = 0;
            var textBounds = new Rect();
            do
            {
                paint.TextSize = ++size;
                paint.GetTextBounds(Text, 0, Text.Length, textBounds);
            }
            while (textBounds.Height() < maxHeight);

            return size;
        }
    }
}
