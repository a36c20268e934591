// Stand-in for AndroidX layout containers: ConstraintLayout (with ConstraintSet), CoordinatorLayout,
// SwipeRefreshLayout, ViewPager and ViewPager2 with their adapters. Constraints are kept, not solved; a pager
// shows its current page (a view or a fragment) as its only child.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;


namespace AndroidX.ConstraintLayout.Widget
{
    public partial class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
        protected ConstraintLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public const int ParentId = 0;
            public const int Unset = -1;
            public const int MatchConstraint = 0;
            public const int Horizontal = 0;
            public const int Vertical = 1;

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context context, IAttributeSet attrs) : base(context, attrs) { }

            public int TopToTop { get; set; } = Unset;
            public int TopToBottom { get; set; } = Unset;
            public int BottomToBottom { get; set; } = Unset;
            public int BottomToTop { get; set; } = Unset;
            public int StartToStart { get; set; } = Unset;
            public int StartToEnd { get; set; } = Unset;
            public int EndToEnd { get; set; } = Unset;
            public int EndToStart { get; set; } = Unset;
            public int LeftToLeft { get; set; } = Unset;
            public int LeftToRight { get; set; } = Unset;
            public int RightToRight { get; set; } = Unset;
            public int RightToLeft { get; set; } = Unset;
            public float HorizontalBias { get; set; } = 0.5f;
            public float VerticalBias { get; set; } = 0.5f;
            public float HorizontalWeight { get; set; }
            public float VerticalWeight { get; set; }
            public string DimensionRatio { get; set; }
            public float GuidePercent { get; set; }
            public int MatchConstraintMaxWidth { get; set; }
            public int MatchConstraintMaxHeight { get; set; }
            public bool ConstrainedWidth { get; set; }
            public bool ConstrainedHeight { get; set; }
            public int Orientation { get; set; } = Unset;
            public float MatchConstraintPercentWidth { get; set; } = 1f;
            public float MatchConstraintPercentHeight { get; set; } = 1f;
            public int GoneTopMargin { get; set; }
        }
    }

    public partial class Barrier : View
    {
        public const int Left = 0;
        public const int Right = 1;
        public const int Top = 2;
        public const int Bottom = 3;
        public const int Start = 5;
        public const int End = 6;

        private int[] referencedIds = new int[0];

        public Barrier(Context context) : base(context) { }
        public Barrier(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Type { get; set; }
        public int[] GetReferencedIds() => referencedIds;
        public void SetReferencedIds(int[] ids) => referencedIds = ids ?? new int[0];
    }

    public partial class Guideline : View
    {
        public Guideline(Context context) : base(context) { }
        public Guideline(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Both guideline setters are empty in this stub, whereas ConstraintLayout's Guideline
        /// stores the begin offset or percent in its layout params so the guideline moves.
        /// </summary>
        public void SetGuidelinePercent(float ratio) { }
        public void SetGuidelineBegin(int margin) { }
    }

    public partial class Group : View
    {
        public Group(Context context) : base(context) { }
        public Group(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// This stub always returns an empty array and ignores SetReferencedIds, unlike
        /// ConstraintLayout's Group, which keeps the ids it is given and applies its visibility to
        /// those views.
        /// </summary>
        public int[] GetReferencedIds() => new int[0];
        public void SetReferencedIds(int[] ids) { }
    }

    public partial class ConstraintSet : Java.Lang.Object
    {
        public const int ParentId = 0;
        public const int Left = 1;
        public const int Right = 2;
        public const int Top = 3;
        public const int Bottom = 4;
        public const int Baseline = 5;
        public const int Start = 6;
        public const int End = 7;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int HorizontalGuideline = 0;
        public const int VerticalGuideline = 1;
        public const int MatchConstraint = 0;
        public const int WrapContent = -2;
        public const int Visible = 0;
        public const int Gone = 8;

        private readonly List<(int StartId, int StartSide, int EndId, int EndSide)> connections = new List<(int, int, int, int)>();

        /// <summary>
        /// Copying from a layout or a layout resource is empty in this stub, unlike ConstraintSet,
        /// which copies every child's constraints; only Clone from another set copies anything
        /// here.
        /// </summary>
        public void Clone(ConstraintLayout constraintLayout) { }
        public void Clone(ConstraintSet set) => connections.AddRange(set.connections);
        public void Clone(Context context, int constraintLayoutId) { }
        public void Connect(int startID, int startSide, int endID, int endSide) => connections.Add((startID, startSide, endID, endSide));
        /// <summary>
        /// The margin argument is ignored here, while ConstraintSet stores it with the connection.
        /// </summary>
        public void Connect(int startID, int startSide, int endID, int endSide, int margin) => Connect(startID, startSide, endID, endSide);
        public void Clear(int viewId) => connections.RemoveAll(c => c.StartId == viewId);
        public void Clear(int viewId, int anchor) => connections.RemoveAll(c => c.StartId == viewId && c.StartSide == anchor);
        public void Create(int guidelineID, int orientation) { }
        public void SetGuidelinePercent(int guidelineID, float ratio) { }
        public void SetMargin(int viewId, int anchor, int value) { }
        public void SetVisibility(int viewId, int visibility) { visibilities[viewId] = visibility; }
        public void ConstrainWidth(int viewId, int width) { }
        public void ConstrainHeight(int viewId, int height) { }
        public void SetHorizontalBias(int viewId, float bias) { }
        public void SetVerticalBias(int viewId, float bias) { }
        public void SetDimensionRatio(int viewId, string ratio) { }
        public void CenterHorizontally(int viewId, int toView) { }
        public void CenterVertically(int viewId, int toView) { }

        private readonly Dictionary<int, int> visibilities = new Dictionary<int, int>();

        /// <summary>
        /// Only visibilities set through SetVisibility reach the layout in this stub; ConstraintSet
        /// also applies every stored connection, size, bias and margin, none of which are applied
        /// here.
        /// </summary>
        public void ApplyTo(ConstraintLayout constraintLayout)
        {
            foreach (var v in visibilities)
            {
                var view = constraintLayout.FindViewById(v.Key);
                if (view != null) view.Visibility = (ViewStates)v.Value;
            }
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public partial class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected CoordinatorLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public new partial class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public Behavior Behavior { get; set; }
            public int Gravity { get; set; }
            public int AnchorId { get; set; } = View.NoId;
        }

        public abstract partial class Behavior : Java.Lang.Object
        {
            protected Behavior() { }
            protected Behavior(Context context, IAttributeSet attrs) { }
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public partial class SwipeRefreshLayout : ViewGroup
    {
        public const int Large = 0;
        public const int Default = 1;

        private IOnRefreshListener listener;

        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected SwipeRefreshLayout(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public bool Refreshing { get; set; }
        public event EventHandler Refresh;
        public void SetOnRefreshListener(IOnRefreshListener l) => listener = l;
        public void SetSize(int size) { }
        public void SetColorSchemeResources(params int[] colorResIds) { }
        public void SetColorSchemeColors(params int[] colors) { }
        public void SetProgressBackgroundColorSchemeResource(int colorRes) { }
        public void SetProgressViewOffset(bool scale, int start, int end) { }

        /// <summary>A pull to refresh, as the user's swipe would start it.</summary>
        public void PullToRefresh()
        {
            Refreshing = true;
            listener?.OnRefresh();
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        public partial interface IOnRefreshListener : Android.Runtime.IJavaObject
        {
            void OnRefresh();
        }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        protected PagerAdapter() { }
        protected PagerAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        internal event EventHandler Changed;

        public abstract int Count { get; }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => null;
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual bool IsViewFromObject(View view, Java.Lang.Object @object) => view == @object;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual float GetPageWidth(int position) => 1f;
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual Android.OS.IParcelable SaveState() => null;
        
        public virtual void NotifyDataSetChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public partial class ViewPager : ViewGroup
    {
        private PagerAdapter adapter;
        private int currentItem;
        private Java.Lang.Object shown;
        private readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public int OffscreenPageLimit { get; set; } = 1;
        public int PageMargin { get; set; }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null) adapter.Changed -= OnChanged;
                adapter = value;
                if (adapter != null) adapter.Changed += OnChanged;
                currentItem = 0;
                Android.OS.Looper.MainLooper.Post(ShowCurrent);
            }
        }

        public int CurrentItem { get => currentItem; set => SetCurrentItem(value, true); }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        protected virtual void OnPageScrolled(int position, float offset, int offsetPixels) { }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);
        public void ClearOnPageChangeListeners() => listeners.Clear();

        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            // Out-of-range items are ignored here, whereas ViewPager clamps them to the first or
            // last page. The smoothScroll flag is unused, and PageScrolled and
            // PageScrollStateChanged are never raised.
            if (adapter == null || item < 0 || item >= adapter.Count || item == currentItem) return;
            currentItem = item;
            ShowCurrent();
            foreach (var l in listeners.ToArray()) l.OnPageSelected(item);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        private void OnChanged(object sender, EventArgs e) => ShowCurrent();

        /// <summary>
        /// Only the current page is instantiated, so OffscreenPageLimit has no effect. A data
        /// change rebuilds that page without asking GetItemPosition, unlike ViewPager.
        /// </summary>
        private void ShowCurrent()
        {
            if (shown != null) adapter?.DestroyItem(this, currentItem, shown);
            RemoveAllViews();
            shown = null;
            if (adapter == null || adapter.Count == 0) return;
            currentItem = Math.Min(currentItem, adapter.Count - 1);
            adapter.StartUpdate(this);
            shown = adapter.InstantiateItem(this, currentItem);
            if (shown is View v && v.Parent == null) AddView(v);
            adapter.SetPrimaryItem(this, currentItem, shown);
            adapter.FinishUpdate(this);
        }

        public partial interface IOnPageChangeListener : Android.Runtime.IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public partial class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels) { Position = position; PositionOffset = positionOffset; PositionOffsetPixels = positionOffsetPixels; }
            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public partial class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; }
        }
    }
}

