/*
 * An observable benefit list, with a claim command taking a string and a child-navigation command
 * taking an int.
 */
namespace App.Claims
{
    using System.Collections.ObjectModel;
    using CommunityToolkit.Mvvm.Input;

    public interface IBenefitsViewModel
    {
        ObservableCollection<ServiceBenefit> Items { get; }

        RelayCommand<string> MakeClaimCommand { get; }

        RelayCommand<int> NavigateToChildCommand { get; }
    }
}
