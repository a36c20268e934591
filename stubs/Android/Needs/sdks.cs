// Members of other helpers' namespaces that the sdks stand-ins (Material, Maps, Firebase, Maui, ...) need and the
// skeleton lacks; helper android's and jni's versions take their place when merged. Checked against android's
// tree at 457c174 and jni's at 2d546ab: all are there already except Android.App.Service,
// Android.Graphics.Drawables.ShapeDrawable (with Paint), the (IntPtr, JniHandleOwnership) constructors of
// HorizontalScrollView, AppCompatDialog and CoordinatorLayout.Behavior, and Behavior's OnInterceptTouchEvent and
// OnTouchEvent (CoordinatorLayout, Java.Lang.Object, MotionEvent) virtuals.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public partial class Application
    {
        public static string DataDirectory { get; set; }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { }

        public partial interface IActivityLifecycleCallbacks : Android.Runtime.IJavaObject
        {
            void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public virtual string PackageName { get; set; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

namespace Android.OS
{
    public partial class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();

        public bool IsCurrentThread => true;
    }

    public partial class Handler : Java.Lang.Object
    {
        public Handler(Looper looper) { }

        public bool Post(Action action)
        {
            action();
            return true;
        }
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
        public Dialog(Context context) { }
        protected Dialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class Service : ContextWrapper
    {
        public Service() { }
        protected Service(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Android.Views
{
    public abstract partial class ViewGroup
    {
        protected ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public virtual void AddView(View child) { }

        public virtual void RemoveView(View view) { }

        public virtual int ChildCount => 0;

        public virtual View GetChildAt(int index) => null;

        public partial class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height) { }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
        }
    }
}

namespace Android.Widget
{
    public partial class FrameLayout : Android.Views.ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected FrameLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class LinearLayout : Android.Views.ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected LinearLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public new partial class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected HorizontalScrollView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }
        public TextView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected TextView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected EditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class ImageView : Android.Views.View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected ImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected ImageButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public partial class AppCompatEditText : Android.Widget.EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatEditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatImageView : Android.Widget.ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        protected AppCompatDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public AppCompatDialogFragment() { }
        protected AppCompatDialogFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class Fragment
    {
        public virtual Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState) => null;
    }

    public partial class DialogFragment : Fragment
    {
        public DialogFragment() { }
        protected DialogFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public partial class CoordinatorLayout : Android.Views.ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }

        public abstract partial class Behavior : Java.Lang.Object
        {
            protected Behavior() { }
            protected Behavior(Context context, Android.Util.IAttributeSet attrs) { }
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
            public abstract int ItemCount { get; }
        }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    public partial class ViewPager2 : Android.Views.ViewGroup
    {
        public ViewPager2(Context context) : base(context) { }

        public virtual AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter { get; set; }

        public virtual int CurrentItem { get; set; }

        public virtual void SetCurrentItem(int item, bool smoothScroll) => this.CurrentItem = item;

        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) { }

        public void UnregisterOnPageChangeCallback(OnPageChangeCallback callback) { }

        public abstract partial class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageSelected(int position) { }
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
        public Color Color { get; set; }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class ShapeDrawable : Java.Lang.Object
    {
        public Paint Paint { get; } = new Paint();
    }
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
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public partial class MotionEvent : Java.Lang.Object
    {
    }

    public partial class LayoutInflater : Java.Lang.Object
    {
        public Context Context { get; }
    }

    public partial class View
    {
        public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }

        public virtual ViewStates Visibility { get; set; }

        public bool PostDelayed(Action action, long delayMillis) => true;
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
        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }

    public partial class ViewPager : Android.Views.ViewGroup
    {
        public ViewPager(Context context) : base(context) { }

        public virtual PagerAdapter Adapter { get; set; }

        public virtual int CurrentItem { get; set; }
    }
}
