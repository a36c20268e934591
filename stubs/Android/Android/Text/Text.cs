// Stand-in for Android.Text: char sequences, text watchers, input types, TextUtils, Html, movement methods.
using System;
using System.Collections.Generic;
using Android.Views;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextFlagCapCharacters = 4096,
        TextFlagCapWords = 8192,
        TextFlagCapSentences = 16384,
        TextFlagAutoCorrect = 32768,
        TextFlagMultiLine = 131072,
        TextFlagNoSuggestions = 524288,
        TextVariationUri = 16,
        TextVariationEmailAddress = 32,
        TextVariationPersonName = 96,
        TextVariationPostalAddress = 112,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        NumberVariationPassword = 16,
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    public partial interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public partial interface IEditable : ISpanned
    {
    }

    public partial interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public partial class SpannableString : Java.Lang.Object, ISpannable
    {
        public static SpannableString ValueOf(Java.Lang.ICharSequence source) => source as SpannableString ?? new SpannableString(source);
        public static SpannableString ValueOf(string source) => new SpannableString(source);

        private readonly string text;
        private readonly List<(Java.Lang.Object Span, int Start, int End)> spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(string text) { this.text = text ?? string.Empty; }
        public SpannableString(Java.Lang.ICharSequence text) : this(text?.ToString()) { }

        public int Length() => text.Length;
        /// <summary>
        /// Flags and bounds are not checked, and a span that is already attached gets a second
        /// entry; Android throws on out-of-range positions and moves an attached span instead.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add((what, start, end));
        public void RemoveSpan(Java.Lang.Object what) => spans.RemoveAll(s => s.Span == what);
        /// <summary>
        /// Returns every attached span whatever the range and type, unlike Android, which returns
        /// only spans of the given type that overlap start to end.
        /// </summary>
        public Java.Lang.Object[] GetSpans(int start, int end, object type) => spans.ConvertAll(s => s.Span).ToArray();
        /// <summary>
        /// A span that is not attached gives 0 here, from the default tuple, where Android gives
        /// -1.
        /// </summary>
        public int GetSpanStart(Java.Lang.Object what) => spans.Find(s => s.Span == what).Start;
        public int GetSpanEnd(Java.Lang.Object what) => spans.Find(s => s.Span == what).End;
        public override string ToString() => text;
    }

    public partial class SpannableStringBuilder : Java.Lang.Object, IEditable
    {
        private readonly System.Text.StringBuilder text;

        public SpannableStringBuilder() { text = new System.Text.StringBuilder(); }
        public SpannableStringBuilder(string text) { this.text = new System.Text.StringBuilder(text ?? string.Empty); }
        public SpannableStringBuilder(Java.Lang.ICharSequence text) : this(text?.ToString()) { }

        public int Length() => text.Length;
        public SpannableStringBuilder Append(string value) { text.Append(value); return this; }
        public SpannableStringBuilder Append(Java.Lang.ICharSequence value) { text.Append(value?.ToString()); return this; }
        public SpannableStringBuilder Append(Java.Lang.ICharSequence value, Java.Lang.Object what, SpanTypes flags) { text.Append(value?.ToString()); return this; }
        public SpannableStringBuilder Append(string value, Java.Lang.Object what, SpanTypes flags) { text.Append(value); return this; }
        /// <summary>
        /// Attaches nothing, unlike Android; the Append overloads that take a span likewise add
        /// only the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
        public void Clear() => text.Clear();
        public override string ToString() => text.ToString();
    }

    public partial interface ITextWatcher : Android.Runtime.IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public partial interface IInputFilter : Android.Runtime.IJavaObject
    {
    }

    public partial class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
    }

    public partial class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after)
        {
            Text = text?.ToString() ?? string.Empty;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public partial class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public static partial class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(Java.Lang.ICharSequence str) => string.IsNullOrEmpty(str?.ToString());
        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);
        public static string HtmlEncode(string s) => System.Net.WebUtility.HtmlEncode(s);
        public static bool IsDigitsOnly(string str) => str != null && System.Linq.Enumerable.All(str, char.IsDigit);

        /// <summary>Cuts the end of <paramref name="text"/> and adds an ellipsis until the paint measures it within <paramref name="avail"/>.</summary>
        public static string Ellipsize(string text, TextPaint p, float avail, TruncateAt where)
        {
            // The where argument is ignored, so Start and Middle also cut at the end, unlike
            // Android.
            if (text == null || p.MeasureText(text) <= avail) return text;
            var cut = text;
            while (cut.Length > 0 && p.MeasureText(cut + "\u2026") > avail) cut = cut.Substring(0, cut.Length - 1);
            return cut + "\u2026";
        }

        public sealed partial class TruncateAt : Java.Lang.Object
        {
            public static readonly TruncateAt Start = new TruncateAt();
            public static readonly TruncateAt Middle = new TruncateAt();
            public static readonly TruncateAt End = new TruncateAt();
            public static readonly TruncateAt Marquee = new TruncateAt();
        }
    }

    public static partial class Html
    {
        /// <summary>
        /// Gives plain text only, with line breaks for br and closing p tags and the flags ignored;
        /// Android builds styling and link spans from the tags.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => new SpannableString(StripTags(source));
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        private static string StripTags(string html)
        {
            if (html == null) return string.Empty;
            var s = System.Text.RegularExpressions.Regex.Replace(html, @"<br\s*/?>|</p>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            s = System.Text.RegularExpressions.Regex.Replace(s, "<[^>]+>", string.Empty);
            return System.Net.WebUtility.HtmlDecode(s).Trim();
        }
    }
}

namespace Android.Text.Method
{
    public partial interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    public partial interface ITransformationMethod : Android.Runtime.IJavaObject
    {
    }

    public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public partial class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
    }

    public partial class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }

    public partial class HideReturnsTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
        public static HideReturnsTransformationMethod Instance { get; } = new HideReturnsTransformationMethod();
    }
}
