/*
 * Shows a full-screen, title-less dialog for a MedicalItemViewModel with three image buttons. The
 * button views are looked up once the view exists, their click handlers are attached in OnResume
 * and removed in OnPause, and ReleaseAndroidReferences disposes and clears the button wrappers.
 * Two buttons run view model commands and the third closes the dialog.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    public class AddMedicalItemDialog : BaseDialogFragment<MedicalItemViewModel>
    {
        public const string DialogTag = "addMedicalItem.Dialog";

        private ImageView editItemsButton;
        private ImageView forYouButton;
        private ImageView personalInformationButton;

        /// <summary>
        /// Handle-and-ownership constructor that the Android runtime uses to build a managed
        /// wrapper around an existing Java object.
        /// </summary>
        public AddMedicalItemDialog(IntPtr handle, JniHandleOwnership jniHandleOwnership)
            : base(handle, jniHandleOwnership)
        {
        }

        /// <summary>
        /// Public parameterless constructor, which Android uses when it re-creates a fragment
        /// itself; no view model is passed to the base here.
        /// </summary>
        public AddMedicalItemDialog()
        {
        }

        public AddMedicalItemDialog(MedicalItemViewModel viewModel)
            : base(viewModel)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment machinery adds the returned view to the
            // container itself.
            return inflater.Inflate(2131558472, container, false);
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var dialog = new Dialog(Activity, 2132017497);
            // The no-title feature must be requested before the dialog gets its content, or
            // Android throws.
            dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            // Window can be null, hence the null-conditional; MatchParent on both axes makes the
            // dialog fill the screen.
            dialog.Window?.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            dialog.Window?.SetWindowAnimations(2132017160);
            return dialog;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // OnResume uses these fields without null checks, so it relies on the fragment
            // lifecycle calling OnViewCreated first.
            editItemsButton = view.FindViewById<ImageView>(2131362456);
            personalInformationButton = view.FindViewById<ImageView>(2131363071);
            forYouButton = view.FindViewById<ImageView>(2131362232);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Each handler attached here is removed in OnPause, so repeated resume and pause
            // cycles never stack duplicate subscriptions.
            editItemsButton.Click += OnEditItemClick;
            forYouButton.Click += ForYouButton_Click;
            personalInformationButton.Click += PersonalInformationButton_Click;
        }

        public override void OnPause()
        {
            editItemsButton.Click -= OnEditItemClick;
            forYouButton.Click -= ForYouButton_Click;
            personalInformationButton.Click -= PersonalInformationButton_Click;
            base.OnPause();
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // Null-conditional disposal lets this run safely if the views were never looked up or
            // were already released.
            editItemsButton?.Dispose();
            editItemsButton = null;
            personalInformationButton?.Dispose();
            personalInformationButton = null;
            forYouButton?.Dispose();
            forYouButton = null;
        }
        
        private void PersonalInformationButton_Click(object sender, EventArgs e)
        {
            // The command takes no parameter, so null is passed.
            ViewModel.ShowMedicareStatementCommand.Execute(null);
        }

        private void ForYouButton_Click(object sender, EventArgs e)
        {
            ViewModel.ShowClaimBenefitStatementCommand.Execute(null);
        }

        private void OnEditItemClick(object sender, EventArgs e)
        {
            // Dialog can be null here; the click then does nothing.
            if (Dialog == null)
            {
                return;
            }

            Dialog.Dismiss();
        }
    }
}
