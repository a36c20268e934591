/*
 * Property-changed view model with a screen item, a visibility flag, observable alerts and
 * asynchronous action adding.
 */
namespace App.Claims
{
    public interface IHomeViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        HomeScreenItem HomeScreenItem { get; }

        bool IsVisible { get; }

        System.Collections.ObjectModel.ObservableCollection<HomeScreenItem> Alerts { get; }

        System.Threading.Tasks.Task AddActionsIfNeededAsync();
    }
}
