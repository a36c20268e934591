/*
 * Truncates the view's own text to a set maximum line count, cutting at a word boundary and
 * appending "...", and reports when truncation turns on or off. Text changes and SetMaxLines store
 * the untruncated text and mark it dirty. The next OnDraw measures that stored copy with a
 * StaticLayout at the view's content width, writes the shortened text back, and raises
 * EllipsizedChanged only when the truncated state flips. Measuring happens at draw time, so it
 * uses the width the view has after layout.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace App.Claims
{
    [Android.Runtime.Register("bravavel/mobile/mybupa/droid/controls/EllipsizingTextView")]
    public class EllipsizingTextView : TextView
    {
        private const string Ellipsis = "...";

        /// <summary>
        /// Last reported truncation state; ResetText compares against it so the event fires only on
        /// a change.
        /// </summary>
        private bool isEllipsized;
        /// <summary>
        /// Dirty flag: set when the text or line limit changes and cleared at the end of ResetText,
        /// so OnDraw re-measures only when needed.
        /// </summary>
        private bool hasEllipsis;
        /// <summary>
        /// True only while ResetText assigns the shortened text, so OnTextChanged does not
        /// overwrite fullText with the truncated copy.
        /// </summary>
        private bool isStale;
        private string fullText;
        /// <summary>
        /// -1 means no limit; ResetText then leaves the text whole.
        /// </summary>
        private int maxLines = -1;
        /// <summary>
        /// Spacing values are kept here so the measuring layouts use the same line spacing as the
        /// view itself.
        /// </summary>
        private float lineSpacingMult = 1.0f;
        private float lineAdditionalVerticalPadding;

        public event EventHandler<bool> EllipsizedChanged
        {
            add
            {
                EventHandler<bool> originalHandler;
                EventHandler<bool> assumedHandler = ellipsizedHandler;
                // The combined delegate is stored only if the field still holds the value it was
                // built from; if another thread changed it, the loop retries with the newly seen
                // value.
                do
                {
                    originalHandler = assumedHandler;
                    EventHandler<bool> newEventHandler = (EventHandler<bool>)Delegate.Combine(originalHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(
                        ref ellipsizedHandler,
                        newEventHandler,
                        originalHandler);
                }
                while (assumedHandler != originalHandler);
            }
            remove
            {
                EventHandler<bool> originalHandler;
                EventHandler<bool> assumedHandler = ellipsizedHandler;
                do
                {
                    originalHandler = assumedHandler;
                    // Same compare-and-swap retry as add, using Delegate.Remove.
                    EventHandler<bool> removeHandler = (EventHandler<bool>)Delegate.Remove(originalHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange(
                        ref ellipsizedHandler,
                        removeHandler,
                        originalHandler);
                }
                while (assumedHandler != originalHandler);
            }
        }

        private EventHandler<bool> ellipsizedHandler;

        public EllipsizingTextView(Context context)
            : base(context)
        {
        }

        public EllipsizingTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public EllipsizingTextView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public EllipsizingTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public EllipsizingTextView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public bool IsEllipsized
        {
            get { return isEllipsized; }

            private set { isEllipsized = value; }
        }

        /// <summary>
        /// Returns the value last passed to SetMaxLines, or -1 if it was never called, rather than
        /// the base view's value.
        /// </summary>
        public override int MaxLines => maxLines;

        public override TextUtils.TruncateAt Ellipsize
        {
            get => base.Ellipsize;
            // Assignments are ignored, and OnDraw clears the platform setting, so ResetText is the
            // only source of truncation.
            set { }
        }

        public override void SetMaxLines(int maxLines)
        {
            base.SetMaxLines(maxLines);
            hasEllipsis = true;
            this.maxLines = maxLines;
        }

        public override void SetLineSpacing(float add, float multiplier)
        {
            lineAdditionalVerticalPadding = add;
            lineSpacingMult = multiplier;
            // The values are recorded before the base call so that any measuring it triggers uses
            // the new spacing.
            base.SetLineSpacing(add, multiplier);
        }

        protected override void OnTextChanged(ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
            base.OnTextChanged(text, start, lengthBefore, lengthAfter);
            // Skips the change raised by ResetText's own assignment, which would otherwise replace
            // fullText with the shortened text.
            if (!isStale)
            {
                fullText = text.ToString();
                hasEllipsis = true;
            }
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            if (hasEllipsis)
            {
                // Turns off the platform's own ellipsizing so it does not act on text that
                // ResetText has already shortened.
                base.Ellipsize = null;
                ResetText();
            }

            base.OnDraw(canvas);
        }

        private void ResetText()
        {
            var maxLine = MaxLines;
            var workingText = fullText;
            var ellipsized = false;
            if (maxLine != -1)
            {
                Layout layout = CreateWorkingLayout(workingText);
                if (layout.LineCount > maxLine)
                {
                    workingText = fullText.Substring(0, layout.GetLineEnd(maxLine - 1)).Trim();

                    // Drops the last word on each pass until the text plus "..." fits; if no space
                    // is left, the loop stops and the ellipsis is appended even if it still
                    // overflows.
                    while (CreateWorkingLayout(workingText + Ellipsis).LineCount > maxLine)
                    {
                        var lastSpace = workingText.LastIndexOf(' ');
                        if (lastSpace == -1)
                        {
                            break;
                        }

                        workingText = workingText.Substring(0, lastSpace);
                    }

                    workingText = workingText + Ellipsis;
                    ellipsized = true;
                }
            }

            // Assigning Text raises OnTextChanged, so the text is written only when it differs,
            // with isStale set around the write.
            if (!workingText.Equals(Text))
            {
                isStale = true;
                try
                {
                    Text = workingText;
                }
                finally
                {
                    isStale = false;
                }
            }

            hasEllipsis = false;
            // The event is raised only on a change, for example when text that was cut becomes
            // short enough to show in full.
            if (ellipsized == isEllipsized)
            {
                return;
            }

            isEllipsized = ellipsized;

            if (ellipsizedHandler != null)
            {
                ellipsizedHandler(this, ellipsized);
            }
        }

        private Layout CreateWorkingLayout(string workingText)
        {
            // The available width excludes horizontal padding, matching the area the text is drawn
            // into.
            return new StaticLayout(
                workingText,
                Paint,
                Width - PaddingLeft - PaddingRight,
                Layout.Alignment.AlignNormal,
                lineSpacingMult,
                lineAdditionalVerticalPadding,
                false);
        }
    }
}