namespace AndroidX.Fragment.App
{
    /// <summary>Shows the adapter's fragment for a page in the pager (the container) through the given manager.</summary>
    public abstract partial class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;

        private readonly FragmentManager manager;

        protected FragmentPagerAdapter(FragmentManager fm) { manager = fm; }
        protected FragmentPagerAdapter(FragmentManager fm, int behavior) { manager = fm; }
        protected FragmentPagerAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (container.Id == View.NoId) container.Id = View.GenerateViewId();
            var fragment = GetItem(position);
            // FragmentPagerAdapter first looks up an existing fragment by this tag and reattaches
            // it; this stub always calls GetItem and adds a new fragment, committing at once
            // rather than in FinishUpdate.
            manager.BeginTransaction().Add(container.Id, fragment, "android:switcher:" + container.Id + ":" + GetItemId(position)).CommitNowAllowingStateLoss();
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // The page leaving is no longer the shown one (as SetPrimaryItem tells it when another page comes) before it goes.
            if (@object is Fragment shown && shown.IsResumed) shown.SetMenuVisibility(false);
            // FragmentPagerAdapter detaches the fragment and keeps it, but this stub removes it,
            // and FragmentStatePagerAdapter here saves no fragment state.
            if (@object is Fragment f && f.IsAdded) manager.BeginTransaction().Remove(f).CommitNowAllowingStateLoss();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => (@object as Fragment)?.View == view;
    }

    public abstract partial class FragmentStatePagerAdapter : FragmentPagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm) : base(fm) { }
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) : base(fm, behavior) { }
        protected FragmentStatePagerAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace AndroidX.ViewPager2.Adapter
{
    /// <summary>A RecyclerView adapter whose items are fragments; the ViewPager2 shows the current one.</summary>
    public abstract partial class FragmentStateAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        protected FragmentStateAdapter(FragmentActivity fragmentActivity) : this(fragmentActivity.SupportFragmentManager, fragmentActivity.Lifecycle) { }
        protected FragmentStateAdapter(AndroidX.Fragment.App.Fragment fragment) : this(fragment.ChildFragmentManager, fragment.Lifecycle) { }
        protected FragmentStateAdapter(FragmentManager fragmentManager, AndroidX.Lifecycle.Lifecycle lifecycle) { Manager = fragmentManager; }
        protected FragmentStateAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        internal FragmentManager Manager { get; }

        public abstract AndroidX.Fragment.App.Fragment CreateFragment(int position);

        public override long GetItemId(int position) => position;

        public virtual bool ContainsItem(long itemId) => itemId >= 0 && itemId < ItemCount;

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => new FragmentViewHolder(new FrameLayout(parent.Context) { Id = View.GenerateViewId() });

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position) { }
    }

    public partial class FragmentViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public FragmentViewHolder(View itemView) : base(itemView) { }
    }
}

