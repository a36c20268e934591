// Stand-in for AndroidX.RecyclerView.Widget: the RecyclerView creates and binds one view holder per adapter item
// (on the main thread, after each change notice) and keeps their item views as its children.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int Vertical = 1;
        public const int Horizontal = 0;
        public const int ScrollStateIdle = 0;

        private readonly List<ViewHolder> holders = new List<ViewHolder>();
        private readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
        private readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
        private Adapter adapter;
        private bool bindPosted;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
        protected RecyclerView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public bool HasFixedSize { get; set; }
        public bool NestedScrollingEnabled { get; set; } = true;
        public ItemAnimator GetItemAnimator() => itemAnimator;
        private ItemAnimator itemAnimator;
        /// <summary>
        /// Always idle. No scrolling happens, so the Scroll and ScrollStateChanged events below are
        /// never raised here, unlike in AndroidX.
        /// </summary>
        public int ScrollState => ScrollStateIdle;
        public int ItemDecorationCount => decorations.Count;

        public LayoutManager GetLayoutManager() => layoutManager;
        private LayoutManager layoutManager;

        public virtual void SetLayoutManager(LayoutManager layout) { layoutManager = layout; if (layout != null) layout.RecyclerView = this; }

        public Adapter GetAdapter() => adapter;

        public virtual void SetAdapter(Adapter value)
        {
            adapter?.Detach(this);
            adapter = value;
            adapter?.Attach(this);
            Rebind();
        }

        /// <summary>
        /// The removeAndRecycleExistingViews flag is ignored. The swap works like SetAdapter: every
        /// holder is recycled and rebuilt.
        /// </summary>
        public void SwapAdapter(Adapter value, bool removeAndRecycleExistingViews) => SetAdapter(value);

        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;
        public void SetItemAnimator(ItemAnimator animator) => itemAnimator = animator;
        public void SetItemViewCacheSize(int size) { }
        /// <summary>
        /// Decorations are only listed. Rebind never asks them for offsets or drawing, whereas
        /// AndroidX uses them in layout and draw.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);
        public void AddItemDecoration(ItemDecoration decor, int index) => decorations.Insert(index, decor);
        public void RemoveItemDecoration(ItemDecoration decor) => decorations.Remove(decor);
        public void RemoveItemDecorationAt(int index) => decorations.RemoveAt(index);
        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);
        public void ClearOnScrollListeners() => scrollListeners.Clear();
        public void AddOnItemTouchListener(IOnItemTouchListener listener) { }
        /// <summary>
        /// Scroll requests do nothing. Every item is already a bound child, so there is no position
        /// to bring into view.
        /// </summary>
        public void ScrollToPosition(int position) { }
        public void SmoothScrollToPosition(int position) { }
        public void SmoothScrollBy(int dx, int dy) { }
        public void StopScroll() { }
        public void SetRecycledViewPool(RecycledViewPool pool) { }
        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public int GetChildAdapterPosition(View child) => holders.FindIndex(h => h.ItemView == child);
        public int GetChildLayoutPosition(View child) => GetChildAdapterPosition(child);
        public ViewHolder GetChildViewHolder(View child) => holders.FirstOrDefault(h => h.ItemView == child);
        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < holders.Count ? holders[position] : null;
        public ViewHolder FindViewHolderForLayoutPosition(int position) => FindViewHolderForAdapterPosition(position);
        public ViewHolder FindContainingViewHolder(View view) => holders.FirstOrDefault(h => h.ItemView.Walk().Contains(view));

        internal void PostRebind()
        {
            if (bindPosted) return;
            bindPosted = true;
            Android.OS.Looper.MainLooper.Post(() => { if (bindPosted) Rebind(); });
        }

        /// <summary>Creates and binds a holder for every item now.</summary>
        public void Rebind()
        {
            bindPosted = false;
            foreach (var h in holders) adapter?.RecycleHolder(h);
            holders.Clear();
            RemoveAllViews();
            if (adapter == null) return;
            int count = adapter.ItemCount;
            IsComputingLayout = true;
            try
            {
                for (int i = 0; i < count; i++)
                {
                    var type = adapter.GetItemViewType(i);
                    var holder = adapter.OnCreateViewHolder(this, type);
                    holder.Bind(this, i, type, adapter.HasStableIds ? adapter.GetItemId(i) : NoPosition);
                    // The payload list is always empty. A NotifyItemChanged(position, payload)
                    // causes a full bind here, while AndroidX passes the payload for a partial
                    // update.
                    adapter.OnBindViewHolder(holder, i, new List<Java.Lang.Object>());
                    holders.Add(holder);
                    AddView(holder.ItemView);
                    adapter.OnViewAttachedToWindow(holder);
                }
            }
            finally
            {
                IsComputingLayout = false;
            }

            foreach (var l in scrollListeners.ToArray()) l.OnScrolled(this, 0, 0);
        }

        /// <summary>Clicks the item view at <paramref name="position"/> (binding first if a change is pending).</summary>
        public bool ClickItem(int position)
        {
            if (bindPosted || holders.Count == 0) Rebind();
            var holder = FindViewHolderForAdapterPosition(position);
            if (holder == null) return false;
            if (holder.ItemView.PerformClick()) return true;
            return holder.ItemView.Walk().Skip(1).FirstOrDefault(v => v.HasOnClickListeners && v.IsShown)?.PerformClick() ?? false;
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            private readonly List<RecyclerView> views = new List<RecyclerView>();
            private readonly List<AdapterDataObserver> observers = new List<AdapterDataObserver>();

            protected Adapter() { }
            protected Adapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

            public abstract int ItemCount { get; }
            public bool HasStableIds { get; private set; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoPosition;
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }
            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder) { }
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }
            public void SetHasStableIds(bool hasStableIds) => HasStableIds = hasStableIds;
            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => observers.Add(observer);
            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => observers.Remove(observer);

            /// <summary>
            /// Every notice, ranged or not, posts the same full rebind. AndroidX updates only the
            /// touched range and animates it.
            /// </summary>
            public void NotifyDataSetChanged() => Changed();
            public void NotifyItemChanged(int position) => Changed();
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Changed();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed();
            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => Changed();
            public void NotifyItemInserted(int position) => Changed();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Changed();
            public void NotifyItemRemoved(int position) => Changed();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Changed();
            public void NotifyItemMoved(int fromPosition, int toPosition) => Changed();

            private void Changed()
            {
                // Observers get only OnChanged. The range callbacks that AndroidX sends for item
                // and range notices never come.
                foreach (var o in observers.ToArray()) o.OnChanged();
                foreach (var v in views.ToArray()) v.PostRebind();
            }

            internal void Attach(RecyclerView view) { views.Add(view); OnAttachedToRecyclerView(view); }
            internal void Detach(RecyclerView view) { views.Remove(view); OnDetachedFromRecyclerView(view); }
            internal void RecycleHolder(ViewHolder holder) => OnViewRecycled(holder);
        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            private RecyclerView owner;
            private int position = NoPosition;

            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentException("itemView may not be null"); }
            protected ViewHolder(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

            public View ItemView { get; }

            /// <summary>Not on Android's holder: the app's holders call it for a view of their row.</summary>
            public T FindViewById<T>(int id) where T : View => ItemView?.FindViewById<T>(id);

            public int ItemViewType { get; private set; }
            public long ItemId { get; private set; } = NoPosition;
            public bool IsRecyclable { get; private set; } = true;
            public int AdapterPosition => owner?.holders.IndexOf(this) ?? position;
            public int BindingAdapterPosition => AdapterPosition;
            public int AbsoluteAdapterPosition => AdapterPosition;
            public int LayoutPosition => AdapterPosition;
            /// <summary>
            /// Always NoPosition, because there are no change animations to track an old position.
            /// </summary>
            public int OldPosition => NoPosition;
            public void SetIsRecyclable(bool recyclable) => IsRecyclable = recyclable;

            internal void Bind(RecyclerView recyclerView, int pos, int viewType, long id)
            {
                owner = recyclerView;
                position = pos;
                ItemViewType = viewType;
                ItemId = id;
            }
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public View FindViewByPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;
            public virtual bool CanScrollVertically() => false;
            public virtual bool CanScrollHorizontally() => false;
            public virtual void ScrollToPosition(int position) { }
            public int GetPosition(View view) => RecyclerView?.GetChildAdapterPosition(view) ?? NoPosition;
            public virtual Android.OS.IParcelable OnSaveInstanceState() => new SavedState(this);
            public virtual void OnRestoreInstanceState(Android.OS.IParcelable state) { if (state is SavedState saved) ScrollToPosition(saved.Position); }

            private sealed class SavedState : Java.Lang.Object, Android.OS.IParcelable
            {
                public SavedState(LayoutManager manager) { Position = manager is LinearLayoutManager linear ? linear.FindFirstVisibleItemPosition() : 0; }
                public int Position { get; }
            }
        }

        public abstract partial class ItemDecoration : Java.Lang.Object
        {
            protected ItemDecoration() { }
            protected ItemDecoration(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
            public virtual void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, State state) { }
            public virtual void OnDraw(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
            public virtual void OnDrawOver(Android.Graphics.Canvas c, RecyclerView parent, State state) { }
        }

        public abstract partial class OnScrollListener : Java.Lang.Object
        {
            protected OnScrollListener() { }
            protected OnScrollListener(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public abstract partial class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount) { }
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) { }
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) { }
        }

        public partial interface IOnItemTouchListener : Android.Runtime.IJavaObject
        {
        }

        public abstract partial class ItemAnimator : Java.Lang.Object
        {
            public bool SupportsChangeAnimations { get; set; }
            public bool IsRunning => false;
            public long ChangeDuration { get; set; }
        }

        public partial class RecycledViewPool : Java.Lang.Object
        {
            public void SetMaxRecycledViews(int viewType, int max) { }
        }

        public partial class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        public partial class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(RecyclerView recyclerView, int dx, int dy) { RecyclerView = recyclerView; Dx = dx; Dy = dy; }
            public RecyclerView RecyclerView { get; }
            public int Dx { get; }
            public int Dy { get; }
        }

        public partial class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(RecyclerView recyclerView, int newState) { RecyclerView = recyclerView; NewState = newState; }
            public RecyclerView RecyclerView { get; }
            public int NewState { get; }
        }
    }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }

        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public bool StackFromEnd { get; set; }
        public override bool CanScrollVertically() => Orientation == Vertical;
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        /// <summary>
        /// Every item counts as visible. With 8 items, first is 0 and last is 7. With none, both
        /// give -1 (NoPosition). AndroidX computes these from what is laid out on screen.
        /// </summary>
        public int FindFirstVisibleItemPosition() => ItemCount == 0 ? RecyclerView.NoPosition : 0;
        public int FindFirstCompletelyVisibleItemPosition() => FindFirstVisibleItemPosition();
        public int FindLastVisibleItemPosition() => ItemCount - 1;
        public int FindLastCompletelyVisibleItemPosition() => ItemCount - 1;
        public void ScrollToPositionWithOffset(int position, int offset) { }
    }

    public partial class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
        public SpanSizeLookup GetSpanSizeLookup() => lookup;
        public void SetSpanSizeLookup(SpanSizeLookup value) => lookup = value;
        private SpanSizeLookup lookup;

        public abstract partial class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }

    public partial class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public DividerItemDecoration(Context context, int orientation) { }
        /// <summary>
        /// The drawable is ignored, and no divider is ever drawn.
        /// </summary>
        public void SetDrawable(Android.Graphics.Drawables.Drawable drawable) { }
    }

    public partial class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
    }

    /// <summary>Swipe and drag support; the device performs no gestures, so the callbacks are kept only.</summary>
    public partial class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1;
        public const int Down = 2;
        public const int Left = 4;
        public const int Right = 8;
        public const int Start = 16;
        public const int End = 32;
        public const int ActionStateIdle = 0;
        public const int ActionStateSwipe = 1;
        public const int ActionStateDrag = 2;

        public ItemTouchHelper(Callback callback) { Callback_ = callback; }

        internal Callback Callback_ { get; }

        public void AttachToRecyclerView(RecyclerView recyclerView) { }

        public void StartSwipe(RecyclerView.ViewHolder viewHolder) { }

        public abstract partial class Callback : Java.Lang.Object
        {
            protected Callback() { }
            protected Callback(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual void OnChildDraw(Android.Graphics.Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
            public virtual void OnChildDrawOver(Android.Graphics.Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) { }
            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState) { }
            public virtual float GetSwipeThreshold(RecyclerView.ViewHolder viewHolder) => 0.5f;
            public virtual bool IsItemViewSwipeEnabled => true;
            public virtual bool IsLongPressDragEnabled => false;
            /// <summary>
            /// This differs from AndroidX, which also sets the swipe flags in the second byte and
            /// both sets in the low byte. For drag 3 and swipe 12, this gives 196620, while
            /// AndroidX gives 199695.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => dragFlags << 16 | swipeFlags;
        }

        public abstract partial class SimpleCallback : Callback
        {
            private readonly int dragDirs;
            private readonly int swipeDirs;

            protected SimpleCallback(int dragDirs, int swipeDirs) { this.dragDirs = dragDirs; this.swipeDirs = swipeDirs; }
            protected SimpleCallback(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

            public virtual int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => swipeDirs;
            public virtual int GetDragDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => dragDirs;
            public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => MakeMovementFlags(GetDragDirs(recyclerView, viewHolder), GetSwipeDirs(recyclerView, viewHolder));
        }
    }
}

namespace Android.Graphics
{
    public partial class Canvas : Java.Lang.Object
    {
    }
}
