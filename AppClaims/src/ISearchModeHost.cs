namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
    using CommunityToolkit.Mvvm.Input;
    using WeakEvent;

    /// <summary>
    /// Search view model extension.
    /// </summary>
    public interface ISearchModeHost
    {
        /// <summary>
        /// Gets the search command.
        /// </summary>
        RelayCommand<ProviderSearchKind> SearchCommand { get; }

        /// <summary>
        /// Gets or sets the search mode.
        /// </summary>
        ProviderSearchKind SearchMode { get; set; }
    }

    /// <summary>
    /// Search by name or provider code.
    /// </summary>
    public enum ProviderSearchKind
    {
        /// <summary>
        /// Search by name.
        /// </summary>
        First,

        /// <summary>
        /// Search by code.
        /// </summary>
        Second,

        /// <summary>
        /// Search by business name.
        /// </summary>
        Third,
    }
}
