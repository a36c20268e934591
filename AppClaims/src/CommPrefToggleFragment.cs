/*
 * Uses the base radio-button screen to choose a bool value for an OtherTopicsPreference.
 */
using Android.Runtime;

namespace App.Claims
{
    public class CommPrefToggleFragment : CommPrefBaseFragment<OtherTopicsPreference, bool>
    {
        public CommPrefToggleFragment()
        {
        }

        public CommPrefToggleFragment(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
    }
}
