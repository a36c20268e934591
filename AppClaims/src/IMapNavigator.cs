/*
 * Reports map navigation capability as a bool and navigates to an address string.
 */
namespace App.Claims
{
    public interface IMapNavigator
    {
        void NavigateTo(string address);

        bool CheckMapNavigationCapability();
    }
}
