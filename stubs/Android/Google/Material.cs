// Stand-in for Google.Android.Material (Xamarin.Google.Android.Material): the widgets keep their state
// (error text, tabs and selection, bottom sheet state, listeners) in memory; nothing is drawn or animated.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;

namespace Google.Android.Material.TextField
{
    [Register("com/google/android/material/textfield/TextInputLayout", DoNotGenerateAcw = true)]
    public partial class TextInputLayout : LinearLayout
    {
        private string error;

        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// This stub drops defStyleAttr and builds the layout from the context and attributes
        /// alone, unlike the library, which applies the given default style attribute.
        /// </summary>
        public TextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected TextInputLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual EditText EditText => FindEditText(this);

        public virtual bool ErrorEnabled { get; set; }

        public virtual bool HintEnabled { get; set; } = true;

        public virtual string Error
        {
            get => this.ErrorEnabled ? this.error : null;
            set
            {
                this.error = value;
                if (!string.IsNullOrEmpty(value))
                {
                    this.ErrorEnabled = true;
                }
            }
        }

        public virtual int ErrorTextAppearance { get; private set; }

        public virtual void SetErrorTextAppearance(int errorTextAppearance) => this.ErrorTextAppearance = errorTextAppearance;

        private static EditText FindEditText(ViewGroup group)
        {
            for (int i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                if (child is EditText editText)
                {
                    return editText;
                }

                if (child is ViewGroup inner && FindEditText(inner) is EditText found)
                {
                    return found;
                }
            }

            return null;
        }
    }

    [Register("com/google/android/material/textfield/TextInputEditText", DoNotGenerateAcw = true)]
    public partial class TextInputEditText : AndroidX.AppCompat.Widget.AppCompatEditText
    {
        public TextInputEditText(Context context) : base(context) { }
        public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextInputEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected TextInputEditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public global::Android.Content.Res.ColorStateList SupportBackgroundTintList { get => BackgroundTintList; set => BackgroundTintList = value; }
    }
}

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout", DoNotGenerateAcw = true)]
    public partial class AppBarLayout : LinearLayout
    {
        private readonly List<IOnOffsetChangedListener> offsetChangedListeners = new List<IOnOffsetChangedListener>();

        public AppBarLayout(Context context) : base(context) { }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppBarLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public interface IOnOffsetChangedListener : IJavaObject
        {
            void OnOffsetChanged(AppBarLayout appBarLayout, int verticalOffset);
        }

        public virtual bool Expanded { get; private set; } = true;

        /// <summary>
        /// This stub always reports 0, unlike the library, which sums the scroll ranges of the
        /// children that carry scroll flags.
        /// </summary>
        public virtual int TotalScrollRange => 0;

        public virtual void AddOnOffsetChangedListener(IOnOffsetChangedListener listener)
        {
            if (listener != null && !this.offsetChangedListeners.Contains(listener))
            {
                this.offsetChangedListeners.Add(listener);
            }
        }

        public virtual void RemoveOnOffsetChangedListener(IOnOffsetChangedListener listener) => this.offsetChangedListeners.Remove(listener);

        public virtual void SetExpanded(bool expanded) => this.SetExpanded(expanded, true);

        /// <summary>
        /// This stub ignores the animate argument and tells each listener at once, with an offset
        /// of 0 whether expanding or collapsing, unlike the library, which moves the bar and
        /// reports the offset it actually reaches as it lays out.
        /// </summary>
        public virtual void SetExpanded(bool expanded, bool animate)
        {
            this.Expanded = expanded;
            foreach (var listener in this.offsetChangedListeners.ToArray())
            {
                listener.OnOffsetChanged(this, 0);
            }
        }

        public new partial class LayoutParams : LinearLayout.LayoutParams
        {
            public const int ScrollFlagNoScroll = 0;
            public const int ScrollFlagScroll = 1;
            public const int ScrollFlagExitUntilCollapsed = 2;
            public const int ScrollFlagEnterAlways = 4;
            public const int ScrollFlagEnterAlwaysCollapsed = 8;
            public const int ScrollFlagSnap = 16;

            public LayoutParams(int width, int height) : base(width, height) { }

            public virtual int ScrollFlags { get; set; }
        }

        public partial class Behavior : CoordinatorLayout.Behavior
        {
            public Behavior() { }
            public Behavior(Context context, IAttributeSet attrs) : base(context, attrs) { }
            protected Behavior(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

            public DragCallback Drag { get; private set; }

            public virtual void SetDragCallback(DragCallback callback) => this.Drag = callback;

            /// <summary>
            /// This stub always declines nested scrolls, unlike the library, which starts one for
            /// vertical scrolling when the bar has a scroll range.
            /// </summary>
            public virtual bool OnStartNestedScroll(CoordinatorLayout parent, Java.Lang.Object child, View directTargetChild, View target, int nestedScrollAxes, int type) => false;

            public abstract partial class DragCallback : Java.Lang.Object
            {
                protected DragCallback() { }
                protected DragCallback(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

                public abstract bool CanDrag(Java.Lang.Object appBarLayout);
            }
        }
    }

    [Register("com/google/android/material/appbar/CollapsingToolbarLayout", DoNotGenerateAcw = true)]
    public partial class CollapsingToolbarLayout : FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CollapsingToolbarLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual string Title { get; set; }

        public virtual int ExpandedTitleMarginTop { get; set; }

        public virtual void SetTitle(string title) => this.Title = title;
    }
}

