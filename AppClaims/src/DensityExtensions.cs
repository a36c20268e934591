namespace App.Claims;

using System;
using Java.Lang;
using Android.Content.Res;
using System.Globalization;
using Math = System.Math;
using Double = System.Double;

public static class DensityExtensions
{
    /// <summary>
    /// The culture is looked up once, on first use, and shared by all currency formatting.
    /// </summary>
    private static readonly Lazy<CultureInfo> CurrencyCulture = new (() => CultureInfo.GetCultureInfo(StringTable3.Get(27941)));

    /// <summary>
    ///  Converts given number of dp to equal number of px.
    /// </summary>
    /// <param name="value">The numeric value representing dp units.</param>
    /// <returns>The number of px.</returns>
    public static float ToPixels(this float value) => value * Resources.System.DisplayMetrics.Density;

    /// <summary>
    /// Converts given number of px to equal number of dp.
    /// </summary>
    /// <param name="value">The numeric value representing px units.</param>
    /// <returns>The number of dp.</returns>
    public static float ToDp(this float value) => value / Resources.System.DisplayMetrics.Density;

    /// <summary>
    /// Converts given number of px to equal number of DP.
    /// </summary>
    /// <param name="value">The numeric value representing px units.</param>
    /// <returns>The number of DP.</returns>
    public static int ToDp(this int value) => Convert.ToInt32(Convert.ToDouble(value).ToDp());

    /// <summary>
    /// Converts given number of px to equal number of DP.
    /// </summary>
    /// <param name="value">The numeric value representing px units.</param>
    /// <returns>The number of DP.</returns>
    public static double ToDp(this double value)
    {
        // Values closer to zero than double.Epsilon return exactly 0.0 without reading display
        // metrics.
        if (Math.Abs(value) < double.Epsilon)
        {
            return 0.0;
        }

        // DensityDpi / 160 gives the density scale; for example, 480 dpi gives 3, so 300 px
        // becomes 100 dp.
        return value / (Resources.System.DisplayMetrics.DensityDpi / 160f);
    }

    /// <summary>
    /// Converts given number of DP to equal number of px.
    /// </summary>
    /// <param name="value">The numeric value representing DP units.</param>
    /// <returns>The number of px.</returns>
    public static int ToPixels(this int value) => Convert.ToInt32(Convert.ToDouble(value).ToPixels());

    /// <summary>
    /// Converts given number of DP to equal number of px.
    /// </summary>
    /// <param name="value">The numeric value representing DP units.</param>
    /// <returns>The number of px.</returns>
    public static double ToPixels(this double value) => (int)Math.Floor(value * (Resources.System.DisplayMetrics.DensityDpi / 160f));

    /// <summary>
    /// Formats plain text to use a currency style font in TextView.
    /// This creates a SpannableString with a smaller relative size for the Cents than for the Dollars.
    /// </summary>
    /// <param name="price">Text to format</param>
    /// <returns>Formatted SpannableString</returns>
    public static ICharSequence ToCharSequence(this decimal? price) => (price.HasValue ? (price.Value.ToString(StringTable3.Get(28060), CurrencyCulture.Value)) : string.Empty).ToCurrencySpannable();

    public static string ToFormattedString(this decimal? price) => price.HasValue ? price.Value.ToString(StringTable3.Get(28003), CurrencyCulture.Value) : string.Empty;

    public static ICharSequence ToCharSequence(this decimal price) => price.ToString(StringTable3.Get(27951), CurrencyCulture.Value).ToCurrencySpannable();

    /// <summary>
    /// The cents are drawn at 0.6364 of the normal size, starting at the '.' and running to the
    /// end.
    /// </summary>
    private static ICharSequence ToCurrencySpannable(this string text)
    {
        // Blank text returns an empty spannable before IndexOf is called.
        if (string.IsNullOrEmpty(text.Trim()))
        {
            return new Android.Text.SpannableString(string.Empty);
        }

        // The formatted text must contain a '.'; the span start comes directly from this index.
        int decimalIndex = text.IndexOf('.');
        Android.Text.SpannableString spannable = new (text);
        spannable.SetSpan(new Android.Text.Style.RelativeSizeSpan(.6364f), decimalIndex, text.Length, 0);
        return spannable;
    }
}
