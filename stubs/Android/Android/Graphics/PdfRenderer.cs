// Stand-in for further members of Android's Views types (the floating bubble view), Material's BaseTransientBottomBar
// (its Context) and PdfRenderer (render mode) that the app calls; plain, nothing drawn, state kept in memory.
namespace Android.Views
{
    public partial class View
    {
        public int AccessibilityTraversalAfter { get; set; }

        public void InvalidateOutline() { }
    }
}

namespace Google.Android.Material.Snackbar
{
    public abstract partial class BaseTransientBottomBar
    {
        public global::Android.Content.Context Context => View?.Context;
    }
}

namespace Android.Graphics.Pdf
{
    public enum PdfRenderMode
    {
        ForDisplay = 1,
        ForPrint = 2,
    }

    public partial class PdfRenderer
    {
        public partial class Page
        {
            public void Render(Android.Graphics.Bitmap destination, Android.Graphics.Rect destClip, Android.Graphics.Matrix transform, PdfRenderMode renderMode) => Render(destination, destClip, transform, (int)renderMode);
        }
    }
}
