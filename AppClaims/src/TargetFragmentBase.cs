/*
 * Provides a base fragment with a rule for whether a target fragment may be shown over a given
 * fragment: always over the home fragment, and over two other fragment types only once their view
 * references have been released.
 */
namespace App.Claims
{
    using System;
    using Android.App;

    public abstract class TargetFragmentBase<TViewModel> : ViewModelFragment2<TViewModel>
            where TViewModel : MessengerViewModel
    {
        protected TargetFragmentBase()
        {
        }

        protected TargetFragmentBase(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// HomeFragment2 returns true at once. For the two other known types the result is
        /// ReferencesReleased, and an exception while reading it counts as true. Any other fragment
        /// gives false.
        /// </summary>
        protected virtual bool CanShowTargetFragmentOver(AndroidX.Fragment.App.Fragment fragment, Activity activity)
        {
            bool intercept = fragment is HomeFragment2;

            if(intercept)
            {
                return intercept;
            }
            else if (fragment is ConnectedCareFragment connectedCareFragment)
            {
                try
                {
                    intercept = connectedCareFragment.ReferencesReleased;
                }
                catch (Exception)
                {
                    intercept = true;
                }
            }
            else if (fragment is CardPreferenceFragment cardPreferenceFragment)
            {
                try
                {
                    intercept = cardPreferenceFragment.ReferencesReleased;
                }
                catch (Exception)
                {
                    intercept = true;
                }
            }

            return intercept;
        }
    }
}
