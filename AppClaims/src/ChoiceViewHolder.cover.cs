/*
 * Adds SelectEventHandler and Action, two more names for the row click handler, plus another view
 * lookup name; they all share ItemClicked and FindView.
 */
using System;
using Android.Views;

namespace App.Claims
{
    public partial class ChoiceViewHolder
    {
        public Action<int, View> SelectEventHandler
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }

        public Action<int, View> Action
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }

        public T TryFindViewById<T>(int id)
            where T : View => this.FindView<T>(id);
    }
}
