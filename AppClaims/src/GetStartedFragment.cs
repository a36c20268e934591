/*
 * Shows the get-started page for WelcomeViewModel and forwards a tap on its button to the view
 * model's GetStartedCommand. The click handler is attached in OnResume and detached in OnPause, so
 * taps act only while the fragment is resumed.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Bravavel.Mobile;
using Bravavel.Mobile.Model.Resource;

namespace App.Claims
{
    public class GetStartedFragment : ViewModelFragment2<WelcomeViewModel>
    {
        private Android.Widget.Button buttonActionGetStarted;

        public GetStartedFragment() { }
        public GetStartedFragment(IntPtr javaReference, JniHandleOwnership jniHandle) : base(javaReference, jniHandle) { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup viewGroup, Bundle savedInstanceState)
        {
            // PageName is set on each view creation, before the layout is inflated.
            PageName = StringTable.Text003;
            var view = inflater.Inflate(Resource.Layout.fragment_get_started, viewGroup, false);
            buttonActionGetStarted = view?.FindViewById<Android.Widget.Button>(Resource.Id.mButtonGetStarted);

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            buttonActionGetStarted.Click += ButtonActionGetStarted_Click;
        }

        public override void OnPause()
        {
            buttonActionGetStarted.Click -= ButtonActionGetStarted_Click;
            base.OnPause();
        }

        /// <summary>
        /// Disposes the button wrapper and clears the field before the base class releases its own
        /// references.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            buttonActionGetStarted?.Dispose();
            buttonActionGetStarted = null;

            base.ReleaseAndroidReferences();
        }

        private void ButtonActionGetStarted_Click(object sender, EventArgs e)
        {
            // Runs the command with a null parameter.
            ViewModel.GetStartedCommand.Execute(null);
        }
    }
}
