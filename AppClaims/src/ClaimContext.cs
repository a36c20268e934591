using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Host of a referring provider search, which owns the search mode and command.
    /// </summary>
    public interface ClaimContext
    {
        RelayCommand<SearchMode2> SearchCommand { get; }

        SearchMode2 SearchMode { get; set; }
    }
}
