// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's claims code calls; plain, nothing drawn, state kept in memory.
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public int ViewAdapterPosition { get; set; } = -1;
        }
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        public partial class Theme
        {
            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(set, attrs);
        }
    }

    public partial class TypedArray
    {
        public Android.Graphics.Color GetColor(int index, Android.Graphics.Color defValue) => HasValue(index) ? GetColor(index, 0) : defValue;
    }
}

namespace Android.Graphics
{
    public partial class Rect
    {
        public void SetEmpty() => Set(0, 0, 0, 0);
    }
}

namespace Android.Graphics.Drawables
{
    public abstract partial class Drawable
    {
        public virtual void Draw(Canvas canvas) { }
    }
}
