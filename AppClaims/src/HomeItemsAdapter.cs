/*
 * Shows home-screen items in a RecyclerView, with a layout chosen by each item's type.
 * GetItemViewType turns an item's ItemType into an int. CreateBaseViewHolder turns that int back
 * into a layout and a holder class. OnBindViewHolder fills only the plain item holders, and the
 * collection passed in becomes the data source.
 */
using System.Collections.ObjectModel;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    internal sealed class HomeItemsAdapter : BindingRecyclerAdapter<HomeScreenItemBase, ChoiceViewHolder>
    {
        public HomeItemsAdapter(ObservableCollection<HomeScreenItemBase> sections)
        {
            DataSource = sections;
            ViewHolderFactory = CreateBaseViewHolder;
        }

        /// <summary>
        /// A null item reports view type 5 instead of reading ItemType.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            HomeScreenItemBase item = GetItemAt(position);
            return (int?)item?.ItemType ?? 5;
        }

        private ChoiceViewHolder CreateBaseViewHolder(ViewGroup parent, int viewType)
        {
            var layoutInflater = LayoutInflater.From(parent.Context);
            var itemType = (HomeScreenItemType)viewType;
            int resourceId;
            View view;

            // The enum's default value, which is zero, gets the header layout; every type other
            // than default or Footer gets the item layout.
            if (itemType == default)
            {
                resourceId = Resource.Layout.HomeScreenHeaderItem;
            }
            else if (itemType == HomeScreenItemType.Footer)
            {
                resourceId = Resource.Layout.HomeScreenFooterItem;
            }
            else
            {
                resourceId = Resource.Layout.HomeScreenItem;
            }

            view = layoutInflater?.Inflate(resourceId, parent, false);

            // Header and footer get a plain ChoiceViewHolder, which OnBindViewHolder never fills,
            // so their content comes from the layout alone.
            if (itemType == default || itemType == HomeScreenItemType.Footer)
            {
                return new ChoiceViewHolder(view);
            }

            return new HomeScreenItemViewHolder(view);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            HomeScreenItemBase item = GetItemAt(position);

            if (holder is HomeScreenItemViewHolder itemViewHolder)
            {
                // The item is cast with as, so an item that is not a HomeScreenItem reaches Bind
                // as null.
                itemViewHolder.Bind(item as HomeScreenItem);
            }
        }
    }
}
