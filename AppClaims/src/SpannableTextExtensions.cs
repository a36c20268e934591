/*
 * Extension methods that mark parts of a TextView's text with Android spans: colours, bold or
 * coloured rules, underlines and clickable links. Most public methods are thin wrappers that
 * forward to SetTextWithLink, SetSpannableStrings or SetStyledText. Each working method finds a
 * substring by its first occurrence and sets a span over that range. Link spans are also recorded
 * per TextView in a shared static map under a lock, so that RemoveClickableSpans can dispose of
 * them and clear the text later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace App.Claims
{
    public static class SpannableTextExtensions
    {
        /// <summary>
        /// Holds every link span created for a TextView until RemoveClickableSpans disposes of
        /// them. Entries are removed nowhere else, so the TextView stays referenced by this static
        /// map until that call.
        /// </summary>
        private static readonly Dictionary<TextView, List<ActionLinkSpan>> _uriSpanMapping = new Dictionary<TextView, List<ActionLinkSpan>>();

        /// <summary>
        /// Resolves the string and colour resources through the view's context, then defers to the
        /// string overload. The link is made only if the resolved string already appears in the
        /// view's current text.
        /// </summary>
        public static void SetTextWithLink(this TextView textView, int resId, int colourResId, Action action)
        {
            var context = textView.Context;
            string text = context.Resources.GetString(resId);
            Color colour = new Color(ContextCompat.GetColor(context, colourResId));
            textView.SetTextWithLink(text, colour, action);
        }

        /// <summary>
        /// This method and the one-line methods after it, up to SetTextWithSpans, add no behaviour
        /// of their own and forward their arguments unchanged.
        /// </summary>
        public static void AddClickableSpan(this TextView textView, int resId, int colourResId, Action action) => textView.SetTextWithLink(resId, colourResId, action);

        public static void ConfigureLinkText(this TextView textView, int resId, int colourResId, Action action) => textView.SetTextWithLink(resId, colourResId, action);

        public static void SetA11YNavBackMessage(this TextView textView, int resId, int colourResId, Action action) => textView.SetTextWithLink(resId, colourResId, action);

        public static void SetClickableText(this TextView textView, int resId, int colourResId, Action action) => textView.SetTextWithLink(resId, colourResId, action);

        public static void SetClickableText(this TextView textView, string resourceText, Color colorCode, Action action, string defaultText = "") => textView.SetTextWithLink(resourceText, colorCode, action, defaultText);

        public static void SetHtmlWithClickableLink(this TextView textView, string resourceText, Color colorCode, Action action, string defaultText = "") => textView.SetTextWithLink(resourceText, colorCode, action, defaultText);

        public static void HighlightText(this TextView textView, List<string> strings, List<Color> colors) => textView.SetSpannableStrings(strings, colors);

        public static void SpannableStringWithColour(this TextView textView, List<string> strings, List<Color> colors) => textView.SetSpannableStrings(strings, colors);

        public static void SetTextWithSpans(this TextView textView, string resourceText, List<SpanRule> spanRules) => textView.SetStyledText(resourceText, spanRules);

        /// <summary>
        /// Turns each word into a rule with no colour and a bold style, so SetStyledText adds only
        /// a StyleSpan for it.
        /// </summary>
        public static void SetBoldText(this TextView textView, string resourceText, List<string> boldWords) => textView.SetStyledText(resourceText, boldWords.Select(word => new SpanRule(word, null, TypefaceStyle.Bold)).ToList());

        /// <summary>
        /// Works like the resource overload of SetTextWithLink, except that the link text is passed
        /// as a string and only the colour comes from a resource.
        /// </summary>
        public static void ApplyColorResourceToText(this TextView textView, string resourceText, int colourResId, Action action, string defaultText = "")
        {
            var context = textView.Context;
            Color colour = new Color(ContextCompat.GetColor(context, colourResId));
            textView.SetTextWithLink(resourceText, colour, action, defaultText);
        }

        /// <summary>
        /// Colours each of the given strings where it first occurs in the text of the TextView.
        ///
        ///e.g Your combined text: "<Content....> Content <Content2....> <Content3....> .
        ///
        ///your colors would be: Color.Blue, Color.Red, Color.Green. And colors should be
        ///ordered the same way as the text is.
        ///
        /// Nothing is changed unless the TextView is visible and not empty.
        /// </summary>
        /// <param name="textView">TextView requiring formatting.</param>
        /// <param name="strings">List of strings.</param>
        /// <param name="colors">
        /// List of colors to match the strings.
        /// If there are 7 strings then a list of 7 colors must be included.
        /// </param>
        public static void SetSpannableStrings(this TextView textView, List<string> strings, List<Color> colors)
        {
            string text;
            int startOfLink, endOfLink, nextStart;
            // Empty lists throw. Lists of different lengths return silently and leave the text
            // untouched.
            if (!strings.Any() || !colors.Any())
            {
                throw new ArgumentException("Please provide a list of colors and strings to render");
            }

            if (colors.Count != strings.Count)
            {
                return;
            }

            // Spans are built over the view's current text, so the strings must already be shown.
            // A hidden view or empty text is left unchanged.
            if (textView.Visibility == ViewStates.Visible && !string.IsNullOrEmpty(textView.Text))
            {
                SpannableStringBuilder formattedString = new SpannableStringBuilder();
                text = textView.Text;
                formattedString.Append(text);

                foreach (var currentItem in strings)
                {
                    // Strings that do not occur anywhere in the text are skipped.
                    if (text.IndexOf(currentItem, StringComparison.Ordinal) <= -1)
                    {
                        continue;
                    }

                    // The colour is chosen by the string's position in the list. A duplicated
                    // string resolves to its first entry, so both copies use that colour and cover
                    // the same first match.
                    startOfLink = strings.IndexOf(currentItem);
                    nextStart = textView.Text.IndexOf(currentItem, StringComparison.Ordinal);
                    // Example: for the text "Pay now" and the item "now", nextStart is 4 and
                    // endOfLink is 7, so the span covers the exclusive range 4 to 7.
                    endOfLink = nextStart + currentItem.Length;
                    formattedString.SetSpan(new ForegroundColorSpan(colors[startOfLink]), nextStart, endOfLink, SpanTypes.ExclusiveExclusive);
                    // The builder is reassigned after each span, so the final assignment carries
                    // every colour added.
                    textView.TextFormatted = formattedString;
                }
            }
        }

        /// <summary>
        /// Turns the first match of resourceText in the view's existing text into a clickable
        /// ActionLinkSpan with the given colour and action. The text itself is not replaced.
        /// </summary>
        public static void SetTextWithLink(this TextView textView, string resourceText, Color colorCode, Action action, string defaultText = "")
        {
            int linkStartIndex = default, linkEndIndex = default;

            // defaultText is used only when the view has no text yet, which gives the search
            // something to match.
            if (string.IsNullOrEmpty(textView.Text)
                && !string.IsNullOrEmpty(defaultText))
            {
                textView.Text = defaultText;
            }

            var sourceText = textView.Text;

            // This search uses current-culture comparison, unlike the ordinal searches in the
            // other methods.
            linkStartIndex = sourceText.IndexOf(resourceText, StringComparison.CurrentCulture);

            // When there is no match, no span is made, nothing is recorded in the map and the
            // movement method is left alone.
            if (linkStartIndex == -1)
            {
                return;
            }

            // Example: the text "Read our terms" with resourceText "terms" gives a start of 9 and
            // an end of 14.
            linkEndIndex = linkStartIndex + resourceText.Length;

            // The lock guards the shared map. The span work sits inside it as well, so concurrent
            // callers add spans one at a time.
            lock (_uriSpanMapping)
            {
                if (!_uriSpanMapping.ContainsKey(textView))
                {
                    _uriSpanMapping.Add(textView, new List<ActionLinkSpan>());
                }

                var newSpan = new ActionLinkSpan(colorCode, action);

                // Each call appends another span, so calling twice on the same view records and
                // applies two spans.
                _uriSpanMapping[textView].Add(newSpan);

                // If the current text is already spannable, the span is added to it in place and
                // earlier spans are kept. Otherwise a SpannableString copy is made, spanned and
                // assigned back.
                Android.Text.ISpannable formattedsourceText = textView.TextFormatted as Android.Text.ISpannable;
                if (formattedsourceText != null)
                {
                    formattedsourceText.SetSpan(newSpan, linkStartIndex, linkEndIndex, SpanTypes.ExclusiveExclusive);
                }
                else
                {
                    formattedsourceText = SpannableString.ValueOf(sourceText);
                    formattedsourceText.SetSpan(newSpan, linkStartIndex, linkEndIndex, SpanTypes.ExclusiveExclusive);
                    textView.TextFormatted = formattedsourceText;
                }
            }

            // link handling should be set on the TextView itself, not on the Spans (child elements)
            if (!(textView.MovementMethod is LinkMovementMethod))
            {
                // Without a LinkMovementMethod the spans are drawn but taps do nothing. An
                // existing instance is kept.
                textView.MovementMethod = LinkMovementMethod.Instance;
            }
        }


        /// <summary>
        /// Disposes of every link span recorded for this view and forgets them, then clears the
        /// formatted text. The text is cleared even when no spans were recorded.
        /// </summary>
        public static void RemoveClickableSpans(this TextView textView)
        {
            lock (_uriSpanMapping)
            {
                if (_uriSpanMapping.ContainsKey(textView))
                {
                    var spans = _uriSpanMapping[textView];

                    foreach (var item in spans)
                    {
                        item.Dispose();
                    }

                    spans.Clear();
                    // Removing the entry drops the map's reference to the TextView.
                    _uriSpanMapping.Remove(textView);
                }
            }

            textView.TextFormatted = null;
        }

        /// <summary>
        /// Applies the colour and style of each rule to the first occurrence of its text
        /// in the provided string.
        /// To make this work <see cref="textView"/> must be visible to user
        /// and non empty.
        /// </summary>
        /// <param name="textView">TextView requiring styling</param>
        /// <param name="resourceText">Original string containing the styled words</param>
        /// <param name="spanRules">Words with the colour and style to apply</param>
        public static void SetStyledText(this TextView textView, string resourceText, List<SpanRule> spanRules)
        {
            int startIndex;
            int endIndex;
            // The visibility and emptiness checks look at the view's current text, but the spans
            // are built over resourceText, which then replaces whatever the view showed.
            if (!spanRules.Any()
                || textView.Visibility != ViewStates.Visible || string.IsNullOrEmpty(textView.Text))
            {
                return;
            }
            var spannable = new SpannableStringBuilder();
            spannable.Append(resourceText);
            foreach (SpanRule item in spanRules)
            {
                // Only the first ordinal occurrence of each rule's text is styled, and rules whose
                // text is missing are skipped.
                startIndex = resourceText.IndexOf(item.Text, StringComparison.Ordinal);
                if (startIndex <= -1)
                {
                    continue;
                }
                endIndex = startIndex + item.Text.Length;
                if (endIndex > resourceText.Length)
                {
                    continue;
                }
                // A rule may carry a colour, a style, both or neither, and with neither it adds
                // nothing. Example: a rule with red and Bold over "fee" in "No fee" adds two spans
                // over 3 to 6.
                if (item.ForegroundColor.HasValue)
                {
                    spannable.SetSpan(new ForegroundColorSpan(item.ForegroundColor.Value), startIndex, endIndex, SpanTypes.ExclusiveExclusive);
                }
                if (item.Style.HasValue)
                {
                    spannable.SetSpan(new StyleSpan(item.Style.Value), startIndex, endIndex, SpanTypes.ExclusiveExclusive);
                }
            }

            // Assigned once after all rules are applied, so the view shows resourceText even when
            // no rule matched.
            textView.TextFormatted = spannable;
        }

        ///  <summary>
        ///  This method works with provided <see cref="textView"/> and underline
        ///  the words provided into <see cref="underLineWords"/>.
        ///  To make this work <see cref="textView"/> must be visible to user
        ///  and <see cref="resourceText"/> not empty.
        /// </summary>
        /// <param name="textView">TextView requiring conversion to show underlines word</param>
        /// <param name="resourceText">Original string containing the underline words</param>
        /// <param name="underLineWords">Words need to be underlined</param>
        public static void SetUnderlineText(this TextView textView, string resourceText, List<string> underLineWords)
        {
            int startIndex, endIndex;
            // Unlike SetStyledText, this method tolerates a null list or view and checks
            // resourceText, not the view's current text, for emptiness.
            if (underLineWords == null || !underLineWords.Any() || textView == null
                || textView.Visibility != ViewStates.Visible || string.IsNullOrEmpty(resourceText))
            {
                return;
            }
            var spannable = new SpannableStringBuilder();
            spannable.Append(resourceText);

            foreach (string item in underLineWords)
            {
                // Each word underlines only its first match, so a repeated word marks that same
                // range again.
                startIndex = resourceText.IndexOf(item, StringComparison.Ordinal);
                if (startIndex <= -1)
                {
                    continue;
                }
                endIndex = startIndex + item.Length;
                if (endIndex > resourceText.Length)
                {
                    continue;
                }
                var underlineSpan = new UnderlineSpan();
                spannable.SetSpan(underlineSpan, startIndex, endIndex, SpanTypes.ExclusiveExclusive);
            }

            textView.TextFormatted = spannable;
        }

        /// <summary>
        /// One styling rule for SetStyledText: the text to find, plus an optional colour and an
        /// optional typeface style, each skipped when null.
        /// </summary>
        public class SpanRule
        {
            public readonly string Text;
            public Color? ForegroundColor;
            public TypefaceStyle? Style;

            public SpanRule(string text, Color? foregroundColor, TypefaceStyle? style)
            {
                this.Text = text;
                this.ForegroundColor = foregroundColor;
                this.Style = style;
            }
        }
    }
}
