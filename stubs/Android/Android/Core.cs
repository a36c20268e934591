// Stand-in for Mono.Android's core framework types (Context, Application, Activity, View, Bundle).
// The classes are partial: each area of the stand-in adds the members its callers use in files of its own.
using System;
using Android.Runtime;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual Context BaseContext { get; protected set; }
    }

    public partial class Intent : Java.Lang.Object
    {
        public Intent() { }
        protected Intent(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Android.Views
{
    public partial class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        public ContextThemeWrapper() { }
        public ContextThemeWrapper(Android.Content.Context baseContext, int themeResId) : base(baseContext) { }
        protected ContextThemeWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) { Context = context; }
        protected View(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Android.Content.Context Context { get; protected set; }
    }

    public abstract partial class ViewGroup : View
    {
        protected ViewGroup(Android.Content.Context context) : base(context) { }
        protected ViewGroup(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Android.App
{
    public partial class Application : Android.Content.ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class Activity : Android.Views.ContextThemeWrapper
    {
        public Activity() { }
        protected Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Android.OS
{
    public sealed partial class Bundle : Java.Lang.Object
    {
        public Bundle() { }
    }
}

namespace AndroidX.Fragment.App
{
    public partial class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity() { }
        protected FragmentActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        protected Fragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
