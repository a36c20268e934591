// Stand-in for Android.Views menus (IMenu, IMenuItem, MenuInflater): items kept in a list.
using System.Collections.Generic;
using System.Linq;

namespace Android.Views
{
    public partial interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool isChecked);
        IMenuItem SetTitle(string title);
        IMenuItem SetIcon(int iconRes);
    }

    public partial interface IMenu : Android.Runtime.IJavaObject
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(string title);
        IMenuItem Add(int titleRes) => Add(Android.App.Application.Context?.GetString(titleRes));
        void Clear();
        void RemoveItem(int id);
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> items = new List<MenuItem>();
        public int Size() => items.Count;
        public IMenuItem GetItem(int index) => items[index];
        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
        /// <summary>
        /// The group and order are ignored, so items stay in insertion order, whereas Android sorts
        /// them by order.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new MenuItem(itemId, title); items.Add(i); return i; }
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public void Clear() => items.Clear();
        public void RemoveItem(int id) => items.RemoveAll(i => i.ItemId == id);
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        public string Title { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted => new Android.Text.SpannableString(Title);
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        /// <summary>
        /// The icon is not kept, unlike Android.
        /// </summary>
        public IMenuItem SetIcon(int iconRes) => this;
    }

    public partial class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Android.Content.Context context) { }
        /// <summary>
        /// Adds no items, whereas Android reads the menu XML resource and adds its items to the
        /// menu.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu) { }
    }
}
