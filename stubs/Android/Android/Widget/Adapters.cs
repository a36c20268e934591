// Stand-in for Android.Widget's adapter views (AdapterView, ListView, Spinner) and adapters (BaseAdapter,
// ArrayAdapter): the view builds one child per adapter item when bound; items can be clicked or selected.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial interface IAdapter : Android.Runtime.IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public partial interface IListAdapter : IAdapter
    {
        int GetItemViewType(int position) => 0;
    }

    public partial interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract partial class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<Android.Database.DataSetObserver> observers = new List<Android.Database.DataSetObserver>();

        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool HasStableIds => false;
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public virtual bool IsEnabled(int position) => true;
        public bool IsEmpty => Count == 0;
        public void RegisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Add(observer);
        public void UnregisterDataSetObserver(Android.Database.DataSetObserver observer) => observers.Remove(observer);
        public virtual void NotifyDataSetChanged() { foreach (var o in observers.ToArray()) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { foreach (var o in observers.ToArray()) o.OnInvalidated(); }
    }

    public abstract partial class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? (this[position] is string s ? (Java.Lang.Object)s : null);
    }

    public partial class ArrayAdapter : BaseAdapter
    {
        protected readonly List<object> Items;
        private readonly Context context;
        private readonly int resource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, new List<object>()) { }
        public ArrayAdapter(Context context, int resource, System.Collections.IList objects) : this(context, resource, objects.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, System.Collections.IList objects) : this(context, resource, objects) { }
        private ArrayAdapter(Context context, int resource, List<object> items) { this.context = context; this.resource = resource; Items = items; }

        public Context Context => context;
        public override int Count => Items.Count;
        public override Java.Lang.Object GetItem(int position) => Items[position] as Java.Lang.Object ?? (Java.Lang.Object)Items[position]?.ToString();
        public override long GetItemId(int position) => position;
        /// <summary>
        /// The resource is ignored, unlike Android, which uses it to inflate the drop-down rows.
        /// </summary>
        public void SetDropDownViewResource(int resource) { }
        public void Add(Java.Lang.Object item) { Items.Add(item); NotifyDataSetChanged(); }
        public void AddAll(System.Collections.ICollection items) { Items.AddRange(items.Cast<object>()); NotifyDataSetChanged(); }
        public void Clear() { Items.Clear(); NotifyDataSetChanged(); }
        /// <summary>
        /// Items are matched by their ToString text, unlike Android, which uses indexOf with the
        /// items' equals.
        /// </summary>
        public int GetPosition(Java.Lang.Object item) => Items.FindIndex(i => Equals(i?.ToString(), item?.ToString()));

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The resource and textViewResourceId are ignored and each row is a bare TextView,
            // unlike Android, which inflates the given layout and fills the TextView with that id.
            var text = convertView as TextView ?? new TextView(context) { Id = Android.Resource.Id.Text1 };
            text.Text = Items[position]?.ToString();
            return text;
        }
    }

    public partial class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : base(context, resource, (System.Collections.IList)objects.ToList()) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : base(context, resource, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects) : base(context, resource, (System.Collections.IList)objects.ToList()) { }
        public new T GetItem(int position) => (T)Items[position];
        public void Add(T item) { Items.Add(item); NotifyDataSetChanged(); }
        public void AddAll(IEnumerable<T> items) { Items.AddRange(items.Cast<object>()); NotifyDataSetChanged(); }
    }

    public abstract partial class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        private IOnItemClickListener itemClickListener;
        private IOnItemSelectedListener itemSelectedListener;
        public IOnItemClickListener OnItemClickListener { get => itemClickListener; set => itemClickListener = value; }
        public IOnItemSelectedListener OnItemSelectedListener { get => itemSelectedListener; set => itemSelectedListener = value; }

        /// <summary>
        /// Only SetSelection changes this; setting an adapter leaves it at -1, unlike an Android
        /// Spinner, which selects item 0 once a non-empty adapter is set.
        /// </summary>
        public int SelectedItemPosition { get; private set; } = InvalidPosition;
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 ? RawAdapter?.GetItem(SelectedItemPosition) : null;
        public int Count => RawAdapter?.Count ?? 0;
        internal abstract IAdapter RawAdapter { get; }

        public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter?.GetItem(position);

        /// <summary>
        /// The listener and event fire at once on every call, even for the same position or an
        /// out-of-range one, and the id passed is the position, unlike Android, which reports a
        /// change during the next layout with the adapter's item id.
        /// </summary>
        public virtual void SetSelection(int position)
        {
            SelectedItemPosition = position;
            var view = GetChildAt(position);
            itemSelectedListener?.OnItemSelected(this, view, position, position);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, position));
        }

        public bool PerformItemClick(View view, int position, long id)
        {
            itemClickListener?.OnItemClick(this, view, position, id);
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            return itemClickListener != null || ItemClick != null;
        }

        /// <summary>Rebuilds the children, one per adapter item.</summary>
        internal void Bind()
        {
            RemoveAllViews();
            var adapter = RawAdapter;
            if (adapter == null) return;
            // Every item gets a fresh child and convertView is always null, unlike Android's
            // ListView, which only builds visible rows and recycles them.
            for (int i = 0; i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
        }

        /// <summary>Clicks item <paramref name="position"/> as a tap on the list would (selects it in a spinner).</summary>
        public virtual void ClickItem(int position)
        {
            // This method is not in Android; binding first gives GetChildAt a child even if the
            // view was never laid out.
            Bind();
            PerformItemClick(GetChildAt(position), position, RawAdapter?.GetItemId(position) ?? position);
        }

        public partial interface IOnItemClickListener : Android.Runtime.IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public partial interface IOnItemSelectedListener : Android.Runtime.IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public partial class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public partial class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public partial class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public partial class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    public abstract partial class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        private T adapter;
        private Android.Database.DataSetObserver observer;

        public virtual T Adapter
        {
            get => adapter;
            set
            {
                (adapter as BaseAdapter)?.UnregisterDataSetObserver(observer);
                adapter = value;
                // Only OnChanged rebinds; invalidation is not handled, unlike Android, which
                // clears the view.
                observer ??= new Rebinder(this);
                (adapter as BaseAdapter)?.RegisterDataSetObserver(observer);
                Bind();
            }
        }

        internal override IAdapter RawAdapter => adapter;

        private sealed class Rebinder : Android.Database.DataSetObserver
        {
            private readonly AdapterView owner;
            public Rebinder(AdapterView owner) { this.owner = owner; }
            public override void OnChanged() => owner.Bind();
        }
    }

    public abstract partial class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public new partial class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, int viewType) : base(width, height) { ViewType = viewType; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public int ViewType { get; set; }
        }
    }

    public partial class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ListView(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public Android.Graphics.Drawables.Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
    }

    public partial class Spinner : AdapterView<ISpinnerAdapter>
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Spinner(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public string Prompt { get; set; }
        public void SetSelection(int position, bool animate) => SetSelection(position);
        public override void ClickItem(int position) => SetSelection(position);
    }

    public partial class PopupMenu : Java.Lang.Object
    {
        private readonly Context context;
        public PopupMenu(Context context, View anchor) { this.context = context; }
        public IMenu Menu { get; } = new Menu();
        public MenuInflater MenuInflater => new MenuInflater(context);
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        /// <summary>
        /// Inflate, Show and Dismiss do nothing and MenuItemClick is never raised, unlike Android,
        /// which fills the menu from the resource and shows the popup.
        /// </summary>
        public void Inflate(int menuRes) { }
        public void Show() { }
        public void Dismiss() { }

        public partial class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }

    public partial class PopupWindow : Java.Lang.Object
    {
        /// <summary>
        /// Width, height and focusable are dropped, so Width and Height stay 0, unlike Android,
        /// which stores them.
        /// </summary>
        public PopupWindow(View contentView, int width, int height, bool focusable) { ContentView = contentView; }
        public PopupWindow(Context context) { }
        public View ContentView { get; set; }
        public bool IsShowing { get; private set; }
        public bool OutsideTouchable { get; set; }
        public bool Focusable { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float Elevation { get; set; }
        public event EventHandler DismissEvent;
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable background) { }
        public void ShowAsDropDown(View anchor) => Show();
        /// <summary>
        /// Offsets and the anchor are ignored.
        /// </summary>
        public void ShowAsDropDown(View anchor, int xoff, int yoff) => Show();
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y) => Show();

        private void Show()
        {
            IsShowing = true;
            Android.App.ActivityThread.ShowWindow(this, ContentView, "PopupWindow");
        }

        public void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Android.App.ActivityThread.HideWindow(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Android.Database
{
    public abstract partial class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
