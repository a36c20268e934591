/*
 * Handles clicks on a claim's popup menu item with a loop over a switch on a state number. The
 * clicked item's id is checked first against the find-provider id and then against the make-claim
 * id. A make-claim match runs the view model's MakeClaimCommand with the stored claim id. The
 * starting state, and the state after a make-claim match, come from CountingStream.GetStateValue
 * instead of fixed numbers.
 */
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Java.Interop;

namespace App.Claims
{
    public class ClaimMenuItemClickListener : Java.Lang.Object, PopupMenu.IOnMenuItemClickListener
    {
        private readonly IClaimListViewModel _viewModel;
        private readonly string _claimId;
        public ClaimMenuItemClickListener(IClaimListViewModel viewModel, string claimId)
        {
            _viewModel = viewModel;
            _claimId = claimId;
        }

        /// <summary>
        /// This is the constructor for wrapping an existing Java peer, and on this path the view
        /// model and claim id stay null.
        /// </summary>
        public ClaimMenuItemClickListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public bool OnMenuItemClick(IMenuItem item)
        {
            int switchId = item.ItemId;
            int switchTable = CountingStream.GetStateValue(38);

            while (true)
            {
                switch (switchTable)
                {
                    case 0:
                        if (switchId == Bravavel.Mobile.GarvaRel.Droid.Resource.Id.findProvider_menu)
                        {
                            // The find-provider item is reported as handled without running any
                            // command.
                            return true;
                        }
                        switchTable = 2;
                        break;
                    case 1:
                        _viewModel.MakeClaimCommand.Execute(_claimId);
                        switchTable = 3;
                        break;
                    case 2:
                        if (switchId == Resource.Id.makeClaim_menu)
                        {
                            switchTable = CountingStream.GetStateValue(40);
                            break;
                        }
                        // Returning false tells the popup menu that the click was not handled.
                        return false;
                    case 3:
                        return true;
                    default:
                        // Any state outside 0 to 3 restarts at the initial state.
                        switchTable = CountingStream.GetStateValue(38);
                        break;
                }
            }
        }
    }
}
