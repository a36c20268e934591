/*
 * Drives the treatment-details screen of the add/edit treatment flow: the base class inflates the
 * layout, and this class adds a treated-for field, a co-payment info button and a search-sheet
 * picker. The treated-for field shows the view model's Treatment as text, and the info button
 * takes its title and visibility from CoPaymentButtonTitle. Tapping the field opens a
 * SearchSheetDialog and awaits a completion source that the dialog receives; the dialog is then
 * dismissed and focus moves to the cost input. The click handler is wired only between OnResume
 * and OnPause, and isPickerOverlayOpen lets HideOverlay close the picker before any base overlay.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.TextField;
using AndroidX.Fragment.App;
using System.Threading.Tasks;

namespace App.Claims
{
    public class AddEditTreatmentFragment3 : AddEditTreatmentFragmentBase<ClaimTreatmentsViewModel4, PharmacyItemSearchViewModel, ProcedureLine>
    {
        TextInputLayout treatedForInputLayout;
        TextInputEditText treatedForInput;
        Button coPaymentInfoButton;
        /// <summary>
        /// True only while TreatedForInput_ClickAsync is waiting on the picker; HideOverlay reads
        /// it to decide which overlay to close.
        /// </summary>
        bool isPickerOverlayOpen;
        SearchSheetDialog pickerOverlay;

        protected override int LayoutId => Resource.Layout.layoutTreatmentDetailsScreen;

        public AddEditTreatmentFragment3() { }

        public AddEditTreatmentFragment3(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public override void OnResume()
        {
            base.OnResume();
            // Runs after the base resume so treatedForInput has already been looked up; pairs with
            // DetachPickerControls in OnPause so taps are never handled twice or while paused.
            AttachPickerControls();
        }

        public override void OnPause()
        {
            DetachPickerControls();

            if (pickerOverlay != null)
            {
                // Cancelling the open picker here lets it close when the fragment leaves the
                // foreground rather than staying on screen.
                pickerOverlay.Cancel();
            }

            base.OnPause();
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The null-conditional call leaves the fragment working when the layout has no
            // co-payment info button.
            coPaymentInfoButton?.SetCommand(ViewModel.ShowCoPaymentInfoCommand);
        }

        protected override void OnFieldValidated(string field, string errorMessage, bool isValidCompleteField, ref bool isPreviousInvalid)
        {
            base.OnFieldValidated(field, errorMessage, isValidCompleteField, ref isPreviousInvalid);

            if (field == nameof(Resource.Id.treatmentDatePickerText))
            {
                // Errors for the treated-for field are shown on its TextInputLayout; when an
                // earlier field is already invalid, the message here is cleared so that only one
                // error is shown.
                treatedForInputLayout.Error = isPreviousInvalid ? null : errorMessage;
                ScrollWhenLaidOut(isPreviousInvalid, isValidCompleteField, treatedForInputLayout);
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            // Cleared first so HideOverlay cannot reach a picker that is about to be disposed.
            isPickerOverlayOpen = false;

            pickerOverlay?.Dispose();
            pickerOverlay = null;

            treatedForInputLayout?.Dispose();
            treatedForInputLayout = null;

            treatedForInput?.Dispose();
            treatedForInput = null;

            coPaymentInfoButton?.Dispose();
            coPaymentInfoButton = null;

            base.ReleaseAndroidReferences();
        }

        protected override void SetupAddEditTreatmentLayout(View view)
        {
            base.SetupAddEditTreatmentLayout(view);

            treatedForInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.treatmentDatePickerTextInputLayout);
            coPaymentInfoButton = view.FindViewById<Button>(Resource.Id.coPaymentInfoButton);
            treatedForInput = view.FindViewById<TextInputEditText>(Resource.Id.treatmentDatePickerText);
        }

        protected override void BindTreatmentItem(ChoiceViewHolder recyclerViewItemViewHolder, ProcedureLine item, int index)
        {
            var cardView = recyclerViewItemViewHolder.FindViewById<View>(Resource.Id.disclosureButtonContainer);
            var iconImageView = recyclerViewItemViewHolder.FindViewById<ImageButton>(Resource.Id.buttonRowImageView);
            var titleTextView = recyclerViewItemViewHolder.FindViewById<TextView>(Resource.Id.buttonRowTitleText);
            var descriptionTextView = recyclerViewItemViewHolder.FindViewById<TextView>(Resource.Id.buttonRowDescriptionText);
            var captionTextView = recyclerViewItemViewHolder.FindViewById<TextView>(Resource.Id.buttonRowCaptionText);
            var disclosureIconView = recyclerViewItemViewHolder.FindViewById<View>(Resource.Id.disclosureIconImageView);

            // Passes null as the last argument; the base row binder fills the card's icon, text
            // and disclosure views from the ProcedureLine.
            BindTreatmentRow(cardView, titleTextView, descriptionTextView, captionTextView, iconImageView, disclosureIconView, item, null);
        }

        protected override void BeforeShowingAddEditOverlay()
        {
            base.BeforeShowingAddEditOverlay();
            // Clears any leftover treated-for error so the overlay opens without an earlier
            // validation message.
            treatedForInputLayout.Error = null;
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // A null Treatment appears as an empty field instead of failing in ToString.
            RegisterBinding(this.SetBinding(() => ViewModel.AddEditTreatmentDetailsViewModel.Treatment, () => treatedForInput.Text, ListStyle.First).Convert(x => x != null ? x.ToString() : string.Empty));
            RegisterBinding(this.SetBinding(() => ViewModel.AddEditTreatmentDetailsViewModel.CoPaymentButtonTitle, () => coPaymentInfoButton.Text, ListStyle.Third));
            // Hides the info button (Gone) when its title is null or empty, so it only takes space
            // when there is text to show.
            RegisterBinding(this.SetBinding(() => ViewModel.AddEditTreatmentDetailsViewModel.CoPaymentButtonTitle, () => coPaymentInfoButton.Visibility, ListStyle.Third).Convert(x => ViewStateExtensions.ToGoneIfTrue(string.IsNullOrEmpty(x))));
        }

        void AttachPickerControls()
        {
            treatedForInput.Click += TreatedForInput_ClickAsync;
        }

        void DetachPickerControls()
        {
            treatedForInput.Click -= TreatedForInput_ClickAsync;
        }

        public override void HideOverlay()
        {
            // Checks both the flag and the reference; when the picker is open it is the only thing
            // closed, and the base overlay stays up until a later call.
            if (isPickerOverlayOpen && pickerOverlay != null)
            {
                pickerOverlay.Dismiss();
                return;
            }

            base.HideOverlay();
        }

        async void TreatedForInput_ClickAsync(object sender, EventArgs e)
        {
            var completionSource = new TaskCompletionSource<bool>();

            // Clears the previous query so each opening of the picker starts unfiltered.
            ViewModel.AddEditTreatmentDetailsViewModel.SearchText = string.Empty;

            // Disposes any picker left from an earlier tap before a new one replaces it.
            pickerOverlay?.Dispose();
            pickerOverlay = new SearchSheetDialog(ViewModel.AddEditTreatmentDetailsViewModel, completionSource, Activity);

            pickerOverlay.Show();

            isPickerOverlayOpen = true;

            // Resumes only after the dialog completes the task source; the handler is async void,
            // so nothing else awaits this method.
            await completionSource.Task;

            isPickerOverlayOpen = false;

            pickerOverlay.Dismiss();
            pickerOverlay = null;

            // Moves focus to the cost input after the picker closes.
            FocusCostInput();
        }
    }
}
