/*
 * Gives a treatment add/edit screen an autocomplete field for choosing a treatment item, on top of
 * the shared add/edit behaviour of the base class. Once the activity exists, it starts loading the
 * items and attaches an adapter whose rows show procedure code and description. Bindings link the
 * field text, the list view model's search term and the selected TreatmentItem, so typing resolves
 * an item and choosing an item rewrites the text. Click and editor-action handlers live only
 * between OnResume and OnPause. Validation errors for the item are shown on the surrounding input
 * layout, and the view wrappers are disposed on release.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.TextField;

namespace App.Claims
{
    public partial class AddEditTreatmentDetailsFragment : AddEditTreatmentFragmentBase<ClaimTreatmentsViewModel2, TreatmentListViewModel, TreatmentItem3>
    {
        /// <summary>
        /// Both views are looked up in SetupAddEditTreatmentLayout and nulled in
        /// ReleaseAndroidReferences; the layout carries the error text and the text view carries
        /// the typed search.
        /// </summary>
        private TextInputLayout mTreatmentItemsTextInputLayout;
        private AutoCompleteTextView mTreatmentItemsAutoCompleteTextView;

        public AddEditTreatmentDetailsFragment()
        {
        }

        public AddEditTreatmentDetailsFragment(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override int LayoutId => 2131558509;

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // The base call comes first because the field is read right after it; if
            // SetupAddEditTreatmentLayout has not yet assigned it, setting Threshold throws on
            // null.
            base.OnActivityCreated(savedInstanceState);
            // A threshold of 1 lets the suggestion list filter after a single typed character.
            mTreatmentItemsAutoCompleteTextView.Threshold = 1;

            ViewModel.LoadTreatmentItemsCommand.Execute(null);

            // When no recycled view is given, a row is inflated against the fragment's root view
            // with attachToRoot false, so the adapter gets it back without it being added to that
            // parent; if Activity is null the row stays null and null is returned.
            var optionsViewAdapter = new TreatmentItemAdapter
            {
                ItemViewFactory = (position, searchedItem, convertView) =>
                {
                    if (convertView == null)
                    {
                        var activity = Activity;
                        convertView = activity?.LayoutInflater.Inflate(2131558456, (ViewGroup)View, false);
                    }

                    // Only a TextView row gets text, built as procedure code, a separator string,
                    // then description.
                    if (convertView is TextView textView)
                    {
                        textView.Text = searchedItem.ProcedureCode + ResourceStrings.GetString(26198) + searchedItem.Description;
                    }

                    return convertView;
                },
                ItemsSource = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel
            };

            mTreatmentItemsAutoCompleteTextView.Adapter = optionsViewAdapter;
            // This anchor id is the same one used to find mTreatmentItemsTextInputLayout, so the
            // popup is placed against the whole input layout rather than just the inner text view.
            mTreatmentItemsAutoCompleteTextView.DropDownAnchor = 2131361954;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Handlers are added here and removed in OnPause, so each fires only while resumed and
            // is never attached twice across resume cycles.
            mTreatmentItemsAutoCompleteTextView.EditorAction += TreatmentItemsAutoCompleteTextView_EditorAction;
            mTreatmentItemsAutoCompleteTextView.Click += TreatmentItemsAutoCompleteTextView_Click;
        }

        private void TreatmentItemsAutoCompleteTextView_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // 5 is the one for 'Next' field as IME option
            if (e.ActionId != Android.Views.InputMethods.ImeAction.Next)
                return;

            FocusCostField();
        }

        /// <summary>
        /// The first tap that only gives the field focus does nothing here; a later tap on the
        /// focused field opens the list even before anything is typed.
        /// </summary>
        private void TreatmentItemsAutoCompleteTextView_Click(object sender, EventArgs e)
        {
            if (!mTreatmentItemsAutoCompleteTextView.HasFocus) return;

            if (!mTreatmentItemsAutoCompleteTextView.IsPopupShowing)
            {
                mTreatmentItemsAutoCompleteTextView.ShowDropDown();
            }
        }

        public override void OnPause()
        {
            mTreatmentItemsAutoCompleteTextView.Click -= TreatmentItemsAutoCompleteTextView_Click;
            mTreatmentItemsAutoCompleteTextView.EditorAction -= TreatmentItemsAutoCompleteTextView_EditorAction;

            base.OnPause();
        }

        /// <summary>
        /// Finds each part of a choice row by id and hands them, with the item and a null last
        /// argument, to the shared BindRow.
        /// </summary>
        protected override void BindTreatmentItem(ChoiceViewHolder view, TreatmentItem3 viewModel, int position)
        {
            var procedureCodeView = view.FindView<View>(2131362790);
            var treatmentTypeView = view.FindView<TextView>(2131362293);
            var treatmentDescriptionView = view.FindView<TextView>(2131362292);
            var treatmentCategoryView = view.FindView<TextView>(2131362291);
            var schemeIndicatorView = view.FindView<ImageButton>(2131362792);
            var bindingsView = view.FindView<View>(2131362523);

            BindRow(
                procedureCodeView,
                treatmentTypeView,
                treatmentDescriptionView,
                treatmentCategoryView,
                schemeIndicatorView,
                bindingsView,
                viewModel,
                null);
        }

        protected override void SetupAddEditTreatmentLayout(View view)
        {
            // The base runs first, then this fragment's own two views are found in the same
            // inflated layout.
            base.SetupAddEditTreatmentLayout(view);

            mTreatmentItemsTextInputLayout = view.FindViewById<TextInputLayout>(2131361954);
            mTreatmentItemsAutoCompleteTextView = view.FindViewById<AutoCompleteTextView>(2131361955);
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            this.AddBinding(BindingFactory2.CreateBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.SearchTerm, () => mTreatmentItemsAutoCompleteTextView.Text, BindingMode.TwoWay, null, null));

            // On each TextChanged event the selected item is recomputed on the UI thread. Text
            // containing a space must equal, once trimmed, an item's code plus separator plus
            // description; text without one must equal a procedure code, so typing "A1" selects
            // the item whose ProcedureCode is "A1". No match, or null text, sets TreatmentItem to
            // null.
            this.AddBinding(BindingFactory2.CreateSourceBinding(this, () => mTreatmentItemsAutoCompleteTextView.Text, BindingMode.OneWay, null, null)
                .ForEvent<TextChangedEventArgs>(ResourceStrings.GetString(26082))
                .Do(() =>
                {
                    Activity?.RunOnUiThread(() =>
                    {
                        if (mTreatmentItemsAutoCompleteTextView.Text != null
                            && mTreatmentItemsAutoCompleteTextView.Text.Contains(' '))
                        {
                            var matchedTreatmentItem = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.FirstOrDefault(x =>
                            {
                                var combinedString = x.ProcedureCode + ResourceStrings.GetString(26288) + x.Description;
                                return combinedString.Equals(mTreatmentItemsAutoCompleteTextView.Text.Trim());
                            });
                            ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem = matchedTreatmentItem;
                        }
                        else
                        {
                            ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem =
                                ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItemViewModel.Data.FirstOrDefault(x =>
                                {
                                    if (mTreatmentItemsAutoCompleteTextView.Text != null)
                                        return x.ProcedureCode.Equals(mTreatmentItemsAutoCompleteTextView.Text.Trim());
                                    return false;
                                });
                        }
                    });
                }));

            // Whenever TreatmentItem changes, the field text is rewritten: empty for null,
            // otherwise code, separator and description. That write itself raises TextChanged,
            // which runs the matching above again.
            this.AddBinding(BindingFactory2.CreateSourceBinding(this, () => ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem, BindingMode.OneWay, null, null)
                .Do(() =>
                {
                    Activity?.RunOnUiThread(() =>
                    {
                        mTreatmentItemsAutoCompleteTextView.Text = ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem == null
                            ? string.Empty
                            : ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.ProcedureCode + ResourceStrings.GetString(26275) + ViewModel.AddEditTreatmentDetailsViewModel.TreatmentItem.Description;
                    });
                }));
        }

        protected override void BeforeShowingAddEditOverlay()
        {
            base.BeforeShowingAddEditOverlay();

            // Clears any error left from an earlier validation before the overlay is shown again.
            mTreatmentItemsTextInputLayout.Error = null;
        }

        protected override void OnFieldValidated(string bindingReference, string validationError, bool fieldWasValid, ref bool overallFormWasValid)
        {
            base.OnFieldValidated(bindingReference, validationError, fieldWasValid, ref overallFormWasValid);

            if (bindingReference == ResourceStrings.GetString(26103))
            {
                // The error shows only while the whole form is invalid; when the form fails but
                // this field passed, focus moves to the field.
                mTreatmentItemsTextInputLayout.Error = !overallFormWasValid ? validationError : null;
                ShowViewWithReason(overallFormWasValid, fieldWasValid, mTreatmentItemsAutoCompleteTextView);
                if (!overallFormWasValid && fieldWasValid)
                {
                    mTreatmentItemsAutoCompleteTextView.RequestFocus();
                }
            }
        }

        protected override void ReleaseAndroidReferences()
        {
            // Wrappers are disposed and nulled before the base releases its own references, so
            // later callbacks see null instead of disposed objects.
            mTreatmentItemsAutoCompleteTextView?.Dispose();
            mTreatmentItemsAutoCompleteTextView = null;
            mTreatmentItemsTextInputLayout?.Dispose();
            mTreatmentItemsTextInputLayout = null;

            base.ReleaseAndroidReferences();
        }
    }
}
