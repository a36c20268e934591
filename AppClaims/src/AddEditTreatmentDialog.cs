/*
 * Extends the shared add/edit treatment screen with a treatment search field and a co-payment
 * button. Tapping the search field opens a `TreatmentDetailsDialog` over the screen and waits on a
 * `TaskCompletionSource` that the dialog receives. When that task completes, the handler closes
 * the dialog and moves focus to the cost field. While a search dialog exists and `isCancelled` is
 * set, `HideOverlay` closes that dialog instead of running the base behaviour. View references are
 * looked up in `SetupAddEditTreatmentLayout`, wired in `OnResume`/`OnActivityCreated`, and
 * disposed and cleared in `ReleaseAndroidReferences`.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public partial class AddEditTreatmentDialog : AddEditTreatmentFragmentBase<ClaimTreatmentsViewModel4, PharmacyItemSearchViewModel, ProcedureLine>
    {
        private TextInputLayout searchTextLayout;
        private TextInputEditText searchTextEditText;
        private Button coPaymentButton;
        /// <summary>
        /// Set to true once a search dialog is shown, and read by `HideOverlay`. Only
        /// `ReleaseAndroidReferences` sets it back to false.
        /// </summary>
        private bool isCancelled;
        /// <summary>
        /// The search dialog that is currently open, or null. Each tap on the search field replaces
        /// it, and it is set to null once its completion task finishes.
        /// </summary>
        private TreatmentDetailsDialog treatmentSearchOverlay;

        protected override int LayoutId => 2131558785;

        public AddEditTreatmentDialog()
        {
        }

        public AddEditTreatmentDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing here and unsubscribing in `OnPause` means at most one click handler is
            // attached while the fragment is resumed.
            searchTextEditText.Click += SearchTextEditText_ClickAsync;
        }

        public override void OnPause()
        {
            searchTextEditText.Click -= SearchTextEditText_ClickAsync;
            // Any search dialog still open is cancelled when the fragment pauses.
            if (treatmentSearchOverlay != null)
            {
                treatmentSearchOverlay.Cancel();
            }

            base.OnPause();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // If the layout has no co-payment button, the command binding is skipped.
            if (coPaymentButton == null)
            {
                return;
            }

            BindingFactory2.SetSearchCommand(coPaymentButton, ViewModel.ShowCoPaymentInfoCommand);
        }

        protected override void OnFieldValidated(string fieldName, string errorMessage, bool showErrorField, ref bool isValid)
        {
            base.OnFieldValidated(fieldName, errorMessage, showErrorField, ref isValid);
            // Only the field whose name matches this resource string shows its error on the search
            // layout. Every other field is handled by the base call alone.
            if (fieldName == ResourceStrings.GetString(28264))
            {
                // Setting `Error` to null removes a previously shown message once the field
                // becomes valid.
                searchTextLayout.Error = isValid ? null : errorMessage;

                ToggleErrorView(isValid, showErrorField, searchTextLayout);
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            isCancelled = default;
            treatmentSearchOverlay?.Dispose();
            treatmentSearchOverlay = null;
            searchTextLayout?.Dispose();
            searchTextLayout = null;
            searchTextEditText?.Dispose();
            searchTextEditText = null;
            coPaymentButton?.Dispose();
            coPaymentButton = null;
            base.ReleaseAndroidReferences();
        }

        protected override void SetupAddEditTreatmentLayout(View view)
        {
            base.SetupAddEditTreatmentLayout(view);

            searchTextEditText = view.FindViewById<TextInputEditText>(2131363420);
            coPaymentButton = view.FindViewById<Button>(2131362316);
            searchTextLayout = view.FindViewById<TextInputLayout>(2131363421);
        }

        protected override void BindTreatmentItem(ChoiceViewHolder holder, ProcedureLine currentTreatment, int position)
        {
            var detailsDataLayout = holder.FindViewById<View>(2131362790);
            var treatmentTextView = holder.FindViewById<TextView>(2131362293);
            var doctorTextView = holder.FindViewById<TextView>(2131362292);
            var patientTextView = holder.FindViewById<TextView>(2131362291);
            var checkBoxImageButton = holder.FindViewById<ImageButton>(2131362792);
            var divider = holder.FindViewById<View>(2131362523);
            // Passes null as the final argument to the shared row-binding helper.
            BindRow(detailsDataLayout, treatmentTextView, doctorTextView, patientTextView, checkBoxImageButton, divider, currentTreatment, null);
        }

        protected override void BeforeShowingAddEditOverlay()
        {
            base.BeforeShowingAddEditOverlay();
            // Clears any earlier validation error on the search field before the overlay opens.
            searchTextLayout.Error = null;
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();
            // A null treatment is shown as an empty string. Otherwise the field shows the
            // treatment's `ToString()`.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.Treatment, () => searchTextEditText.Text, BindingMode.Default, null, null)
                .ConvertSourceToTarget(value => value != null ? value.ToString() : string.Empty));
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.CoPaymentButtonTitle, () => coPaymentButton.Text, BindingMode.OneWay, null, null));
            // An empty or null title hides the button. For example, "" makes `IsNullOrEmpty` true,
            // so the visibility is gone.
            this.RegisterBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.CoPaymentButtonTitle, () => coPaymentButton.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(string.IsNullOrEmpty(value))));
        }

        public override void HideOverlay()
        {
            if (isCancelled)
            {
                if (treatmentSearchOverlay != null)
                {
                    treatmentSearchOverlay.Dismiss();
                    return;
                }
            }

            base.HideOverlay();
        }

        private async void SearchTextEditText_ClickAsync(object sender, EventArgs e)
        {
            // The dialog receives this source. Awaiting its `Task` below suspends the handler
            // until the dialog completes it.
            var dismissed = new TaskCompletionSource<bool>();

            // The search text is cleared before the new dialog is created.
            ViewModel.AddEditTreatmentDetailsViewModel.SearchText = null;

            // Disposes any earlier dialog before its reference is replaced.
            treatmentSearchOverlay?.Dispose();
            treatmentSearchOverlay = new TreatmentDetailsDialog(ViewModel.AddEditTreatmentDetailsViewModel, dismissed, Activity);
            treatmentSearchOverlay.Show();

            isCancelled = true;

            await dismissed.Task;

            isCancelled = true;
            // Dismisses the dialog and clears the reference, so a later `HideOverlay` falls
            // through to the base behaviour.
            treatmentSearchOverlay.Dismiss();
            treatmentSearchOverlay = null;
            FocusCostField();
        }
    }
}
