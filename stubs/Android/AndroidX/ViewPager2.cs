// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's inbox code calls; plain, nothing drawn, state kept in memory.
using Android.Content;
using Android.Util;

namespace Android.Webkit
{
    public partial class WebView
    {
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        public Android.Graphics.Bitmap Favicon => null;
    }
}

namespace Android.Content
{
    public partial class ActivityNotFoundException : Java.Lang.RuntimeException
    {
    }
}

namespace Android.Views
{
    public partial class View
    {
        public virtual void JumpDrawablesToCurrentState() { }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    // Stand-in for ViewPager2's margin transformer: keeps the margin; nothing is drawn.
    public sealed partial class MarginPageTransformer : Java.Lang.Object, ViewPager2.IPageTransformer
    {
        public MarginPageTransformer(int marginPx) { MarginPx = marginPx; }

        public int MarginPx { get; }

        public void TransformPage(Android.Views.View page, float position) { }
    }
}

namespace Android.App
{
    public partial class Activity
    {
        public virtual bool ReleaseInstance() => false;
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public virtual Java.IO.File FilesDir => new Java.IO.File(Android.App.Application.DataDirectory, "files");
    }
}

namespace AndroidX.ViewPager2.Widget
{
    public partial class ViewPager2
    {
        private readonly System.Collections.Generic.List<AndroidX.RecyclerView.Widget.RecyclerView.ItemDecoration> itemDecorations = new System.Collections.Generic.List<AndroidX.RecyclerView.Widget.RecyclerView.ItemDecoration>();

        public void AddItemDecoration(AndroidX.RecyclerView.Widget.RecyclerView.ItemDecoration decor) => itemDecorations.Add(decor);
    }
}
