using System;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    /// <summary>
    /// The name the running program's adapters use for <see cref="BindingAdapter{TDataSource, TViewHolder}"/>,
    /// with its members under the names the binding extensions give them.
    /// </summary>
    public class BindingRecyclerAdapter<TItem, TViewHolder> : BindingAdapter<TItem, TViewHolder>
        where TViewHolder : RecyclerView.ViewHolder
    {
        public BindingRecyclerAdapter()
        {
        }

        public BindingRecyclerAdapter(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public Action<TViewHolder, TItem, int> Generator
        {
            get => this.BindViewHolderAction;
            set => this.BindViewHolderAction = value;
        }

        public Func<ViewGroup, int, TViewHolder> Selector
        {
            get => this.ViewHolderFactory;
            set => this.ViewHolderFactory = value;
        }

        public Action<int, View, int, View> Selection
        {
            get => this.ItemSelectedAction;
            set => this.ItemSelectedAction = value;
        }
    }
}
