namespace App.Claims
{
    using System;
    using Android.Views;

    /// <summary>
    /// The row factory and source as the other version's treatment screen (TreatmentItemAdapter) names them.
    /// </summary>
    public partial class FilterableCollectionAdapter
    {
        public Func<int, TreatmentItem2, View, View> ItemViewFactory { get => this._getView; set => this._getView = value; }

        public ISearchableResults<TreatmentItem2> ItemsSource { get => this.DataSource; set => this.DataSource = value; }
    }
}
