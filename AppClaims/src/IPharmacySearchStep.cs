namespace App.Claims
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// View model for the hospital detail referenced in a claim.
    /// </summary>
    internal interface IPharmacySearchStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets the selected hospital in the search list.
        /// </summary>
        HealthProvider SelectedProvider { get; set; }

        /// <summary>
        /// Gets or sets the search results.
        /// </summary>
        ObservableCollection<HealthProvider> SearchResults { get; set; }

        /// <summary>
        /// Gets or sets the search mode.
        /// </summary>
        PharmacySearchScope SearchMode { get; set; }

        /// <summary>
        /// Gets or sets the provider pharmacy details.
        /// </summary>
        string ProviderPharmacy { get; set; }

        /// <summary>
        /// Gets or sets the post code.
        /// </summary>
        string PostCode { get; set; }
    }
}
