/*
 * Lets the user pick a treatment item by its procedure code in an autocomplete field, and keeps
 * that field's text and the view model's TreatmentItem in step in both directions.
 * OnActivityCreated loads the items and gives the field a filterable adapter over
 * TreatmentItemViewModel. Each text change is passed to the UI thread, where it is matched against
 * TreatmentItemViewModel.Data and written to TreatmentItem. Each TreatmentItem change writes
 * "code, description" back into the field. The editor-action and click handlers are attached only
 * between OnResume and OnPause, and validation results for the dentist provider code are shown on
 * the field's input layout.
 */
using System;
using System.Linq;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Bravavel.Mobile.MyBravavel.Droid.Extensions;
using Bravavel.Mobile.MyBravavel.Resources;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public class AddEditTreatmentFragment2 : AddEditTreatmentFragmentBase<ClaimTreatmentsViewModel2, TreatmentListViewModel, TreatmentItem3>
    {
        /// <summary>
        /// Wraps the code field, shows its validation error and serves as the dropdown anchor;
        /// assigned in SetupAddEditTreatmentLayout and null again after ReleaseAndroidReferences.
        /// </summary>
        private TextInputLayout codeTextInputLayout;

        private AutoCompleteTextView codeAutoCompleteTextView;

        public AddEditTreatmentFragment2()
        {
        }

        public AddEditTreatmentFragment2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override int LayoutId => Resource.Layout.ClaimTreatmentItemsFragment;

        public override void OnActivityCreated(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Load initial data set
            this.ViewModel.LoadTreatmentItemsCommand.Execute(null);

            // Rows are built by DisplayTreatmentItem, and the data is the same
            // TreatmentItemViewModel whose SearchTerm is bound to the field text and whose Data is
            // searched for matches.
            var exclusionListValidationAdapter = new FilterableCollectionAdapter
            {
                _getView = DisplayTreatmentItem,
                DataSource = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel
            };

            this.codeAutoCompleteTextView.Adapter = exclusionListValidationAdapter;
            // Suggestions start after a single typed character.
            this.codeAutoCompleteTextView.Threshold = 1;
            // Anchoring to the outer input layout lines the dropdown up under the whole field
            // rather than the inner text view.
            this.codeAutoCompleteTextView.DropDownAnchor = Resource.Id.add_treatment_item_number_layout;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are added here and removed in OnPause, so they fire only while the fragment
            // is resumed and are never attached twice.
            this.codeAutoCompleteTextView.EditorAction += this.OnCodeEditorAction;
            this.codeAutoCompleteTextView.Click += this.OnCodeInputClicked;
        }

        public override void OnPause()
        {
            this.codeAutoCompleteTextView.Click -= this.OnCodeInputClicked;
            this.codeAutoCompleteTextView.EditorAction -= this.OnCodeEditorAction;
            base.OnPause();
        }

        /// <summary>
        /// Looks up the row's views and hands them to the shared BindTreatmentRow with the item;
        /// the final argument is always null here.
        /// </summary>
        protected override void BindTreatmentItem(ChoiceViewHolder holder, TreatmentItem3 item, int position)
        {
            var textViewTitle = holder.FindViewById<TextView>(Resource.Id.claim_treatment_desc);
            var textViewSubtitle = holder.FindViewById<TextView>(Resource.Id.claim_treatment_date);
            var textViewDetails = holder.FindViewById<TextView>(Resource.Id.claim_treatment_cost);
            var imageButtonVisibilityMarkContainer = holder.FindViewById<ImageButton>(Resource.Id.item_context_menu_button);
            var cardView = holder.FindViewById<View>(Resource.Id.item_background);
            var rowContainer = holder.FindViewById<View>(Resource.Id.error_line);

            this.BindTreatmentRow(cardView, textViewTitle, textViewSubtitle, textViewDetails, imageButtonVisibilityMarkContainer, rowContainer, item, null);
        }

        protected override void SetupAddEditTreatmentLayout(View view)
        {
            base.SetupAddEditTreatmentLayout(view);

            // The members below use these two fields without null checks, except
            // ReleaseAndroidReferences.
            this.codeTextInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.add_treatment_item_number_layout);
            this.codeAutoCompleteTextView = view.FindViewById<AutoCompleteTextView>(Resource.Id.add_treatment_item_number_spinner);
        }

        protected override void AttachBindings()
        {
            // The base bindings are registered first, then the three code-field bindings.
            base.AttachBindings();

            // Provider data collection filter
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.SearchTerm, () => this.codeAutoCompleteTextView.Text, ListStyle.Fourth, null, null));

            // Code
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.codeAutoCompleteTextView.Text, ListStyle.First, null, null)
                .ObserveSourceEvent<TextChangedEventArgs>(nameof(TextView.TextChanged))
                .WhenSourceChanges(this.OnCodeTextChanged));

            // Provider data collection results
            this.RegisterBinding(BindingFactory.SetBinding(this, () => this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem, ListStyle.First, null, null).WhenSourceChanges(this.UpdateSearchTermFromTreatmentItem));
        }

        protected override void BeforeShowingAddEditOverlay()
        {
            base.BeforeShowingAddEditOverlay();

            // Clears any error left from an earlier use of the overlay before it is shown again.
            this.codeTextInputLayout.Error = null;
        }

        protected override void OnFieldValidated(string fieldName, string validationMessage, bool hasValidated, ref bool isValid)
        {
            base.OnFieldValidated(fieldName, validationMessage, hasValidated, ref isValid);

            // Only the dentist provider code key concerns this field; results for every other key
            // are left to the base.
            if (fieldName != ComponentResources.DentistProviderCode.GetResourceKey())
            {
                return;
            }

            this.codeTextInputLayout.Error = isValid ? null : validationMessage;
            this.ScrollWhenLaidOut(isValid, hasValidated, this.codeAutoCompleteTextView);
            // Focus moves only when the check has actually run and failed, so the user is taken
            // straight to the field to correct it.
            if (!isValid && hasValidated)
            {
                this.codeAutoCompleteTextView.RequestFocus();
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            // The code field and its layout are disposed and nulled before the base releases its
            // own references.
            this.codeAutoCompleteTextView?.Dispose();
            this.codeAutoCompleteTextView = null;

            this.codeTextInputLayout?.Dispose();
            this.codeTextInputLayout = null;

            base.ReleaseAndroidReferences();
        }

        void OnCodeEditorAction(object sender, TextView.EditorActionEventArgs args)
        {
            // Only the Next action moves focus on to the cost input; any other action is ignored
            // here.
            if (args.ActionId != global::Android.Views.InputMethods.ImeAction.Next)
            {
                return;
            }

            this.FocusCostInput();
        }

        void OnCodeInputClicked(object sender, EventArgs args)
        {
            // A tap that first gives the field focus does nothing here; later taps reopen the
            // dropdown if it has closed.
            if (!this.codeAutoCompleteTextView.HasFocus)
            {
                return;
            }

            if (!this.codeAutoCompleteTextView.IsPopupShowing)
            {
                this.codeAutoCompleteTextView.ShowDropDown();
            }
        }

        private View DisplayTreatmentItem(int position, DentalProcedure item, View convertView)
        {
            // Reuses a recycled row when given one; otherwise inflates with the fragment view as
            // parent for layout params only. If Activity is null, nothing is inflated and null is
            // returned.
            if (convertView == null)
            {
                var myActivity = this.Activity;
                convertView = myActivity?.LayoutInflater.Inflate(
                    Resource.Layout.BravavelDropDownItem,
                    (ViewGroup)this.View,
                    attachToRoot: false);
            }

            // Text is set only when the inflated root is itself a TextView; for example, code
            // "D110" with description "Scale" shows "D110 Scale".
            if (convertView is TextView tv)
            {
                tv.Text = item.ProcedureCode + " " + item.Description;
            }

            return convertView;
        }

        private void OnCodeTextChanged()
        {
            var activity = this.Activity;
            // A null Activity means the fragment is detached, and this change is dropped.
            if (activity == null)
            {
                return;
            }

            // The matching and the TreatmentItem assignment run on the UI thread, where the field
            // text can be read.
            activity.RunOnUiThread(this.UpdateViewModelFromSearchTerm);
        }

        private void UpdateSearchTermFromTreatmentItem()
        {
            var activity = this.Activity;
            if (activity == null)
            {
                return;
            }

            activity.RunOnUiThread(() =>
            {
                // With no item, text that names no item is the user's own typing and is kept.
                string enteredText = this.codeAutoCompleteTextView.Text?.Trim();
                if (this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem == null && !this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.Any(t => (t.ProcedureCode + ", " + t.Description).Equals(enteredText) || t.ProcedureCode.Equals(enteredText)))
                {
                    return;
                }

                // A null item clears the field; otherwise the text takes the "code, description"
                // form that UpdateViewModelFromSearchTerm matches back to the same item while it
                // is in Data. Setting Text raises TextChanged, so the code binding runs again.
                this.codeAutoCompleteTextView.Text = this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem == null ? string.Empty : this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.ProcedureCode + ", " + this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.Description;
            });
        }

        private void UpdateViewModelFromSearchTerm()
        {
            DentalProcedure match;
            // Text with a space is compared whole against "code, description", so "D110, Scale"
            // matches the D110 item. Text without a space is compared against the bare code, so
            // "D110" also matches. Spaced text in any other form matches nothing.
            if (this.codeAutoCompleteTextView.Text != null && this.codeAutoCompleteTextView.Text.Contains(' '))
            {
                string code = this.codeAutoCompleteTextView.Text.Trim();
                match = this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.FirstOrDefault(t => (t.ProcedureCode + ", " + t.Description).Equals(code));
            }
            else
            {
                match = this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.FirstOrDefault(t => this.codeAutoCompleteTextView.Text != null && t.ProcedureCode.Equals(this.codeAutoCompleteTextView.Text.Trim()));
            }

            // The result is assigned even when null, so editing the text away from a match clears
            // the selection. The TreatmentItem binding then runs
            // UpdateSearchTermFromTreatmentItem.
            this.ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem = match;
        }
    }
}
