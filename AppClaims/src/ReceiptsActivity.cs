/*
 * Shows a submitted claim's receipts screen: the claim number after a fixed prefix, a button wired
 * to the view model's download command, a treatment list, and either a receipts text or a
 * placeholder depending on ReceiptsReceived. OnSaveInstanceState writes the ReceiptsReceived flag
 * into the saved-state bundle. When a saved bundle exists, OnCreate sets the flag from a boolean
 * in it. Views are found lazily after SetContentView and cached in fields.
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
    public class ReceiptsActivity : ClaimDetailActivity<ClaimFormViewModel>
    {
        private const string ReceiptsReceivedKey = "vm.ReceiptsReceived";
        private Button downloadButton;
        private Button viewReceiptsButton;
        private TextView claimNumberTextView;
        private TextView viewReceiptsPlaceholderText;
        private TextView viewReceiptsText;

        public ReceiptsActivity()
        {
        }

        public ReceiptsActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private Button ViewReceiptsButton
        {
            // Same lazy lookup as the other view properties: a null result is not cached, so the
            // next access retries.
            get => viewReceiptsButton ?? (viewReceiptsButton = FindViewById<Button>(Resource.Id.viewReceiptsButton));
        }

        private TextView ClaimNumberText
        {
            get => claimNumberTextView ?? (claimNumberTextView = FindViewById<TextView>(Resource.Id.claimNumberValueTextView));
        }

        private TextView ViewReceiptsPlaceholderText
        {
            get => viewReceiptsPlaceholderText ?? (viewReceiptsPlaceholderText = FindViewById<TextView>(Resource.Id.viewReceiptsPlaceholderText));
        }

        private TextView ViewReceiptsText
        {
            get => viewReceiptsText ?? (viewReceiptsText = FindViewById<TextView>(Resource.Id.viewReceiptsText));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_submit_claim_receipts);
            SetSupportActionBar(ToolbarView);
            ToolbarView.SetNavigationIcon(Resource.Drawable.icon_btn_back_default);
            ToolbarView.SetNavigationContentDescription(Resource.String.action_back);

            // Tapping the receipts button runs DownloadClaimFormCommand. The button is looked up
            // here, so this has to follow SetContentView.
            BindingFactory.SetCommand(ViewReceiptsButton, ViewModel.DownloadClaimFormCommand);

            // The flag is set from the bundle only when the activity is recreated; on a fresh
            // start the view model keeps its own value. GetBoolean returns false when the key is
            // absent.
            if (savedInstanceState != null)
            {
                ViewModel.ReceiptsReceived = savedInstanceState.GetBoolean(StringTable3.Get(290));
            }

            ScreenName = StringTable2.Text030;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Saves the flag under a key from StringTable3 so that it goes into the bundle handed
            // back to OnCreate on recreation.
            outState.PutBoolean(StringTable3.Get(310), ViewModel.ReceiptsReceived);
            base.OnSaveInstanceState(outState);
        }

        protected override void ReleaseAndroidReferences()
        {
            // Disposes and clears these cached views before detaching the action bar and letting
            // the base release its references.
            downloadButton?.Dispose();
            downloadButton = null;
            viewReceiptsButton?.Dispose();
            viewReceiptsButton = null;
            claimNumberTextView?.Dispose();
            claimNumberTextView = null;
            SetSupportActionBar(null);
            base.ReleaseAndroidReferences();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Shows the claim number after a fixed prefix from StringTable3. A null number leaves
            // just the prefix, since concatenation treats null as empty.
            AddBinding(
                BindingFactory.SetBinding<string, string>(
                    this,
                    () => ViewModel.ClaimNumber,
                    () => ClaimNumberText.Text,
                    ListStyle.Third,
                    null,
                    null)
                    .ConvertSourceToTarget(input => StringTable3.Get(282) + input));

            // This binding and the next one read the same flag with opposite results: true shows
            // the receipts text and hides the placeholder, and false does the reverse. Invisible
            // rather than Gone keeps each view's space in the layout, so the screen does not shift
            // when the flag flips.
            AddBinding(
                BindingFactory.SetBinding<bool, ViewStates>(
                    this,
                    () => ViewModel.ReceiptsReceived,
                    () => ViewReceiptsText.Visibility,
                    ListStyle.Third,
                    false,
                    false)
                    .ConvertSourceToTarget(input => input ? ViewStates.Visible : ViewStates.Invisible));

            AddBinding(
                BindingFactory.SetBinding<bool, ViewStates>(
                    this,
                    () => ViewModel.ReceiptsReceived,
                    () => ViewReceiptsPlaceholderText.Visibility,
                    ListStyle.Third,
                    false,
                    false)
                    .ConvertSourceToTarget(input => input ? ViewStates.Invisible : ViewStates.Visible));

            // The treatment list is bound last, after this screen's own bindings.
            BindTreatmentList();
        }
    }
}
