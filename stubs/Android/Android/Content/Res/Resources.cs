// Stand-in for Android.Content.Res (Resources, Configuration, Theme): values come from the ResourceTable.
using System;
using Android.Util;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        // A string id the app writes as a number that none of its Resource classes names is in the package all the same;
        // its text is not in this tree, so it reads as a placeholder made from the id.
        public virtual string GetString(int id) => ResourceTable.Text(id) ?? (id >> 16 == 0x7f13 ? "#" + id.ToString("x") : throw new NotFoundException("String resource ID #0x" + id.ToString("x")));

        public virtual string GetString(int id, params Java.Lang.Object[] formatArgs) => ResourceTable.Format(GetString(id), formatArgs);

        public string GetText(int id) => GetString(id);

        public string GetQuantityString(int id, int quantity, params Java.Lang.Object[] formatArgs)
        {
            var e = ResourceTable.Value(id);
            var item = e?.Element("item");
            foreach (var i in e?.Elements("item") ?? global::System.Linq.Enumerable.Empty<global::System.Xml.Linq.XElement>())
            {
                // Only "one" and "other" are matched, unlike Android, which picks the quantity by
                // the locale's plural rules.
                if ((string)i.Attribute("quantity") == (quantity == 1 ? "one" : "other")) item = i;
            }

            return ResourceTable.Format(ResourceTable.TextOf(item?.Value), formatArgs);
        }

        public string[] GetStringArray(int id) => ResourceTable.Array(id) ?? global::System.Array.Empty<string>();

        public int GetInteger(int id) => id == Android.Resource.Integer.ConfigShortAnimTime ? 200 : int.TryParse(ResourceTable.Text(id), out var v) ? v : 0;

        public TypedArray ObtainAttributes(Android.Util.IAttributeSet set, int[] attrs) => new TypedArray(set, attrs);

        /// <summary>
        /// The id is ignored here, unlike Android, which reads the items of the array resource it
        /// names.
        /// </summary>
        public TypedArray ObtainTypedArray(int id) => new TypedArray(null);

        public bool GetBoolean(int id) => ResourceTable.Text(id) == "true";

        /// <summary>
        /// The text's number is returned as written, with no dp or sp scaling, unlike Android,
        /// which converts dimensions to pixels using the display metrics.
        /// </summary>
        public float GetDimension(int id) => ParseDimension(ResourceTable.Text(id));

        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        /// <summary>
        /// A color id with no value gives black here, where Android throws NotFoundException.
        /// </summary>
        public Android.Graphics.Color GetColor(int id, Theme theme) => Android.Graphics.Color.ParseColor(ResourceTable.Text(id) ?? "#000000");

        public Android.Graphics.Color GetColor(int id) => GetColor(id, null);

        public ColorStateList GetColorStateList(int id, Theme theme) => ColorStateList.ValueOf(GetColor(id, theme));

        public Android.Graphics.Drawables.Drawable GetDrawable(int id, Theme theme)
        {
            var file = global::System.IO.Path.Combine(ResourceTable.ResourceFolder ?? string.Empty, "drawable", ResourceTable.NameOf(id) + ".xml");
            if (global::System.IO.File.Exists(file) && global::System.Xml.Linq.XDocument.Load(file).Root?.Name.LocalName == "rotate") return new Android.Graphics.Drawables.RotateDrawable { ResourceId = id };
            return new Android.Graphics.Drawables.ColorDrawable { ResourceId = id };
        }

        public Android.Graphics.Drawables.Drawable GetDrawable(int id) => GetDrawable(id, null);

        public int GetIdentifier(string name, string defType, string defPackage) => ResourceTable.IdOf(defType, name);

        public string GetResourceEntryName(int id) => ResourceTable.NameOf(id);

        public string GetResourceName(int id) => ResourceTable.KindOfId(id) + "/" + ResourceTable.NameOf(id);

        internal static float ParseDimension(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            var number = text.TrimEnd('d', 'p', 's', 'x', 'i', 'm', 't');
            return float.TryParse(number, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0;
        }

        public partial class Theme : Java.Lang.Object
        {
            public void ApplyStyle(int resId, bool force) { }

            /// <summary>
            /// This always returns false, unlike Android, which resolves the attribute through the
            /// theme and returns true when it is found.
            /// </summary>
            public bool ResolveAttribute(int resId, TypedValue outValue, bool resolveRefs) => false;
        }

        public partial class NotFoundException : global::System.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }

    public enum UiMode
    {
        NightUndefined = 0,
        NightNo = 16,
        NightYes = 32,
        NightMask = 48,
    }

    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
    }

    public partial class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration other) { FontScale = other.FontScale; UiMode = other.UiMode; Orientation = other.Orientation; }
        public float FontScale { get; set; } = 1f;
        public UiMode UiMode { get; set; } = UiMode.NightNo;
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public int ScreenWidthDp { get; set; } = 411;
        public int ScreenHeightDp { get; set; } = 891;
        public int DensityDpi { get; set; } = 420;
    }

    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { DefaultColor = colors.Length > 0 ? colors[0] : 0; }
        public int DefaultColor { get; private set; }
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new ColorStateList(new int[0][], new[] { color.ToArgb() });
    }
}

namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.625f;
        public float ScaledDensity { get; set; } = 2.625f;
        public int DensityDpi { get; set; } = 420;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2340;
        public float Xdpi { get; set; } = 420;
        public float Ydpi { get; set; } = 420;
    }

    public partial class TypedValue : Java.Lang.Object
    {
        public int Data { get; set; }
        public int ResourceId { get; set; }

        /// <summary>
        /// Pt, In and Mm fall through unchanged here, unlike Android, which scales them by Xdpi.
        /// </summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) => unit switch
        {
            ComplexUnitType.Px => value,
            ComplexUnitType.Dip => value * metrics.Density,
            ComplexUnitType.Sp => value * metrics.ScaledDensity,
            _ => value,
        };

        /// <summary>A dimension <paramref name="data"/> holds its unit in the low 4 bits and its whole value above bit 8.</summary>
        public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics) => (int)Math.Round(ApplyDimension((ComplexUnitType)(data & 0xf), data >> 8, metrics));
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }
}
