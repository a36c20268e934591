using System.Collections.ObjectModel;

namespace App.Claims
{
    /// <summary>
    /// Claim flow step that holds the referring provider selection.
    /// </summary>
    public interface IReferringClaimFlow
    {
        ProviderDetails SelectedReferringProvider { get; set; }

        ObservableCollection<ProviderDetails> SearchReferringResults { get; set; }

        SearchMode2 SearchReferringMode { get; set; }
    }
}
