/*
 * Adapts an IList to a spinner, building each row view with ViewFactory.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using Android.Views;
    using Android.Widget;

    /// <summary>
    /// A spinner adapter over a list of items; each row view comes from ViewFactory.
    /// </summary>
    public class ArrayAdapterBase<T> : BaseAdapter<T>
    {
        protected IList<T> thisList;

        /// <summary>
        /// Replacing the list notifies the adapter, so an attached spinner reloads its rows.
        /// </summary>
        public IList<T> DataSource
        {
            get => this.thisList;
            set
            {
                this.thisList = value;
                this.NotifyDataSetChanged();
            }
        }

        public Func<int, T, View, View> ViewFactory { get; set; }

        /// <summary>
        /// A null list counts as zero rows, so no row is ever requested from it.
        /// </summary>
        public override int Count => this.thisList?.Count ?? 0;

        public override T this[int position] => this.thisList[position];

        /// <summary>
        /// Ids are the row positions, so they change when the list is reordered.
        /// </summary>
        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent)
            => this.ViewFactory?.Invoke(position, this.thisList[position], convertView);
    }
}
