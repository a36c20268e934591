/*
 * Decides whether a target fragment may be shown over this one. A HomeMenuFragment always may.
 * ConnectedCareFragment and CardPreferenceFragment may only once their ReferencesReleased flag is
 * true. Every other type may not.
 */
using System;
using Android.App;
using Android.Runtime;

namespace App.Claims
{
    public abstract class DismissibleFragmentBase<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : MessengerViewModelBase
    {
        protected DismissibleFragmentBase()
        {
        }

        protected DismissibleFragmentBase(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected virtual bool CanShowTargetFragmentOver(AndroidX.Fragment.App.Fragment targetFragment, Activity activity)
        {
            var canShow = targetFragment is HomeMenuFragment;
            if (canShow)
            {
                return canShow;
            }

            // Reading ReferencesReleased can throw, and any exception there counts as permission
            // to show, the same as a true flag.
            if (targetFragment is ConnectedCareFragment connectedCareFragment)
            {
                try
                {
                    canShow = connectedCareFragment.ReferencesReleased;
                }
                catch (Exception)
                {
                    canShow = true;
                }
            }
            else if (targetFragment is CardPreferenceFragment cardPreferenceFragment)
            {
                try
                {
                    canShow = cardPreferenceFragment.ReferencesReleased;
                }
                catch (Exception)
                {
                    canShow = true;
                }
            }

            // A target that matches none of the three types still holds false from the first
            // check.
            return canShow;
        }
    }
}
