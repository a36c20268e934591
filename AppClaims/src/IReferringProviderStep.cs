namespace App.Claims
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Referring provider search view model.
    /// </summary>
    internal interface IReferringProviderStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets the selected referring provider.
        /// </summary>
        HealthProvider SelectedReferringProvider { get; set; }

        /// <summary>
        /// Gets or sets the search results.
        /// </summary>
        ObservableCollection<HealthProvider> SearchReferringResults { get; set; }

        /// <summary>
        /// Gets or sets the search mode.
        /// </summary>
        ProviderSearchKind SearchReferringMode { get; set; }
    }
}
