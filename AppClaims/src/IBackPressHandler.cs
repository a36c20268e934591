/*
 * Lets a component react when the back button is pressed.
 */
namespace App.Claims
{
    public interface IBackPressHandler
    {
        void BackPressed();
    }
}
