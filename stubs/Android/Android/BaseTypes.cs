// Stand-in for further members of the Android, AndroidX, Java and Maui types (see the other files of stubs/Android)
// that the app's sdks code calls; plain, nothing drawn, state kept in memory.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public partial class Application
    {



        public partial interface IActivityLifecycleCallbacks : Android.Runtime.IJavaObject
        {
        }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
    }
}

namespace Android.Content.PM
{
}

namespace Android.OS
{
    public partial class Looper : Java.Lang.Object
    {

    }

    public partial class Handler : Java.Lang.Object
    {

    }
}

namespace Android.Util
{
    public partial interface IAttributeSet
    {
    }
}

namespace Android.App
{
    public partial class Dialog : Java.Lang.Object
    {
    }

    public partial class Service : ContextWrapper
    {
    }
}

namespace Android.Views
{
    public abstract partial class ViewGroup
    {





        public partial class LayoutParams : Java.Lang.Object
        {
        }

        public partial class MarginLayoutParams : LayoutParams
        {
        }
    }
}

namespace Android.Widget
{
    public partial class FrameLayout : Android.Views.ViewGroup
    {
    }

    public partial class LinearLayout : Android.Views.ViewGroup
    {

        public new partial class LayoutParams : MarginLayoutParams
        {
        }
    }

    public partial class HorizontalScrollView : FrameLayout
    {
        protected HorizontalScrollView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class TextView : Android.Views.View
    {
    }

    public partial class EditText : TextView
    {
    }

    public partial class ImageView : Android.Views.View
    {
    }

    public partial class ImageButton : ImageView
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public partial class AppCompatEditText : Android.Widget.EditText
    {
    }

    public partial class AppCompatImageView : Android.Widget.ImageView
    {
    }
}

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatDialog : Android.App.Dialog
    {
        protected AppCompatDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
    }
}

namespace AndroidX.Fragment.App
{
    public partial class Fragment
    {
    }

    public partial class DialogFragment : Fragment
    {
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public partial class CoordinatorLayout : Android.Views.ViewGroup
    {

        public abstract partial class Behavior : Java.Lang.Object
        {
            protected Behavior(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

            public virtual bool OnInterceptTouchEvent(CoordinatorLayout parent, Java.Lang.Object child, Android.Views.MotionEvent ev) => false;

            public virtual bool OnTouchEvent(CoordinatorLayout parent, Java.Lang.Object child, Android.Views.MotionEvent ev) => false;
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView
    {
        public abstract partial class Adapter : Java.Lang.Object
        {
        }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    public partial class ViewPager2 : Android.Views.ViewGroup
    {






        public abstract partial class OnPageChangeCallback : Java.Lang.Object
        {
        }
    }
}

namespace Android.Graphics
{
    public partial struct Color
    {
    }

    public sealed partial class Bitmap : Java.Lang.Object
    {
    }

    public partial class Paint : Java.Lang.Object
    {
    }
}

namespace Android.Graphics.Drawables
{
}

namespace Java.Lang
{
    public partial class Throwable : System.Exception
    {
    }

    public partial class Exception : Throwable
    {
    }
}

namespace Android.Views
{

    public partial class MotionEvent : Java.Lang.Object
    {
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
    }

    public partial class View
    {


    }
}

namespace Java.Lang
{
    public partial interface ICharSequence
    {
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {

    }

    public partial class ViewPager : Android.Views.ViewGroup
    {


    }
}
