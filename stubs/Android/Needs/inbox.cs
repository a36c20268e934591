// Needs of the inbox helper's files (web views), to be merged by the lead with the owners' stand-ins.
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
