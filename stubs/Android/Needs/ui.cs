// Needs of the app's views and bases (helper ui), to be merged by the lead with the owners' stand-ins.
using System;
namespace Android.Views
{
    public partial class View
    {
        public virtual int Baseline => -1;
    }
}

namespace Android.OS
{
    public partial class Handler
    {
        public bool PostAtFrontOfQueue(Action action) => Post(action);
    }
}

namespace Android.Widget
{
    public abstract partial class BaseAdapter<T>
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class CheckedTextView : TextView, ICheckable
    {
        public CheckedTextView(Android.Content.Context context) : base(context) { }
        public CheckedTextView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public bool Checked { get; set; }
        public void Toggle() => Checked = !Checked;
    }
}
