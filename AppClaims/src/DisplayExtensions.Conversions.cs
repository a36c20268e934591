/*
 * Converts between density-independent pixels and physical pixels using the system display
 * metrics, and formats decimals as en-AU text with two fraction digits. The float pair scales by
 * Density, while the int and double variants derive the scale from DensityDpi / 160. The spanned
 * formatters pass their text through ConvertString, which shrinks everything from the decimal
 * point onward.
 */
using System.Globalization;
using Android.Content.Res;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using Math = System.Math;

namespace App.Claims
{
    public static partial class DisplayExtensions
    {
        /// <summary>
        /// Created on first use and shared by every formatting method in this class.
        /// </summary>
        private static readonly System.Lazy<CultureInfo> defaultCulture = new System.Lazy<CultureInfo>(() => CultureInfo.GetCultureInfo("en-AU"));

        public static float DpToPixels(this float f)
        {
            return (f * Resources.System.DisplayMetrics.Density);
        }
    
        public static float PixelsToDp(this float f)
        {
            return f / Resources.System.DisplayMetrics.Density;
        }

        public static int PixelsToDpInt(this int i)
        {
            // Convert.ToInt32 rounds halves to even, so 3 px at scale 2 gives 1.5, which becomes
            // 2.
            var result = System.Convert.ToInt32(System.Convert.ToDouble(i).PixelsToDpDouble());
            return result;
        }

        public static double PixelsToDpDouble(this double d)
        {
            // Returns an exact 0 for near-zero input, so the density division is skipped.
            if (Math.Abs(d) < double.Epsilon)
            {
                return 0;
            }

            var result = d / (Resources.System.DisplayMetrics.DensityDpi / 160f);
            return result;
        }

        public static int DpToPixelsInt(this int i)
        {
            var result = System.Convert.ToInt32(System.Convert.ToDouble(i).DpToPixelsDouble());
            return result;
        }

        public static double DpToPixelsDouble(this double d)
        {
            var densityDpi = Resources.System.DisplayMetrics.DensityDpi / 160f;
            // Floors rather than rounds: 15 dp at DensityDpi 420 gives a scale of 2.625 and
            // 39.375, which becomes 39.
            var result = Math.Floor(d * densityDpi);
            return result;
        }

        public static ICharSequence FormatCurrencySpanned(this decimal? d)
        {
            var postString = string.Empty;
            if (d.HasValue)
            {
                // A null value leaves the string empty, which ConvertString turns into an empty
                // span.
                postString = d.Value.ToString("F", defaultCulture.Value);
            }
        
            return ConvertString(postString);
        }
    
        public static string FormatCurrency(this decimal? d)
        {
            var preString = string.Empty;
            if (d != null)
            {
                preString = d.Value.ToString("0.00", defaultCulture.Value);
            }

            return preString;
        }

        public static ICharSequence FormatDecimalSpanned(this decimal d)
        {
            return ConvertString(d.ToString("F", defaultCulture.Value));
        }

        private static ICharSequence ConvertString(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue.Trim()))
            {
                return new SpannableString(string.Empty);
            }
        
            // Output from "F" in en-AU always has a '.', so for "12.50" the index is 2 and the
            // span covers ".50".
            var indexOfFirstDecimal = stringValue.IndexOf('.');
        
            var ss = new SpannableString(stringValue);
            // Draws the point and cents at 0.6364 of the text size. The zero-valued
            // default(SpanTypes) is passed as the span flags.
            ss.SetSpan(new RelativeSizeSpan(0.6364f), indexOfFirstDecimal, stringValue.Length, default(SpanTypes));
            return ss;
        }
    }
}
