/*
 * Synchronous navigation by page key, with an optional parameter, and the current key exposed.
 */
namespace App.Claims
{
    public interface INavigationService
    {
        string CurrentPageKey { get; }

        void GoBack();

        void NavigateTo(string pageKey);

        void NavigateTo(string pageKey, object parameter);
    }
}
