using System;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class ItemAdapter : ItemListAdapter<ICancellable>
    {
        public ItemAdapter(ICancellable item) : base(item)
        {
        }

        /// <summary>
        /// Constructor for Android's JNI interop, used when the runtime wraps an existing Java
        /// object; it must keep this signature.
        /// </summary>
        public ItemAdapter(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference,
            transfer)
        {
        }

        protected override void OnViewHolderDisposing(RecyclerView.ViewHolder holder)
        {
            base.OnViewHolderDisposing(holder);
            if (holder is ItemViewHolder2 itemViewHolder)
            {
                // Clearing the holder's reference lets the item be released once the holder is
                // disposed.
                itemViewHolder.Item = null;
            }
        }
    }
}
