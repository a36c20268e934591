/*
 * Shows a claim detail screen for the rejected view model. It inflates its layout and installs the
 * toolbar with a back icon and a spoken back label. Its bindings are only the base ones plus the
 * treatment list, with no screen-specific values.
 */
namespace App.Claims
{
    using Android.App;
    using Android.Content.PM;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using System;

    [Activity(Label = "@string/ClaimRejectedTitle", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class ClaimRejectedActivity : ClaimDetailActivity<ClaimRejectedViewModel>
    {
        public ClaimRejectedActivity()
        {
        }

        public ClaimRejectedActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Set the layout first so the toolbar setup below works on views from it.
            SetContentView(Resource.Layout.activity_submit_claim_rejected);
            SetSupportActionBar(ToolbarView);
            ToolbarView.SetNavigationIcon(Resource.Drawable.icon_btn_back_default);
            ToolbarView.SetNavigationContentDescription(Resource.String.action_back);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // Unlike the other claim screens, nothing is bound here beyond the base bindings and
            // the treatment list.
            BindTreatmentList();
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            SetSupportActionBar(ToolbarView);
        }
    }
}
