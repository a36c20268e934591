/*
 * Row holder that adds a settable bound item, four alias properties over the base ItemClicked
 * action, and two view lookups. Every alias reads and writes the same ItemClicked, so setting any
 * one replaces the handler seen through all the others; setting null through any alias clears it
 * for all.
 */
using System;
using Android.Runtime;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// The other version's row holder: a <see cref="ChoiceViewHolder"/> that also carries its bound item.
    /// </summary>
    public class ItemViewHolder2 : ChoiceViewHolder
    {
        public ItemViewHolder2(View itemView)
            : base(itemView)
        {
        }

        /// <summary>
        /// JNI constructor, used when the Android runtime wraps an existing Java object in this
        /// managed type.
        /// </summary>
        public ItemViewHolder2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public object Item { get; set; }

        public Action<int, View> BoundViewSelectionChangedAction
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }

        public Action<int, View> ViewHolderClickedHandler
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }

        public Action<int, View> ItemClick
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }

        public Action<int, View> Tapped
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }

        /// <summary>
        /// Both lookups forward to the base FindView&lt;T&gt; and behave identically.
        /// </summary>
        public T FindViewById<T>(int id)
            where T : View => this.FindView<T>(id);

        public T FindViewByIdCached<T>(int id)
            where T : View => this.FindView<T>(id);
    }
}
