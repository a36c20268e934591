namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Android.Content;
    using Android.Content.Res;
    using Android.Views;
    using Android.Widget;
    using Microsoft.Maui.ApplicationModel;

    /// <summary>
    /// Adapter that works with lists that implement <see cref="System.Collections.IEnumerable"/>.
    /// </summary>
    /// <typeparam name="T">The data list element type.</typeparam>
    public partial class MembersSpinnerAdapter<T> : ArrayAdapterBase<T>
    {
        /// <summary>
        /// Gets or sets a function to be called when the user is shown list of items to select from.
        /// </summary>
        /// <value>The get drop down view event function.</value>
        public Func<int, T, View, View> DropDownViewFactory { get; set; }

        /// <summary>
        /// Gets the drop down view to be shown for the item selection.
        /// </summary>
        /// <returns>The drop down view.</returns>
        /// <param name="position">The index of the selected item from the list.</param>
        /// <param name="convertView">Convert view.</param>
        /// <param name="parent">The view group that will contain this view.</param>
        public override View GetDropDownView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            if (this.DropDownViewFactory != null)
            {
                // ElementAtOrDefault gives default(T) for a position outside thisList rather than
                // throwing, so the factory must accept default.
                T data = this.thisList.ElementAtOrDefault(position);
                // The factory gets convertView for reuse but not parent. When no factory is set,
                // the base drop-down view is used.
                return this.DropDownViewFactory.Invoke(position, data, convertView);
            }

            return base.GetDropDownView(position, convertView, parent);
        }

        /// <summary>
        /// Dispose the specified disposing.
        /// </summary>
        /// <param name="disposing">Is disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Drops the list reference before base disposal, so the adapter no longer holds the
            // items.
            this.thisList = null;
            base.Dispose(disposing);
        }
    }
}
