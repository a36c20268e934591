/*
 * Shows a start screen whose single button runs the view model's GetStartedCommand. OnCreateView
 * inflates the layout and keeps the button, OnResume and OnPause attach and detach the click
 * handler, and ReleaseAndroidReferences disposes the button.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    public class GetStartedPage : BaseFragment<WelcomeViewModel>
    {
        private Button getStartedButton;

        public GetStartedPage()
        {
        }

        public GetStartedPage(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.ScreenName = StringTable2.Text003;

            var view = inflater.Inflate(Resource.Layout.get_started_view, container, false);
            getStartedButton = view?.FindViewById<Button>(Resource.Id.getStartedButton);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Paired with the removal in OnPause, so repeated resumes never stack handlers and
            // taps are ignored while paused.
            getStartedButton.Click += OnGetStartedButtonClick;
        }

        public override void OnPause()
        {
            getStartedButton.Click -= OnGetStartedButtonClick;
            base.OnPause();
        }

        protected override void ReleaseAndroidReferences()
        {
            // Disposing the wrapper and clearing the field drops this page's hold on the native
            // button before the base class releases its own references.
            getStartedButton?.Dispose();
            getStartedButton = null;
            base.ReleaseAndroidReferences();
        }

        private void OnGetStartedButtonClick(object sender, EventArgs e)
        {
            this.ViewModel.GetStartedCommand.Execute(null);
        }
    }
}