namespace Google.Android.Material.BottomSheet
{
    [Register("com/google/android/material/bottomsheet/BottomSheetBehavior", DoNotGenerateAcw = true)]
    public partial class BottomSheetBehavior : CoordinatorLayout.Behavior
    {
        public const int StateDragging = 1;
        public const int StateSettling = 2;
        public const int StateExpanded = 3;
        public const int StateCollapsed = 4;
        public const int StateHidden = 5;
        public const int StateHalfExpanded = 6;

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, BottomSheetBehavior> Behaviors = new System.Runtime.CompilerServices.ConditionalWeakTable<View, BottomSheetBehavior>();
        private readonly List<BottomSheetCallback> callbacks = new List<BottomSheetCallback>();
        private int state = StateCollapsed;
        private View sheet;

        public BottomSheetBehavior() { }
        public BottomSheetBehavior(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected BottomSheetBehavior(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>
        /// This stub accepts any value, sets it at once and tells the callbacks synchronously;
        /// OnSlide is never called. The library throws for the dragging and settling states,
        /// ignores the hidden state when the sheet is not hideable, and reaches the new state
        /// through settling and animation.
        /// </summary>
        public virtual int State
        {
            get => this.state;
            set
            {
                if (value == this.state)
                {
                    return;
                }

                this.state = value;
                foreach (var callback in this.callbacks.ToArray())
                {
                    callback.OnStateChanged(this.sheet, value);
                }
            }
        }

        public virtual int PeekHeight { get; set; }

        public virtual bool Hideable { get; set; }

        public virtual bool SkipCollapsed { get; set; }

        public virtual bool Draggable { get; set; } = true;

        public virtual bool FitToContents { get; set; } = true;

        /// <summary>
        /// This stub hands back one behavior per view, made on first use, for any view. The library
        /// throws unless the view is a child of a CoordinatorLayout whose layout params already
        /// hold a BottomSheetBehavior.
        /// </summary>
        public static BottomSheetBehavior From(View view)
        {
            var behavior = Behaviors.GetValue(view, v => new BottomSheetBehavior());
            behavior.sheet = view;
            return behavior;
        }

        public virtual void SetPeekHeight(int peekHeight, bool animate) => this.PeekHeight = peekHeight;

        public virtual void AddBottomSheetCallback(BottomSheetCallback callback)
        {
            if (callback != null && !this.callbacks.Contains(callback))
            {
                this.callbacks.Add(callback);
            }
        }

        public virtual void RemoveBottomSheetCallback(BottomSheetCallback callback) => this.callbacks.Remove(callback);

        public abstract partial class BottomSheetCallback : Java.Lang.Object
        {
            protected BottomSheetCallback() { }
            protected BottomSheetCallback(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

            public abstract void OnSlide(View bottomSheet, float slideOffset);

            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }

    public partial class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
        /// <summary>
        /// This stub ignores the theme argument, unlike the library, which styles the dialog with
        /// it.
        /// </summary>
        public BottomSheetDialog(Context context, int theme) : base(context) { }
        protected BottomSheetDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public partial class BottomSheetDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {
        public BottomSheetDialogFragment() { }
        protected BottomSheetDialogFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Google.Android.Material.Tabs
{
    [Register("com/google/android/material/tabs/TabLayout", DoNotGenerateAcw = true)]
    public partial class TabLayout : HorizontalScrollView
    {
        private readonly List<Tab> tabs = new List<Tab>();
        private readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();
        private Tab selected;
        private AndroidX.ViewPager.Widget.ViewPager pager;

        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// As with TextInputLayout, defStyleAttr is dropped here, unlike in the library.
        /// </summary>
        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected TabLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public event EventHandler<TabUnselectedEventArgs> TabUnselected;

        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public interface IOnTabSelectedListener : IJavaObject
        {
            void OnTabReselected(Tab tab);

            void OnTabSelected(Tab tab);

            void OnTabUnselected(Tab tab);
        }

        public virtual int TabCount => this.tabs.Count;

        public virtual int SelectedTabPosition => this.selected?.Position ?? -1;

        public virtual Tab NewTab() => new Tab { Parent = this };

        public virtual void AddTab(Tab tab)
        {
            tab.Parent = this;
            this.tabs.Add(tab);
            if (this.selected == null)
            {
                this.SelectTab(tab);
            }
        }

        public virtual void RemoveAllTabs()
        {
            this.tabs.Clear();
            this.selected = null;
        }

        public virtual void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            this.RemoveAllTabs();
            this.TabSelected -= this.OnTabSelectedForPager;
            if (viewPager?.Adapter == null)
            {
                return;
            }

            for (int i = 0; i < viewPager.Adapter.Count; i++)
            {
                this.AddTab(this.NewTab().SetText(viewPager.Adapter.GetPageTitleFormatted(i)?.ToString()));
            }

            this.GetTabAt(viewPager.CurrentItem)?.Select();
            this.pager = viewPager;
            this.TabSelected += this.OnTabSelectedForPager;
        }

        public virtual Tab GetTabAt(int index) => index >= 0 && index < this.tabs.Count ? this.tabs[index] : null;

        public virtual void AddOnTabSelectedListener(IOnTabSelectedListener listener)
        {
            if (listener != null && !this.listeners.Contains(listener))
            {
                this.listeners.Add(listener);
            }
        }

        public virtual void RemoveOnTabSelectedListener(IOnTabSelectedListener listener) => this.listeners.Remove(listener);

        public virtual void SelectTab(Tab tab, bool updateIndicator) => this.SelectTab(tab);

        public virtual void SelectTab(Tab tab)
        {
            var previous = this.selected;
            if (previous == tab)
            {
                if (tab != null)
                {
                    this.listeners.ToArray().ForEach(l => l.OnTabReselected(tab));
                    this.TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                }

                return;
            }

            this.selected = tab;
            if (previous != null)
            {
                this.listeners.ToArray().ForEach(l => l.OnTabUnselected(previous));
                this.TabUnselected?.Invoke(this, new TabUnselectedEventArgs(previous));
            }

            if (tab != null)
            {
                this.listeners.ToArray().ForEach(l => l.OnTabSelected(tab));
                this.TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            }
        }

        private void OnTabSelectedForPager(object sender, TabSelectedEventArgs e) => this.pager.CurrentItem = e.Tab.Position;

        public partial class Tab : Java.Lang.Object
        {
            public Tab() { }
            protected Tab(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

            public TabLayout Parent { get; set; }

            public virtual string Text { get; set; }

            public virtual string ContentDescription { get; set; }

            public virtual Java.Lang.Object Tag { get; set; }

            public virtual View CustomView { get; set; }

            public virtual int Position => this.Parent?.tabs.IndexOf(this) ?? -1;

            public virtual bool IsSelected => this.Parent?.selected == this;

            public virtual Tab SetText(string text)
            {
                this.Text = text;
                return this;
            }

            public virtual Tab SetContentDescription(string contentDescription)
            {
                this.ContentDescription = contentDescription;
                return this;
            }

            public virtual Tab SetCustomView(View view)
            {
                this.CustomView = view;
                return this;
            }

            public virtual void Select() => this.Parent?.SelectTab(this);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) => this.Tab = tab;

            public Tab Tab { get; }
        }

        public class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab) => this.Tab = tab;

            public Tab Tab { get; }
        }

        public class TabReselectedEventArgs : EventArgs
        {
            public TabReselectedEventArgs(Tab tab) => this.Tab = tab;

            public Tab Tab { get; }
        }
    }

    internal static class ListExtensions
    {
        public static void ForEach<T>(this T[] items, Action<T> action) => Array.ForEach(items, action);
    }

    public partial class TabLayoutMediator : Java.Lang.Object
    {
        private readonly TabLayout tabLayout;
        private readonly AndroidX.ViewPager2.Widget.ViewPager2 viewPager;
        private readonly ITabConfigurationStrategy strategy;
        private readonly PageCallback pageCallback;

        public TabLayoutMediator(TabLayout tabLayout, AndroidX.ViewPager2.Widget.ViewPager2 viewPager, ITabConfigurationStrategy tabConfigurationStrategy)
        {
            this.tabLayout = tabLayout;
            this.viewPager = viewPager;
            this.strategy = tabConfigurationStrategy;
            this.pageCallback = new PageCallback(tabLayout);
        }

        public interface ITabConfigurationStrategy : IJavaObject
        {
            void OnConfigureTab(TabLayout.Tab tab, int position);
        }

        public virtual bool IsAttached { get; private set; }

        /// <summary>
        /// This stub makes no tabs and does not throw when the pager has no adapter, and it adds
        /// its handlers again if called twice. The library throws in both cases, and it also
        /// rebuilds the tabs when the adapter's data changes, which this stub never does.
        /// </summary>
        public virtual void Attach()
        {
            this.IsAttached = true;
            this.tabLayout.RemoveAllTabs();
            int count = this.viewPager.Adapter?.ItemCount ?? 0;
            for (int i = 0; i < count; i++)
            {
                var tab = this.tabLayout.NewTab();
                this.strategy.OnConfigureTab(tab, i);
                this.tabLayout.AddTab(tab);
            }

            this.tabLayout.GetTabAt(this.viewPager.CurrentItem)?.Select();
            this.tabLayout.TabSelected += this.OnTabSelected;
            this.viewPager.RegisterOnPageChangeCallback(this.pageCallback);
        }

        public virtual void Detach()
        {
            this.tabLayout.TabSelected -= this.OnTabSelected;
            this.viewPager.UnregisterOnPageChangeCallback(this.pageCallback);
            this.IsAttached = false;
        }

        private void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs e) => this.viewPager.SetCurrentItem(e.Tab.Position, true);

        private sealed class PageCallback : AndroidX.ViewPager2.Widget.ViewPager2.OnPageChangeCallback
        {
            private readonly TabLayout tabLayout;

            public PageCallback(TabLayout tabLayout) => this.tabLayout = tabLayout;

            public override void OnPageSelected(int position)
            {
                if (this.tabLayout.SelectedTabPosition != position)
                {
                    this.tabLayout.GetTabAt(position)?.Select();
                }
            }
        }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton", DoNotGenerateAcw = true)]
    public partial class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected FloatingActionButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Google.Android.Material.ImageView
{
    [Register("com/google/android/material/imageview/ShapeableImageView", DoNotGenerateAcw = true)]
    public partial class ShapeableImageView : AndroidX.AppCompat.Widget.AppCompatImageView
    {
        public ShapeableImageView(Context context) : base(context) { }
        public ShapeableImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ShapeableImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}

namespace Google.Android.Material.Card
{
    // The real card derives from AndroidX CardView, a FrameLayout; nothing here calls CardView itself.
    [Register("com/google/android/material/card/MaterialCardView", DoNotGenerateAcw = true)]
    public partial class MaterialCardView : FrameLayout
    {
        public MaterialCardView(Context context) : base(context) { }
        public MaterialCardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected MaterialCardView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual bool Checked { get; set; }
    }
}

namespace Google.Android.Material.Snackbar
{
    public interface IContentViewCallback : IJavaObject
    {
        void AnimateContentIn(int delay, int duration);

        void AnimateContentOut(int delay, int duration);
    }

    // Show adds the bar's view to its parent and Dismiss (or the end of a short or long duration) takes it away,
    // so the device's screen lists it while it shows.
    public abstract partial class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private readonly List<BaseCallback> callbacks = new List<BaseCallback>();
        private readonly ViewGroup parent;
        private int showCount;

        /// <summary>
        /// This stub ignores contentViewCallback and accepts a null parent, after which Show does
        /// nothing. The library throws when the parent or content is null, and it uses the callback
        /// to animate the content in and out.
        /// </summary>
        protected BaseTransientBottomBar(ViewGroup parent, View content, IContentViewCallback contentViewCallback)
        {
            this.parent = parent;
            var bar = new FrameLayout(parent.Context);
            bar.AddView(content);
            this.View = bar;
        }

        protected BaseTransientBottomBar(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public View View { get; }

        public virtual int Duration { get; set; }

        public virtual bool IsShown { get; private set; }

        public virtual BaseTransientBottomBar SetDuration(int duration)
        {
            this.Duration = duration;
            return this;
        }

        public virtual BaseTransientBottomBar AddCallback(BaseCallback callback)
        {
            if (callback != null)
            {
                this.callbacks.Add(callback);
            }

            return this;
        }

        public virtual BaseTransientBottomBar RemoveCallback(BaseCallback callback)
        {
            this.callbacks.Remove(callback);
            return this;
        }

        /// <summary>
        /// This stub adds the view and calls OnShown synchronously and keeps no queue, so several
        /// bars can show at once. The library calls OnShown after its show animation, and it shows
        /// one bar at a time, dismissing the current one with the consecutive event when another is
        /// shown.
        /// </summary>
        public virtual void Show()
        {
            if (this.IsShown || this.parent == null)
            {
                return;
            }

            this.IsShown = true;
            this.parent.AddView(this.View);
            foreach (var callback in this.callbacks.ToArray())
            {
                callback.OnShown(this);
            }

            int timeout = this.Duration == LengthShort ? 1500 : this.Duration == LengthLong ? 2750 : this.Duration;
            if (timeout > 0)
            {
                int shown = ++this.showCount;
                this.View.PostDelayed(
                    () =>
                    {
                        if (this.IsShown && shown == this.showCount)
                        {
                            this.DismissWith(BaseCallback.DismissEventTimeout);
                        }
                    },
                    timeout);
            }
        }

        public virtual void Dismiss() => this.DismissWith(BaseCallback.DismissEventManual);

        /// <summary>
        /// This stub removes the view and calls OnDismissed synchronously, unlike the library,
        /// which does both after its hide animation ends.
        /// </summary>
        private void DismissWith(int dismissEvent)
        {
            if (!this.IsShown)
            {
                return;
            }

            this.IsShown = false;
            this.parent.RemoveView(this.View);
            foreach (var callback in this.callbacks.ToArray())
            {
                callback.OnDismissed(this, dismissEvent);
            }
        }

        public abstract partial class BaseCallback : Java.Lang.Object
        {
            public const int DismissEventSwipe = 0;
            public const int DismissEventAction = 1;
            public const int DismissEventTimeout = 2;
            public const int DismissEventManual = 3;
            public const int DismissEventConsecutive = 4;

            protected BaseCallback() { }
            protected BaseCallback(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

            public virtual void OnDismissed(Java.Lang.Object transientBottomBar, int e) { }

            public virtual void OnShown(Java.Lang.Object transientBottomBar) { }
        }
    }
}
