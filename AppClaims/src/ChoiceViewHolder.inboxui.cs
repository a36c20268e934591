/*
 * Adds Click, another name for the same ItemClicked row click handler.
 */
using System;
using Android.Views;

namespace App.Claims
{
    public partial class ChoiceViewHolder
    {
        public Action<int, View> Click
        {
            get => this.ItemClicked;
            set => this.ItemClicked = value;
        }
    }
}
