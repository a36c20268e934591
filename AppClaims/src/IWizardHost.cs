/*
 * Android wizard host with previous and next buttons and a waiting-for-result flag. It shows
 * fragments with an optional back stack, goes back, registers steps and controls the claim action
 * bar.
 */
using System.Threading.Tasks;
using Android.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace App.Claims
{
    public interface IWizardHost
    {
        Button PreviousButton { get; }

        Button NextButton { get; }

        bool WaitingForCallbackOrResult { get; }

        void ShowFragment(Fragment fragment, bool addToBackStack);

        Task GoBackAsync();

        void RegisterStep(IActivityResultHandler step);

        void ShowClaimActionBar();

        void HideClaimActionBarButtons();
    }
}
