/*
 * Builds page fragments by position and gives the view model for each page.
 */
namespace App.Claims
{
    public interface IFragmentPager
    {
        int Count { get; }
        AndroidX.Fragment.App.Fragment Build(int position);
        MessengerViewModelBase ViewModelForPage(int position);
    }
}
