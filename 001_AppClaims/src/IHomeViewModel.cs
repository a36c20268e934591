namespace App.Claims
{
    public interface IHomeViewModel
    {
        HomeScreenItem HomeScreenItem { get; }

        bool IsVisible { get; }
    }
}
