namespace App.Claims
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Base searchable view model implementation.
    /// </summary>
    /// <typeparam name="T">Type of object that this view model will be created for.</typeparam>
    public interface ISearchableResults<T>
    {
        /// <summary>
        /// Gets the search results.
        /// </summary>
        ObservableCollection<T> Results { get; }

        /// <summary>
        /// Gets or sets the search term.
        /// </summary>
        string SearchTerm { get; set; }
    }
}
