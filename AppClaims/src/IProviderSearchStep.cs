namespace App.Claims
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Provider search view model.
    /// </summary>
    internal interface IProviderSearchStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets the selected provider.
        /// </summary>
        HealthProvider SelectedProvider { get; set; }

        /// <summary>
        /// Gets or sets the search results.
        /// </summary>
        ObservableCollection<HealthProvider> SearchResults { get; set; }

        /// <summary>
        /// Gets or sets the search mode.
        /// </summary>
        ProviderSearchKind SearchMode { get; set; }
    }
}
