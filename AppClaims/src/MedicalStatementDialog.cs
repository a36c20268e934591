using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    /// <summary>
    /// Full-screen dialog with two statement options; each starts the matching command on the claim
    /// treatments view model, and a close button dismisses it.
    /// </summary>
    public class MedicalStatementDialog : BaseDialogFragment<ClaimTreatmentsViewModel3>
    {
        /// <summary>
        /// The TAG of the dialog.
        /// </summary>
        public const string DialogTag = "addMedicalItem.Dialog";

        /// <summary>
        /// The close button.
        /// </summary>
        private ImageView closeButton;

        /// <summary>
        /// The claim benefit statement tap.
        /// </summary>
        private ImageView claimBenefitStatementBackChild;

        /// <summary>
        /// The medicare statement tap.
        /// </summary>
        private ImageView claimMedicareStatementBackChild;

        /// <summary>
        /// Initializes a new instance of the <see cref="MedicalStatementDialog"/> class.
        /// </summary>
        public MedicalStatementDialog()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MedicalStatementDialog"/> class.
        /// </summary>
        /// <param name="viewModel">View model</param>
        public MedicalStatementDialog(ClaimTreatmentsViewModel3 viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MedicalStatementDialog"/> class.
        /// </summary>
        /// <param name="handle">The C# object handle</param>
        /// <param name="transfer">The Android object handle</param>
        public MedicalStatementDialog(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.ClaimAddItemHelperFragment, container, false);
        }

        /// <inheritdoc />
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The dialog is built with its own theme and no title, then stretched to fill the
            // window, so the inflated layout uses the whole screen.
            var dialog = new Dialog(this.Activity, 2132017495);
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // The window can be null here, so both window settings are skipped in that case
            // instead of throwing.
            dialog.Window?.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            dialog.Window?.SetWindowAnimations(2132017158);

            return dialog;
        }

        /// <inheritdoc/>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Views are only looked up here; their click handlers are attached in OnResume and
            // removed in OnPause.
            this.closeButton = view.FindViewById<ImageView>(Resource.Id.domestic_medical_chevron);
            this.claimBenefitStatementBackChild = view.FindViewById<ImageView>(Resource.Id.claim_benefit_image);
            this.claimMedicareStatementBackChild = view.FindViewById<ImageView>(Resource.Id.medicare_benefit_image);
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();
            // Handlers are attached on every resume and removed on every pause, so each tap runs a
            // command at most once and a paused dialog does not react to taps.
            this.claimMedicareStatementBackChild.Click += this.OnMedicareStateMentTapped;
            this.claimBenefitStatementBackChild.Click += this.OnClaimBenefitStatementTapped;
            this.closeButton.Click += this.OnCloseButtonClicked;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            // Handlers come off before base.OnPause, mirroring OnResume, where they are added
            // after base.OnResume.
            this.claimMedicareStatementBackChild.Click -= this.OnMedicareStateMentTapped;
            this.claimBenefitStatementBackChild.Click -= this.OnClaimBenefitStatementTapped;
            this.closeButton.Click -= this.OnCloseButtonClicked;
            base.OnPause();
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // The view references are disposed and set to null after the base release, so a later
            // pass finds nothing left to release.
            base.ReleaseAndroidReferences();
            this.claimMedicareStatementBackChild?.Dispose();
            this.claimMedicareStatementBackChild = null;
            this.closeButton?.Dispose();
            this.closeButton = null;
            this.claimBenefitStatementBackChild?.Dispose();
            this.claimBenefitStatementBackChild = null;
        }

        /// <summary>
        /// Method to invoke Medicare statement claim submission tap command
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void OnMedicareStateMentTapped(object sender, EventArgs e)
        {
            // The command takes no parameter; the view model decides which claim step follows.
            this.ViewModel.ShowMedicareStatementCommand.Execute(null);
        }

        /// <summary>
        /// Method to invoke claim benefit statement claim submission tap command
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void OnClaimBenefitStatementTapped(object sender, EventArgs e)
        {
            this.ViewModel.ShowClaimBenefitStatementCommand.Execute(null);
        }

        /// <summary>
        /// Dismisses the dialog.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            // Dialog can be null when the fragment has no dialog, and then nothing happens.
            this.Dialog?.Dismiss();
        }
    }
}
