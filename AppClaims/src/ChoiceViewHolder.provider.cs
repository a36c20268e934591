/*
 * Adds OnItemClick and GetControl, further names for the shared click handler and the cached view
 * lookup.
 */
using System;
using Android.Views;

namespace App.Claims
{
    public partial class ChoiceViewHolder
    {
        public Action<int, View> OnItemClick
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }

        public T GetControl<T>(int id)
            where T : View => this.FindView<T>(id);
    }
}
