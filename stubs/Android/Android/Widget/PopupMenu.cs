// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's ui code calls; plain, nothing drawn, state kept in memory.
using System;
namespace Android.Views
{
    public partial class View
    {
        public virtual int Baseline => -1;
    }

    public partial interface IViewParent
    {
        void RequestChildFocus(View child, View focused);
    }

    public abstract partial class ViewGroup
    {
        public virtual void RequestChildFocus(View child, View focused) => focused?.RequestFocus();

        public virtual void BringChildToFront(View child)
        {
            if (children.Remove(child))
            {
                children.Add(child);
            }
        }
    }
}

namespace Android.OS
{
    public partial class Handler
    {
        /// <summary>
        /// This is queued like a normal Post, not run ahead of pending messages as on Android.
        /// </summary>
        public bool PostAtFrontOfQueue(Action action) => Post(action);
    }
}

namespace Android.Widget
{
    public abstract partial class BaseAdapter<T>
    {
    }

    public partial class PopupMenu
    {
        private IOnMenuItemClickListener menuItemClickListener;

        public PopupMenu(Android.Content.Context context, Android.Views.View anchor, Android.Views.GravityFlags gravity) : this(context, anchor) { }

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => menuItemClickListener = listener;

        public partial interface IOnMenuItemClickListener : Android.Runtime.IJavaObject
        {
            bool OnMenuItemClick(Android.Views.IMenuItem item);
        }
    }

    public partial class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Android.Content.Context context) : base(context) { }
        public CheckedTextView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
    }
}

namespace Android.Content.Res
{
    public partial class Resources
    {
        public AssetManager Assets { get; } = new AssetManager();
    }
}

namespace Android.Graphics.Drawables
{
    public partial class PaintDrawable : ShapeDrawable
    {
    }
}
