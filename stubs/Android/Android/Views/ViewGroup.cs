// Stand-in for Android.Views.ViewGroup and its layout params: children kept in order in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public abstract partial class ViewGroup : IViewParent
    {
        private readonly List<View> children = new List<View>();

        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        /// <summary>True for an activity's or dialog's window root.</summary>
        internal bool IsWindowRoot { get; set; }

        public int ChildCount => children.Count;

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>
        /// Android reads layout_width and layout_height from attrs into a plain LayoutParams, but
        /// this stub ignores attrs and gives margin params set to WrapContent.
        /// </summary>
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        protected virtual bool CheckLayoutParams(LayoutParams p) => true;

        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>
        /// Android's default is a plain LayoutParams, not MarginLayoutParams.
        /// </summary>
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>
        /// Both measure methods do nothing here, whereas Android measures each child that is not
        /// gone.
        /// </summary>
        protected virtual void MeasureChildren(int widthMeasureSpec, int heightMeasureSpec) { }

        protected virtual void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec) { }

        public bool ClipChildren { get; set; } = true;
        public void SetClipChildren(bool clipChildren) => ClipChildren = clipChildren;

        public void OffsetDescendantRectToMyCoords(View descendant, Android.Graphics.Rect rect)
        {
            for (var v = descendant; v != null && v != this; v = v.Parent as View)
                rect.Set(rect.Left + v.Left, rect.Top + v.Top, rect.Right + v.Left, rect.Bottom + v.Top);
        }

        public bool ClipToPadding { get; set; } = true;

        public DescendantFocusability DescendantFocusability { get; set; }

        public Android.Animation.LayoutTransition LayoutTransition { get; set; }

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public int IndexOfChild(View child) => children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1, child?.LayoutParameters);

        public virtual void AddView(View child, int index) => AddView(child, index, child?.LayoutParameters);

        public virtual void AddView(View child, LayoutParams lp) => AddView(child, -1, lp);

        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));

        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            // Android throws on a null child, but this stub returns without adding.
            if (child == null) return;
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (lp != null) child.LayoutParameters = lp;
            // Android takes missing params from GenerateDefaultLayoutParams and replaces params
            // that CheckLayoutParams rejects, but here a plain WrapContent LayoutParams is set and
            // no check is made.
            child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            // An index past the end is appended here, whereas Android throws
            // IndexOutOfBoundsException for it.
            if (index < 0 || index > children.Count) children.Add(child); else children.Insert(index, child);
            child.Parent = this;
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
            if (IsAttachedToWindow) foreach (var v in child.Walk()) v.NotifyAttached(true);
        }

        public virtual void RemoveView(View view)
        {
            if (view == null || !children.Remove(view)) return;
            bool attached = IsAttachedToWindow;
            view.Parent = null;
            ChildViewRemoved?.Invoke(this, new ChildViewRemovedEventArgs(this, view));
            if (attached) foreach (var v in view.Walk()) v.NotifyAttached(false);
        }

        public void RemoveViewAt(int index) => RemoveView(GetChildAt(index));

        public void RemoveViewInLayout(View view) => RemoveView(view);

        public virtual void RemoveAllViews()
        {
            foreach (var c in children.ToList()) RemoveView(c);
        }

        public void RemoveAllViewsInLayout() => RemoveAllViews();

        public void RemoveViews(int start, int count)
        {
            foreach (var c in children.Skip(start).Take(count).ToList()) RemoveView(c);
        }

        public IEnumerable<View> Children => children;

        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;

        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in children)
            {
                var found = c.FindViewTraversal(id);
                if (found != null) return found;
            }

            return null;
        }

        public override IEnumerable<View> Walk()
        {
            yield return this;
            foreach (var c in children.ToList())
            {
                foreach (var v in c.Walk()) yield return v;
            }
        }

        public partial class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public LayoutParams(LayoutParams source) : this(source?.Width ?? WrapContent, source?.Height ?? WrapContent) { }

            public LayoutParams(Context context, IAttributeSet attrs) : this(WrapContent, WrapContent) { }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public partial class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) { LeftMargin = m.LeftMargin; TopMargin = m.TopMargin; RightMargin = m.RightMargin; BottomMargin = m.BottomMargin; }
            }

            public MarginLayoutParams(Context context, IAttributeSet attrs) : base(context, attrs) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            /// <summary>
            /// Android keeps start and end margins apart and resolves them by layout direction, but
            /// here they are the same values as left and right.
            /// </summary>
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }

            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        public partial class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }

        public partial class ChildViewRemovedEventArgs : EventArgs
        {
            public ChildViewRemovedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }
    }

    public enum DescendantFocusability
    {
        BeforeDescendants = 131072,
        AfterDescendants = 262144,
        BlockDescendants = 393216,
    }
}
