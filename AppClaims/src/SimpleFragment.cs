/*
 * Shows a fixed layout resource, inflated without attaching it to the container so the fragment
 * system can add it, and asks that layout to be laid out again on each resume.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;

namespace App.Claims
{
    public class SimpleFragment : Fragment
    {
        #region constructors

        public SimpleFragment()
        {
        }

        public SimpleFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #endregion

        #region override methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(2131558789, container, false);
        }

        public override void OnResume()
        {
            base.OnResume();
            this.View.RequestLayout();
        }

        #endregion
    }
}
