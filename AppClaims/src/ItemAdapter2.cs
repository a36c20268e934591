/*
 * Specializes a list adapter for cancellable items; when a view holder is disposed, the base
 * handling runs first, then the holder's item reference is cleared.
 */
using System;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    internal class ItemAdapter2 : ItemListAdapter<ICancellable>
    {
        public ItemAdapter2(ICancellable item) : base(item)
        {
        }

        /// <summary>
        /// .NET for Android calls this constructor when it wraps an existing Java adapter instance
        /// in a managed object.
        /// </summary>
        public ItemAdapter2(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        protected override void OnViewHolderDisposing(RecyclerView.ViewHolder holder)
        {
            base.OnViewHolderDisposing(holder);
            if (holder is ItemViewHolder2 itemViewHolder)
            {
                itemViewHolder.Item = null;
            }
        }
    }
}
