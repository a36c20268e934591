namespace App.Claims
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Base list view model.
    /// </summary>
    /// <typeparam name="T">
    /// T type to provide implementation for rows.
    /// </typeparam>
    public interface ISectionedList<T>
    {
        /// <summary>
        /// Gets the title.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets a value indicating whether the table has header row.
        /// </summary>
        bool HasHeader { get; }

        /// <summary>
        /// Gets the rows.
        /// </summary>
        ObservableCollection<T> Rows { get; }
    }
}
