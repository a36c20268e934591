// Stand-in for Android.Text.Style spans, TextPaint and Android.Widget filtering (Filter, IFilterable):
// spans are kept on the text, filters run on the calling thread and publish on the main thread.
using System;
using Android.Graphics;
using Android.Views;

namespace Android.Text
{
    public partial class TextPaint : Paint
    {
        public TextPaint() { }
        public TextPaint(PaintFlags flags) : base(flags) { }
        public TextPaint(Paint p) : base(p) { }
        public int LinkColor { get; set; }
        public bool UnderlineText { get; set; }
        public Color BgColor { get; set; }
        public float Density { get; set; } = 1f;
    }
}

namespace Android.Text.Style
{
    public abstract partial class CharacterStyle : Java.Lang.Object
    {
        protected CharacterStyle() { }
        protected CharacterStyle(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        /// <summary>
        /// Every span here inherits this empty body, so color, underline and strikethrough spans
        /// change nothing on the paint in this stub, unlike Android, where each span writes its
        /// style into the TextPaint.
        /// </summary>
        public virtual void UpdateDrawState(TextPaint tp) { }
    }

    public abstract partial class MetricAffectingSpan : CharacterStyle
    {
        public virtual void UpdateMeasureState(TextPaint textPaint) { }
    }

    public abstract partial class ClickableSpan : CharacterStyle
    {
        protected ClickableSpan() { }
        protected ClickableSpan(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract void OnClick(View widget);
    }

    public partial class URLSpan : ClickableSpan
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; }
        /// <summary>
        /// There is no catch around StartActivity here, unlike Android, which catches a missing
        /// handler for the link and logs it.
        /// </summary>
        public override void OnClick(View widget) => widget.Context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(URL)));
    }

    public partial class ForegroundColorSpan : CharacterStyle
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color.ToArgb(); }
        public ForegroundColorSpan(int color) { ForegroundColor = color; }
        public int ForegroundColor { get; }
    }

    public partial class BackgroundColorSpan : CharacterStyle
    {
        public BackgroundColorSpan(Color color) { BackgroundColor = color.ToArgb(); }
        public BackgroundColorSpan(int color) { BackgroundColor = color; }
        public int BackgroundColor { get; }
    }

    public partial class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }
        public TypefaceStyle Style { get; }
    }

    public partial class TypefaceSpan : MetricAffectingSpan
    {
        /// <summary>
        /// Both constructors drop their argument in this stub, unlike Android, which keeps the
        /// family or typeface and applies it when measuring and drawing.
        /// </summary>
        public TypefaceSpan(string family) { }
        public TypefaceSpan(Typeface typeface) { }
    }

    public partial class UnderlineSpan : CharacterStyle
    {
    }

    public partial class StrikethroughSpan : CharacterStyle
    {
    }

    public partial class RelativeSizeSpan : MetricAffectingSpan
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
        public float SizeChange { get; }
    }

    public partial class AbsoluteSizeSpan : MetricAffectingSpan
    {
        public AbsoluteSizeSpan(int size) { Size = size; }
        /// <summary>
        /// The dip flag is ignored here, unlike Android, which keeps it and reads the size as
        /// density-independent pixels when it is true.
        /// </summary>
        public AbsoluteSizeSpan(int size, bool dip) { Size = size; }
        public int Size { get; }
    }

    public partial class ImageSpan : Java.Lang.Object
    {
        /// <summary>
        /// This stub is not a span subclass and ignores its drawable or resource, unlike Android,
        /// whose ImageSpan extends DynamicDrawableSpan and draws the image.
        /// </summary>
        public ImageSpan(Android.Graphics.Drawables.Drawable drawable) { }
        public ImageSpan(Android.Content.Context context, int resourceId) { }
    }
}

namespace Android.Widget
{
    public partial interface IFilterable : Android.Runtime.IJavaObject
    {
        Filter Filter { get; }
    }

    public abstract partial class Filter : Java.Lang.Object
    {
        protected Filter() { }
        protected Filter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        protected abstract FilterResults PerformFiltering(Java.Lang.ICharSequence constraint);

        protected abstract void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results);

        public virtual Java.Lang.ICharSequence ConvertResultToStringFormatted(Java.Lang.Object resultValue) => new Android.Text.SpannableString(resultValue?.ToString());

        public void InvokeFilter(Java.Lang.ICharSequence constraint)
        {
            // Filtering runs synchronously on the calling thread in this stub, unlike Android,
            // which runs PerformFiltering on a worker thread before posting the results to the
            // main thread.
            var results = PerformFiltering(constraint);
            Android.OS.Looper.MainLooper.Post(() => PublishResults(constraint, results));
        }

        public void InvokeFilter(string constraint) => InvokeFilter(new Android.Text.SpannableString(constraint));

        public partial class FilterResults : Java.Lang.Object
        {
            public int Count { get; set; }
            public Java.Lang.Object Values { get; set; }
        }
    }
}