namespace AndroidX.ViewPager2.Widget
{
    public partial class ViewPager2 : ViewGroup
    {
        public const int OrientationHorizontal = 0;
        public const int OrientationVertical = 1;
        public const int ScrollStateIdle = 0;
        public const int OffscreenPageLimitDefault = -1;

        private readonly List<OnPageChangeCallback> callbacks = new List<OnPageChangeCallback>();
        private AndroidX.RecyclerView.Widget.RecyclerView.Adapter adapter;
        private int currentItem;
        private AndroidX.Fragment.App.Fragment shownFragment;
        private Observer observer;

        public ViewPager2(Context context) : base(context) { }
        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager2(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public int Orientation { get; set; }
        public bool UserInputEnabled { get; set; } = true;
        public int OffscreenPageLimit { get; set; } = OffscreenPageLimitDefault;
        public bool SaveEnabled { get; set; } = true;
        public bool SaveFromParentEnabled { get; set; } = true;
        public int ScrollState => ScrollStateIdle;
        public void SetPageTransformer(IPageTransformer transformer) { }
        public void RemoveItemDecoration(AndroidX.RecyclerView.Widget.RecyclerView.ItemDecoration decor) { }

        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null && observer != null) adapter.UnregisterAdapterDataObserver(observer);
                adapter = value;
                currentItem = 0;
                // Only the observer's OnChanged is overridden, so range notifications such as item
                // inserts or removals do not refresh the shown page here, unlike ViewPager2.
                if (adapter != null) adapter.RegisterAdapterDataObserver(observer ??= new Observer(this));
                Android.OS.Looper.MainLooper.Post(() => { ShowCurrent(); Selected(); });
            }
        }

        public int CurrentItem { get => currentItem; set => SetCurrentItem(value, true); }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || item < 0 || item >= adapter.ItemCount || item == currentItem) return;
            currentItem = item;
            ShowCurrent();
            Selected();
        }

        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) => callbacks.Add(callback);

        public void UnregisterOnPageChangeCallback(OnPageChangeCallback callback) => callbacks.Remove(callback);

        private void Selected()
        {
            if (adapter == null || adapter.ItemCount == 0) return;
            // ViewPager2 reports scrolling as it happens; this stub sends one selected,
            // zero-offset scrolled and idle triple per selection, and ScrollState is always idle.
            foreach (var c in callbacks.ToArray())
            {
                c.OnPageSelected(currentItem);
                c.OnPageScrolled(currentItem, 0, 0);
                c.OnPageScrollStateChanged(ScrollStateIdle);
            }
        }

        private void ShowCurrent()
        {
            if (shownFragment != null && adapter is AndroidX.ViewPager2.Adapter.FragmentStateAdapter old && shownFragment.IsAdded)
            {
                old.Manager.BeginTransaction().Remove(shownFragment).CommitNowAllowingStateLoss();
            }

            shownFragment = null;
            RemoveAllViews();
            if (adapter == null || adapter.ItemCount == 0) return;
            currentItem = Math.Min(currentItem, adapter.ItemCount - 1);
            var holder = adapter.OnCreateViewHolder(this, adapter.GetItemViewType(currentItem));
            adapter.OnBindViewHolder(holder, currentItem, new List<Java.Lang.Object>());
            AddView(holder.ItemView);
            if (adapter is AndroidX.ViewPager2.Adapter.FragmentStateAdapter fragments)
            {
                shownFragment = fragments.CreateFragment(currentItem);
                fragments.Manager.BeginTransaction().Add(holder.ItemView.Id, shownFragment, "f" + fragments.GetItemId(currentItem)).CommitNowAllowingStateLoss();
            }
        }

        private sealed class Observer : AndroidX.RecyclerView.Widget.RecyclerView.AdapterDataObserver
        {
            private readonly ViewPager2 owner;
            public Observer(ViewPager2 owner) { this.owner = owner; }
            public override void OnChanged() => Android.OS.Looper.MainLooper.Post(owner.ShowCurrent);
        }

        public abstract partial class OnPageChangeCallback : Java.Lang.Object
        {
            protected OnPageChangeCallback() { }
            protected OnPageChangeCallback(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
            public virtual void OnPageScrollStateChanged(int state) { }
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public virtual void OnPageSelected(int position) { }
        }

        public partial interface IPageTransformer : Android.Runtime.IJavaObject
        {
            void TransformPage(View page, float position);
        }
    }
}
