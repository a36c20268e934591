/*
 * A web page fragment that sends every navigation to a different URI to the view model's
 * show-result command and reports it handled; it returns false only when the target equals the
 * source.
 */
using System;
using Android.Runtime;

namespace App.Claims
{
    public class ResultPageFragment : WebPageFragment<ResultLinkViewModel>
    {
        public ResultPageFragment()
        {
        }

        public ResultPageFragment(nint p0, JniHandleOwnership p1)
            : base(p0, p1)
        {
        }

        protected override bool HandlePageNavigation(NavigationRequest navigationRequest)
        {
            if (navigationRequest.TargetUri == navigationRequest.SourceUri)
            {
                return false;
            }

            ViewModel.ShowResultCommand.Execute(navigationRequest.TargetUri);
            return true;
        }
    }
}
