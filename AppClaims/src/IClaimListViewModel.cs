namespace App.Claims
{
    using System.Collections.ObjectModel;
    using CommunityToolkit.Mvvm.Input;

    /// <summary>
    /// Claim list view model.
    /// </summary>
    public interface IClaimListViewModel
    {
        /// <summary>
        /// Gets the items.
        /// </summary>
        ObservableCollection<BenefitViewModel> Items { get; }

        /// <summary>
        /// Gets the make claim command.
        /// </summary>
        RelayCommand<string> MakeClaimCommand { get; }

        /// <summary>
        /// Gets the command navigating to a child item.
        /// </summary>
        RelayCommand<int> NavigateToChildCommand { get; }
    }
}