namespace Android.Views
{
    public partial class ViewStub : View
    {
        public ViewStub(Android.Content.Context context) : base(context) { Visibility = ViewStates.Gone; }
        public ViewStub(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Visibility = ViewStates.Gone;
            // Only the layout attribute is read, so an inflatedId attribute in XML is ignored
            // here, unlike Android, which reads both.
            if (attrs is Android.Util.AttributeSet set) LayoutResource = Android.Content.Res.ResourceTable.Resolve(set.Android("layout"));
        }
        public int LayoutResource { get; set; }
        public int InflatedId { get; set; } = NoId;

        public View Inflate()
        {
            var parent = Parent as ViewGroup ?? throw new InvalidOperationException("ViewStub must have a non-null ViewGroup viewParent");
            var view = LayoutInflater.From(Context).Inflate(LayoutResource, parent, false);
            if (InflatedId != NoId) view.Id = InflatedId;
            int index = parent.IndexOfChild(this);
            parent.RemoveView(this);
            // The stub's layout params are dropped here, and a zero LayoutResource is not rejected
            // first, unlike Android, which passes those params to AddView and throws on a missing
            // layout.
            parent.AddView(view, index);
            return view;
        }
    }

    public partial class ScaleGestureDetector : Java.Lang.Object
    {
        public ScaleGestureDetector(Android.Content.Context context, IOnScaleGestureListener listener) { }
        public float ScaleFactor => 1f;
        public float FocusX => 0;
        public float FocusY => 0;
        public bool IsInProgress => false;
        /// <summary>
        /// The detector never calls its listener in this stub, and its values stay fixed, unlike
        /// Android, which tracks two-finger touches and reports the scale through the listener.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e) => false;

        public partial interface IOnScaleGestureListener : Android.Runtime.IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public partial class SimpleOnScaleGestureListener : Java.Lang.Object, IOnScaleGestureListener
        {
            public virtual bool OnScale(ScaleGestureDetector detector) => false;
            public virtual bool OnScaleBegin(ScaleGestureDetector detector) => true;
            public virtual void OnScaleEnd(ScaleGestureDetector detector) { }
        }
    }

    public abstract partial class ViewOutlineProvider : Java.Lang.Object
    {
        /// <summary>
        /// Background leaves the outline empty in this stub, unlike Android, which takes the
        /// outline from the view's background drawable.
        /// </summary>
        public static readonly ViewOutlineProvider Background = new None();
        protected ViewOutlineProvider() { }
        protected ViewOutlineProvider(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract void GetOutline(View view, Android.Graphics.Outline outline);

        private sealed class None : ViewOutlineProvider
        {
            public override void GetOutline(View view, Android.Graphics.Outline outline) { }
        }
    }

    public partial class View
    {
        public ViewOutlineProvider OutlineProvider { get; set; }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        protected virtual void OnOverScrolled(int scrollX, int scrollY, bool clampedX, bool clampedY) { }

        public partial class BaseSavedState : Java.Lang.Object, Android.OS.IParcelable
        {
            public BaseSavedState(Android.OS.IParcelable superState) { SuperState = superState; }
            public Android.OS.IParcelable SuperState { get; }
        }
    }

    public abstract partial class ViewGroup
    {
        /// <summary>
        /// The listener is discarded and never called, unlike Android, which reports each child
        /// that is added or removed.
        /// </summary>
        public virtual void SetOnHierarchyChangeListener(IOnHierarchyChangeListener listener) { }

        public partial interface IOnHierarchyChangeListener : Android.Runtime.IJavaObject
        {
            void OnChildViewAdded(View parent, View child);
            void OnChildViewRemoved(View parent, View child);
        }
    }
}

namespace Android.Graphics
{
    public partial class Outline : Java.Lang.Object
    {
        /// <summary>
        /// All Outline setters are empty here, unlike Android, which stores the shape that is used
        /// for shadows and clipping.
        /// </summary>
        public void SetRoundRect(int left, int top, int right, int bottom, float radius) { }
        public void SetRect(int left, int top, int right, int bottom) { }
        public void SetOval(int left, int top, int right, int bottom) { }
        public void SetPath(Path path) { }
        public void SetConvexPath(Path convexPath) { }
        public void Offset(int dx, int dy) { }
    }
}

namespace Android.Util
{
    public partial class SparseArray : Java.Lang.Object
    {
        private protected readonly System.Collections.Generic.SortedDictionary<int, object> items = new System.Collections.Generic.SortedDictionary<int, object>();
        public int Size() => items.Count;
        public Java.Lang.Object Get(int key) => items.TryGetValue(key, out var v) ? (Java.Lang.Object)v : null;
        public void Put(int key, Java.Lang.Object value) => items[key] = value;
        public void Append(int key, Java.Lang.Object value) => items[key] = value;
        public void Remove(int key) => items.Remove(key);
        public void Clear() => items.Clear();
        public int KeyAt(int index) => System.Linq.Enumerable.ElementAt(items.Keys, index);
        public Java.Lang.Object ValueAt(int index) => (Java.Lang.Object)System.Linq.Enumerable.ElementAt(items.Values, index);
    }

    public partial class SparseArray<E> : SparseArray
    {
        public new E Get(int key) => items.TryGetValue(key, out var v) ? (E)v : default;
        public void Put(int key, E value) => items[key] = value;
        public new E ValueAt(int index) => (E)System.Linq.Enumerable.ElementAt(items.Values, index);
    }
}
