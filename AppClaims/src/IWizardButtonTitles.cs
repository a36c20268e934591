/*
 * Supplies the captions for a wizard's next and previous buttons.
 */
namespace App.Claims
{
    public interface IWizardButtonTitles
    {
        string GetNextButtonTitle();
        string GetPreviousButtonTitle();
    }
}
