/*
 * Receives a wizard's next and previous button presses.
 */
namespace App.Claims
{
    public interface IWizardNavigationHandler
    {
        void OnNextPressed();
        void OnPrevPressed();
    }
}
