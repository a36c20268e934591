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

        public T FindViewByIdCached<T>(int id)
            where T : View => this.FindView<T>(id);
    }
}
