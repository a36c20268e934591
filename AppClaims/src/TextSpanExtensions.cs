namespace App.Claims
{
#pragma warning disable SA1300
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Graphics.Drawables.Shapes;
    using Android.Text;
    using Android.Text.Method;
    using Android.Text.Style;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.Content;
    using Java.Lang;

    /// <summary>
    /// Provides sets of extension methods for various Andriod.Text classes to provide support
    /// for coloring text and supporting click events with text.
    /// </summary>
    public static class TextSpanExtensions
    {
        /// <summary>
        /// Holds every ActionLinkSpan handed out per TextView so ClearClickableSpans can dispose
        /// them later; entries stay until that call, so the TextView is kept alive until then.
        /// </summary>
        private static readonly Dictionary<TextView, List<ActionLinkSpan>> CurrentSpannableDictionary = new Dictionary<TextView, List<ActionLinkSpan>>();

        /// <summary>
        /// Makes specified text clickable and specifies the color.
        /// </summary>
        /// <param name="extendedTextView">Extended Text View.</param>
        /// <param name="subText">SubText.</param>
        /// <param name="colorId">Color Id.</param>
        /// <param name="onClicked">Clicked Action.</param>
        public static void SetClickableResourceText(this TextView extendedTextView, int subText, int colorId, Action onClicked)
        {
            var context = extendedTextView.Context;
            // subText here is a string resource id, not the text itself; the resolved string is
            // what gets searched for in the view's current text.
            var text = context.Resources.GetString(subText);
            var color = new Color(ContextCompat.GetColor(context, colorId));

            ApplyClickableSpan(extendedTextView, text, color, onClicked);
        }

        /// <summary>
        /// Makes specified text clickable and specifies the color.
        /// </summary>
        /// <param name="extendedTextView">Extended Text View.</param>
        /// <param name="subText">SubText.</param>
        /// <param name="colorId">Color Id.</param>
        /// <param name="onClicked">Clicked Action.</param>
        /// <param name="mainText">Main Text.</param>
        public static void SetClickableText(this TextView extendedTextView, string subText, int colorId, Action onClicked, string mainText = "")
        {
            var context = extendedTextView.Context;
            var color = new Color(ContextCompat.GetColor(context, colorId));
            ApplyClickableSpan(extendedTextView, subText, color, onClicked, mainText);
        }

        /// <summary>
        /// Makes specified text clickable and specifies the color.
        /// </summary>
        /// <param name="extendedTextView">Extended Text View.</param>
        /// <param name="subText">SubText.</param>
        /// <param name="color">Color of the subText.</param>
        /// <param name="onClicked">Clicked Action.</param>
        /// <param name="mainText">Main Text.</param>
        public static void ApplyClickableSpan(this TextView extendedTextView, string subText, Color color, Action onClicked, string mainText = "")
        {
            // The main text is only written when the view is empty, so an existing text is never
            // overwritten and repeated calls can stack several links on the same text.
            if (string.IsNullOrEmpty(extendedTextView.Text) && !string.IsNullOrEmpty(mainText))
            {
                extendedTextView.Text = mainText;
            }

            var text = extendedTextView.Text;
            // Only the first occurrence is linked, and the match uses the current culture, unlike
            // the ordinal search in the other helpers.
            var start = text.IndexOf(subText, StringComparison.CurrentCulture);

            // Text not found is a silent no-op: no span is created, nothing is recorded and the
            // movement method is left as it is.
            if (start == -1)
            {
                return;
            }

            var end = start + subText.Length;

            // Both the dictionary update and the span placement run under the lock, so a span is
            // always recorded before it is attached.
            lock (CurrentSpannableDictionary)
            {
                if (!CurrentSpannableDictionary.ContainsKey(extendedTextView))
                {
                    CurrentSpannableDictionary.Add(extendedTextView, new List<ActionLinkSpan>());
                }

                var foregroundColorSpan = new ActionLinkSpan(color, onClicked);
                CurrentSpannableDictionary[extendedTextView].Add(foregroundColorSpan);
                // If the view already holds spannable text the span is added in place, keeping
                // earlier links and styling; otherwise a fresh spannable copy replaces the plain
                // text.
                ISpannable spanText = extendedTextView.TextFormatted as ISpannable;

                if (spanText != null)
                {
                    spanText.SetSpan(foregroundColorSpan, start, end, SpanTypes.ExclusiveExclusive);
                }
                else
                {
                    spanText = SpannableString.ValueOf(text);
                    spanText.SetSpan(foregroundColorSpan, start, end, SpanTypes.ExclusiveExclusive);
                    extendedTextView.TextFormatted = spanText;
                }
            }

            // Clickable spans only receive taps when the view uses LinkMovementMethod; it is set
            // once and kept on later calls.
            if (!(extendedTextView.MovementMethod is LinkMovementMethod))
            {
                extendedTextView.MovementMethod = LinkMovementMethod.Instance;
            }
        }

        /// <summary>
        /// Resets the TextView value.
        /// </summary>
        /// <param name="extendedTextView">Extended Text View.</param>
        public static void ClearClickableSpans(this TextView extendedTextView)
        {
            lock (CurrentSpannableDictionary)
            {
                if (CurrentSpannableDictionary.ContainsKey(extendedTextView))
                {
                    var subTextColorSpans = CurrentSpannableDictionary[extendedTextView];
                    // Spans are disposed before the list is dropped, so they must not be reused
                    // after this call.
                    foreach (var span in subTextColorSpans)
                    {
                        span.Dispose();
                    }

                    subTextColorSpans.Clear();
                    CurrentSpannableDictionary.Remove(extendedTextView);
                }
            }

            // The text is always cleared, even when no spans were recorded for this view.
            extendedTextView.TextFormatted = null;
        }

        /// <summary>
        /// Applies list of colors to list of text.
        /// </summary>
        /// <param name="textView">extended text view.</param>
        /// <param name="subTextList">List of subtext to be colored.</param>
        /// <param name="colorList">List of color corresponding to each subtext.</param>
        public static void ColorizeWords(this TextView textView, List<string> subTextList, List<Color> colorList)
        {
            // Empty lists are an error, but lists of different lengths are skipped silently by the
            // next check.
            if (!subTextList.Any() || !colorList.Any())
            {
                throw new ArgumentException(ResourceStrings.GetString(3502));
            }

            // Nothing is coloured when the view is hidden or has no text, so colouring must run
            // after the text is set and the view shown.
            if (subTextList.Count() == colorList.Count() && textView.Visibility == ViewStates.Visible && !string.IsNullOrEmpty(textView.Text))
            {
                var spannableBuilder = new SpannableStringBuilder();
                var mainText = textView.Text;
                spannableBuilder.Append(mainText);
                foreach (var subText in subTextList)
                {
                    if (mainText.IndexOf(subText, StringComparison.Ordinal) > -1)
                    {
                        // The colour is picked by the subtext's first position in the list, so a
                        // repeated subtext always takes the colour of its first entry.
                        var colorIndex = subTextList.IndexOf(subText);
                        // Only the first occurrence in the text is coloured; "a" in "banana"
                        // colours index 1 only.
                        var startIndex = mainText.IndexOf(subText, StringComparison.Ordinal);
                        var endIndex = startIndex + subText.Length;
                        spannableBuilder.SetSpan(new ForegroundColorSpan(colorList[colorIndex]), startIndex, endIndex, SpanTypes.ExclusiveExclusive);
                        textView.TextFormatted = spannableBuilder;
                    }
                }
            }
        }

        /// <summary>
        /// Sets styling to a part of a text displayed in TextView.
        /// </summary>
        /// <param name="textView">The TextView to style.</param>
        /// <param name="mainText">the text to style.</param>
        /// <param name="spannableList">HighlightRule list.</param>
        public static void ApplyHighlights(this TextView textView, string mainText, List<HighlightRule> spannableList)
        {
            // Runs only for a visible view that already shows text, yet the spans are built over
            // mainText, which then replaces that text.
            if (!spannableList.Any() || !((textView.Visibility == ViewStates.Visible) && !string.IsNullOrEmpty(textView.Text)))
            {
                return;
            }

            var spannableBuilder = new SpannableStringBuilder();

            spannableBuilder.Append(mainText);

            foreach (var spanned in spannableList)
            {
                // Only the first occurrence of each rule's text is styled; a rule with both a
                // colour and a style gets two spans over the same range.
                var startIndex = mainText.IndexOf(spanned.Text, StringComparison.Ordinal);
                var endIndex = startIndex + spanned.Text.Length;

                // With startIndex -1 the end can still be in range, so the startIndex check below
                // is what actually skips unmatched text.
                if (endIndex > mainText.Length)
                {
                    continue;
                }

                if (startIndex > -1)
                {
                    if (spanned.TextColor.HasValue)
                    {
                        spannableBuilder.SetSpan(new ForegroundColorSpan(spanned.TextColor.Value), startIndex, endIndex, SpanTypes.ExclusiveExclusive);
                    }

                    if (spanned.Style.HasValue)
                    {
                        spannableBuilder.SetSpan(new StyleSpan(spanned.Style.Value), startIndex, endIndex, SpanTypes.ExclusiveExclusive);
                    }
                }
            }

            // The text is replaced even when no rule matched, so mainText always ends up
            // displayed.
            textView.TextFormatted = spannableBuilder;
        }

        /// <summary>
        /// Set Underline Span To TextView.
        /// </summary>
        /// <param name="textView">The TextView to set.</param>
        /// <param name="mainText">the text to display.</param>
        /// <param name="spannableList">sublist to underline.</param>
        public static void UnderlineWords(this TextView textView, string mainText, List<string> spannableList)
        {
            // Unlike ApplyHighlights, a null view or list is tolerated and emptiness is checked on
            // mainText rather than the current text.
            if (spannableList == null || !spannableList.Any() || textView == null || textView.Visibility != ViewStates.Visible || string.IsNullOrEmpty(mainText))
            {
                return;
            }

            var spannableBuilder = new SpannableStringBuilder();

            spannableBuilder.Append(mainText);

            foreach (var spanned in spannableList)
            {
                // Only the first occurrence of each word is underlined; "ab" in "abab" underlines
                // 0 to 2 only.
                var startIndex = mainText.IndexOf(spanned, StringComparison.Ordinal);
                var endIndex = startIndex + spanned.Length;

                if (endIndex > mainText.Length)
                {
                    continue;
                }

                if (startIndex > -1)
                {
                    var underlineSpan = new UnderlineSpan();

                    spannableBuilder.SetSpan(underlineSpan, startIndex, endIndex, SpanTypes.ExclusiveExclusive);
                }
            }

            textView.TextFormatted = spannableBuilder;
        }

        /// <summary>
        /// Describes a part of a text together with its color and style.
        /// </summary>
        public class HighlightRule
        {
            /// <summary>
            /// The text to style.
            /// </summary>
            public readonly string Text;

            /// <summary>
            /// The optional color of the text.
            /// </summary>
            public Color? TextColor;

            /// <summary>
            /// The optional typeface style of the text.
            /// </summary>
            public TypefaceStyle? Style;

            /// <summary>
            /// Initializes a new instance of the <see cref="HighlightRule"/> class.
            /// </summary>
            /// <param name="text">The text to style.</param>
            /// <param name="textColor">The optional color of the text.</param>
            /// <param name="style">The optional typeface style of the text.</param>
            public HighlightRule(string text, Color? textColor, TypefaceStyle? style)
            {
                Text = text;
                TextColor = textColor;
                Style = style;
            }
        }
    }
#pragma warning restore SA1300
}
