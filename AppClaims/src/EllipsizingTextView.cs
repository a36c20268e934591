/*
 * Text view that does its own end-of-text truncation against a line limit. Text set from outside
 * is kept as the full text and marks the view stale. The next draw measures that full text with a
 * StaticLayout at the view's inner width, cuts it back to whole words that fit with a trailing
 * ellipsis, and writes the shortened string back without losing the original. The Ellipsized event
 * reports changes in whether truncation happened, and the framework's own Ellipsize setting is
 * ignored.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;

using Java.Lang;

namespace App.Claims
{
    /// <summary>
    /// Text View taking into account the dynamic ellipsizing.
    /// </summary>
    [Register("bravavel/mobile/garvarel/droid/controls/EllipsizingTextView")]
    public class EllipsizingTextView : TextView
    {
        private const string ellipsis = "...";

        private bool isEllipsized;

        /// <summary>
        /// Set when the full text or the line limit changes; cleared at the end of Resemble, so
        /// measurement runs once per change rather than on every draw.
        /// </summary>
        private bool isStale;

        /// <summary>
        /// True while Resemble writes the shortened text, so OnTextChanged does not overwrite
        /// fullText with it.
        /// </summary>
        private bool programmaticChange;

        private string fullText;

        /// <summary>
        /// -1 means no limit. MaxLines returns this field, so Resemble sees -1 until SetMaxLines is
        /// called.
        /// </summary>
        private int maxLines = -1;

        /// <summary>
        /// Mirrors the values passed to SetLineSpacing, so measurement layouts space their lines
        /// the same way the view does.
        /// </summary>
        private float lineSpacingMultiplier = 1.0f;

        private float lineAdditionalVerticalPadding = 0.0f;

        public EllipsizingTextView(Context context)
            : base(context)
        {
        }

        public EllipsizingTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public EllipsizingTextView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public EllipsizingTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public EllipsizingTextView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public event EventHandler<bool> Ellipsized;

        /// <summary>
        /// Gets a value indicating whether the text is ellipsized.
        /// </summary>
        public bool IsEllipsized
        {
            get => this.isEllipsized;
            private set => this.isEllipsized = value;
        }

        public override int MaxLines => this.maxLines;

        /// <summary>
        /// Assignments are discarded, so callers cannot switch on the framework's own ellipsizing.
        /// </summary>
        public override TextUtils.TruncateAt Ellipsize
        {
            get => base.Ellipsize;

            set
            {
            }
        }

        public override void SetMaxLines(int maxLines)
        {
            base.SetMaxLines(maxLines);
            this.isStale = true;
            this.maxLines = maxLines;
        }

        public override void SetLineSpacing(float add, float mult)
        {
            this.lineAdditionalVerticalPadding = add;
            this.lineSpacingMultiplier = mult;
            base.SetLineSpacing(add, mult);
        }

        protected override void OnTextChanged(ICharSequence text, int start, int before, int after)
        {
            base.OnTextChanged(text, start, before, after);
            if (!this.programmaticChange)
            {
                this.fullText = text.ToString();
                this.isStale = true;
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (this.isStale)
            {
                // Ellipsize only if the size allocated is higher than the
                // size needed by the text i.e., text is partially displayed.
                base.Ellipsize = null;
                // Runs before base.OnDraw, so the shortened text is in place before the frame is
                // drawn.
                this.Resemble();
            }

            base.OnDraw(canvas);
        }

        private void Resemble()
        {
            var linesMaxCount = this.MaxLines;
            var text = this.fullText;

            var ellipsisTruncated = false;

            if (linesMaxCount != -1)
            {
                var textLayout = this.NewLayout(text);
                if (textLayout.LineCount > linesMaxCount)
                {
                    // Example: with a limit of 2 and text spanning four lines, the characters up
                    // to GetLineEnd(1), the end of the second line, are kept and then trimmed of
                    // surrounding whitespace.
                    text = this.fullText.Substring(0, textLayout.GetLineEnd(linesMaxCount - 1)).Trim();

                    // Appends "..." to the end of the text, then trim characters until the
                    // text is small enough to fit in the TextView.
                    while (this.NewLayout(text + ellipsis).LineCount > linesMaxCount)
                    {
                        var lastSpace = text.LastIndexOf(' ');
                        // With no space left to cut at, trimming stops and the ellipsis is
                        // appended to whatever remains.
                        if (lastSpace == -1)
                        {
                            break;
                        }

                        text = text.Substring(0, lastSpace);
                    }

                    text = text + ellipsis;
                    ellipsisTruncated = true;
                }
            }

            // Writes only when the text differs, so an unchanged result causes no extra text
            // change.
            if (!text.Equals(this.Text))
            {
                this.programmaticChange = true;
                try
                {
                    this.Text = text;
                }
                finally
                {
                    this.programmaticChange = false;
                }
            }

            this.isStale = false;
            // The event fires only when the truncation state flips, not on every recalculation.
            if (ellipsisTruncated != this.IsEllipsized)
            {
                this.IsEllipsized = ellipsisTruncated;
                this.Ellipsized?.Invoke(this, ellipsisTruncated);
            }
        }

        /// <summary>
        /// Measures with the view's paint, the width inside the horizontal padding and the recorded
        /// line spacing, with font padding excluded.
        /// </summary>
        private Android.Text.Layout NewLayout(string textToResemble) => new StaticLayout(
                                                                              textToResemble,
                                                                              this.Paint,
                                                                              this.Width - this.PaddingLeft - this.PaddingRight,
                                                                              Android.Text.Layout.Alignment.AlignNormal,
                                                                              this.lineSpacingMultiplier,
                                                                              this.lineAdditionalVerticalPadding,
                                                                              false);
    }
}
