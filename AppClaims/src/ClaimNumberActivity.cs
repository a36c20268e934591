/*
 * Displays a claim's number and its treatment list on a detail screen built on the shared claim
 * detail activity. OnCreate inflates the layout and sets up the toolbar. AttachBindings then links
 * the view model's claim number to a text view that is found lazily and cached.
 * ReleaseAndroidReferences disposes that cached view and detaches the toolbar before the base
 * class releases its own references.
 */
namespace App.Claims
{
    using Android.App;
    using Android.Content.PM;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using System;

    [Activity(Label = "@string/ClaimSubmittedPending", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class ClaimNumberActivity : ClaimDetailActivity<ClaimPendingViewModel>
    {
        private TextView claimNumberTextView;

        public ClaimNumberActivity()
        {
        }

        public ClaimNumberActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private TextView ClaimNumberText
        {
            // Looks the view up on first access and caches it. A null lookup result is not cached,
            // so a later access tries again, which matters if this is read before SetContentView.
            get => claimNumberTextView ?? (claimNumberTextView = FindViewById<TextView>(Resource.Id.claimNumberValueTextView));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout has to be set before any view lookup, including the one behind
            // ClaimNumberText.
            SetContentView(Resource.Layout.activity_claim_status_pending);
            SetSupportActionBar(ToolbarView);

            ToolbarView.SetNavigationIcon(Resource.Drawable.icon_btn_back_default);
            ToolbarView.SetNavigationContentDescription(Resource.String.action_back);
        }

        protected override void ReleaseAndroidReferences()
        {
            // Disposing and nulling the field means a later ClaimNumberText access looks the view
            // up again instead of using a released one.
            claimNumberTextView?.Dispose();
            claimNumberTextView = null;
            SetSupportActionBar(null);
            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Shows the claim number after a fixed prefix from StringTable3, so a number N appears
            // as that prefix followed by N. A null number shows only the prefix, because string
            // concatenation treats null as empty.
            AddBinding(
                BindingFactory.SetBinding<string, string>(
                    this,
                    () => ViewModel.ClaimNumber,
                    () => ClaimNumberText.Text,
                    ListStyle.Third,
                    null,
                    null)
                    .ConvertSourceToTarget(input => StringTable3.Get(356) + input));
            BindTreatmentList();
        }
    }
}
