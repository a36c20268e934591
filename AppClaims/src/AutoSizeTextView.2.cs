/*
 * Draws one string against the view's right edge, vertically centred, and picks a text size so the
 * string fills the padded height while staying on one line. The property setters copy colour and
 * typeface into one shared TextPaint and ask for a redraw. Layout changes and every draw call
 * ResizeText, which hands the padded area to FitTextSize. The measuring helpers write TextSize
 * into that shared paint as they go, so each fitting step starts from the size the last one left
 * behind. After Dispose the paint is released, and drawing and resizing stop.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
namespace App.Claims
{
    public class AutoSizeTextView: View {
        private Android.Graphics.Color textColor;
        private Android.Graphics.Typeface textTypeface;
        private string text;
        /// <summary>
        /// Set by OnSizeChanged when either dimension changed, and stays as it is until the next
        /// OnSizeChanged call, so OnLayout keeps resizing while it holds.
        /// </summary>
        private bool sizeChanged;
        /// <summary>
        /// Guards against using textPaint after it has been disposed; OnDraw and ResizeText return
        /// early once it is set.
        /// </summary>
        private bool disposed;
        public AutoSizeTextView(Context context): this(context, (IAttributeSet)null)
                {
                }
        public AutoSizeTextView(Context context, IAttributeSet attrs): this(context, attrs, 0)
                {
                }
        public AutoSizeTextView(Context context, IAttributeSet attrs, int defStyleAttr): this(context, attrs, defStyleAttr, 0)
                {
                }
        /// <summary>
        /// Right alignment makes the x passed to DrawText the right edge of the text, which OnDraw
        /// sets to the canvas width.
        /// </summary>
        private readonly TextPaint textPaint = new TextPaint {
                TextAlign = Paint.Align.Right, AntiAlias = true              };
        public AutoSizeTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes): base(context, attrs, defStyleAttr, defStyleRes)
                {
                }
        /// <summary>
        /// Used by the .NET Android runtime when it wraps an existing Java object, so it skips the
        /// context-based chain.
        /// </summary>
        protected AutoSizeTextView(nint javaReference, Android.Runtime.JniHandleOwnership transfer): base(javaReference, transfer)
                {
                }
        public string Text {
            get
            {
                return text;
            }
            set
            {
                // Skips the redraw when the same string is assigned again.
                if (text == value) {
                    return;
                }
                text = value;
                // PostInvalidate queues the redraw, so the setter can be called off the UI thread.
                PostInvalidate();
            }
        }
        public Typeface TextTypeface {
            get
            {
                return textTypeface;
            }
            set
            {
                if (textTypeface == value) {
                    return;
                }
                textTypeface = value;
                // The typeface lives in textPaint, which both drawing and measuring read, so a new
                // typeface changes the fitted size on the next draw.
                textPaint.SetTypeface(textTypeface);
                PostInvalidate();
            }
        }
        public Android.Graphics.Color TextColor {
            get
            {
                return textColor;
            }
            set
            {
                if (textColor == value) {
                    return;
                }
                textColor = value;
                textPaint.Color = textColor;
                PostInvalidate();
            }
        }
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
                {
                        base.OnLayout(changed, left, top, right, bottom);
                        // A changed layout passes animate as true; a size change seen only through
                        // the flag resizes without animating.
                        if (changed || sizeChanged) {
                                        ResizeText(changed);
                                }
                }
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
                {
                        base.OnSizeChanged(w, h, oldw, oldh);
                        sizeChanged = oldw != w || oldh != h;
                }
        protected override void OnDraw(Canvas canvas)
                {
                        if (disposed) {
                                return;
                            }
                        base.OnDraw(canvas);
                        if (!string.IsNullOrEmpty(Text)) {
                                        // Refits on every draw, starting from the size the
                                        // previous fit left in textPaint.
                                        ResizeText();
                                        Rect bounds = new Rect();
                                        textPaint.GetTextBounds(Text, 0, Text.Length, bounds);
                                        // Ascent is negative, so the half-height minus descent
                                        // moves the baseline to centre the line box. With ascent
                                        // -40 and descent 10 the offset is (10 + 40) / 2 - 10 =
                                        // 15, so the text spans Height/2 - 25 to Height/2 + 25.
                                        float offset = (textPaint.Descent() - textPaint.Ascent()) / 2f - textPaint.Descent(), y = Height / 2f + offset;
                                        int x = canvas.Width;
                                        canvas.DrawText(Text, x, y, textPaint);
                                }
                }
        protected override void Dispose(bool disposing)
                {
                        // Disposes the paint only once, even if Dispose runs again.
                        if (!disposed) {
                                        textPaint.Dispose();
                            }
                        disposed = true;
                        base.Dispose(disposing);
                }
        private void ResizeText(bool animate = false)
                {
                        if (disposed) {
                                return;
                           }
                        // Padding is taken off both axes before fitting.
                        int availableHeight = Height - PaddingBottom - PaddingTop;
                        int availableWidth = Width - PaddingLeft - PaddingRight;
                        FitTextSize(availableHeight, availableWidth);
                        // Animation?.HasStarted != true holds when there is no animation or it has
                        // not started, so only then is a redraw posted for the next frame.
                        if (animate && Animation?.HasStarted != true)
                                {
                                        PostInvalidateOnAnimation();
                                }
                }
        private void FitTextSize(int height, int width)
                {
                        // With no text there is nothing to measure, so textPaint keeps its current
                        // size.
                        if (string.IsNullOrEmpty(Text)) {
                                        return;
                                }
                        string content = Text;
                        TextPaint paint = textPaint;
                        float heightFitSize = FitToHeight(content, paint, width, height);
                        // The height fit may wrap onto several lines, so this pass shrinks from
                        // that size until the text fits on one line.
                        float singleLineSize = FitToSingleLine(content, paint, width, heightFitSize);
                        if (textPaint != null) {
                                        textPaint.TextSize = singleLineSize;
                                }
                }
        /// <summary>
        /// Steps the size by 2 from the paint's current size. Growing stops at the first size whose
        /// wrapped height reaches or passes the target, so the result can overshoot by one step.
        /// Shrinking stops once the text fits or the size hits 0. For example, starting at 20 with
        /// height 40, it tries 22, 24 and so on until the layout is at least 40 tall.
        /// </summary>
        private float FitToHeight(string content, TextPaint paint, int width, int height)
                {
                        float size = paint.TextSize;
                        int measuredHeight = MeasureTextHeight(content, paint, width, size);
                        if (measuredHeight < height) {
                                        while (measuredHeight < height) {
                                                        size += 2;
                                                        measuredHeight = MeasureTextHeight(content, paint, width, size);
                                                }
                                }
                        else {
                                        while (measuredHeight > height && size > 0) {
                                                        size = Math.Max(0f, size - 2);
                                                        measuredHeight = MeasureTextHeight(content, paint, width, size);
                                                }
                                }
                        return size;
                }
        private float FitToSingleLine(string content, TextPaint paint, int width, float textSize)
                {
                        // Reads paint.TextSize before the first check; the last MeasureTextHeight
                        // call left it at textSize, so a fit on the first try returns that same
                        // size.
                        float size = paint.TextSize;
                        bool fits = FitsOnOneLine(content, paint, width, textSize);
                        while (!fits && size > 0) {
                                        // Math.Max stops the size at 0, which ends the loop even
                                        // if the text never fits.
                                        size = Math.Max(0f, size - 2);
                                        fits = FitsOnOneLine(content, paint, width, size);
                                }
                        return size;
                }
        private int MeasureTextHeight(string content, TextPaint paint, int width, float textSize)
                {
                        // Changes the shared paint as a side effect; later steps rely on this.
                        paint.TextSize = textSize;
                        using StaticLayout layout = new StaticLayout(content, paint, width, Android.Text.Layout.Alignment.AlignNormal, 0.0f, 0.0f, true);
                        return layout.Height;
                }
        private bool FitsOnOneLine(string content, TextPaint paint, int width, float textSize)
                {
                        // Wraps at width with line spacing 0, so one line means the text fits
                        // across without breaking.
                        paint.TextSize = textSize;
                        using StaticLayout layout = new StaticLayout(content, paint, width, Android.Text.Layout.Alignment.AlignNormal, 0.0f, 0.0f, true);
                        return layout.LineCount == 1;
                }
    }
}
