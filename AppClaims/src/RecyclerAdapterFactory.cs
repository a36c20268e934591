using System;
using System.Collections.Generic;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// Builds list adapters whose rows are <see cref="ChoiceViewHolder"/>s inflated from one layout.
    /// </summary>
    public static class RecyclerAdapterFactory
    {
        public static BindingRecyclerAdapter<TItem, ItemViewHolder2> Create<TItem>(IList<TItem> items, Action<ChoiceViewHolder, TItem, int> bind, int layoutId, Action<int, View, int, View> select)
            => new BindingRecyclerAdapter<TItem, ItemViewHolder2>
            {
                ItemLayoutResource = layoutId,
                DataSource = items,
                Generator = bind,
                Selection = select,
            };
    }
}
