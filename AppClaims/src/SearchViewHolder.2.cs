/*
 * Serves as a list row that finds a search box, a results header, a status message, a clear button
 * and the clear button's container in its item view, then links them to a
 * PharmacyItemEditViewModel. Text typed in the search box flows into the view model's SearchText.
 * SearchStateText and SearchState flow back to set the header, the message text and whether the
 * message or the clear container is shown. Each binding is kept in a list so Dispose can detach it
 * before releasing the view references.
 */
using System;
using System.Collections.Generic;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class SearchViewHolder : RecyclerView.ViewHolder
    {
        private readonly PharmacyItemEditViewModel viewModel;
        /// <summary>
        /// Each binding made in BindProperties is stored here so UnbindBindings can detach it; a
        /// binding not added here would stay attached after disposal.
        /// </summary>
        private readonly List<BindingBridge> bindings = new List<BindingBridge>();
        private EditText searchTwo;
        private Button clearBtn;
        private View clearBtnContainer;
        private TextView resultsHeader;
        private TextView selectedResult;

        public SearchViewHolder(View itemView, PharmacyItemEditViewModel viewModel) : base(itemView)
        {
            this.viewModel = viewModel;
            this.CreateSubviewBindings();
        }

        /// <summary>
        /// This runtime constructor sets no view model and finds no views, so the bindings list
        /// stays empty and Dispose only meets null fields.
        /// </summary>
        public SearchViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings are detached first, while the views they point at still exist; only then is
            // each view disposed and its field nulled.
            this.UnbindBindings();
            this.searchTwo?.Dispose();
            this.searchTwo = null;
            this.clearBtn?.Dispose();
            this.clearBtn = null;
            this.clearBtnContainer?.Dispose();
            this.clearBtnContainer = null;
            this.resultsHeader?.Dispose();
            this.resultsHeader = null;
            this.selectedResult?.Dispose();
            this.selectedResult = null;
            base.Dispose(disposing);
        }

        private void CreateSubviewBindings()
        {
            searchTwo = this.ItemView.FindViewById<EditText>(Resource.Id.et_TreatmentSearchText);
            resultsHeader = this.ItemView.FindViewById<TextView>(Resource.Id.tv_ResultsHeader);
            clearBtnContainer = this.ItemView.FindViewById<View>(Resource.Id.viewHeaderHeight);
            selectedResult = this.ItemView.FindViewById<TextView>(Resource.Id.tv_NoResultSelected);
            clearBtn = this.ItemView.FindViewById<Button>(Resource.Id.bt_ResetDetailSearch);

            this.BindProperties();
        }

        private void BindProperties()
        {
            // The data flows one way, from the view to the model: SearchText is written each time
            // the EditText raises TextChanged.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.viewModel.SearchText, () => this.searchTwo.Text, BindingMode.OneWayToSource).ObserveTargetEvent<TextChangedEventArgs>(nameof(EditText.TextChanged)));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.viewModel.SearchStateText, () => this.resultsHeader.Text, BindingMode.OneWay));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.viewModel.SearchState, () => this.selectedResult.Text, BindingMode.OneWay).WithConversion(this.GetSearchStateText));
            // This binding and the next are complementary: Results hides the message and shows the
            // clear container, and any other state shows the message and hides the container.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.viewModel.SearchState, () => this.selectedResult.Visibility, BindingMode.OneWay).WithConversion(state => state == PharmacyItemEditViewModel.SearchOutcome.Results ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingFactory.SetBinding(this, () => this.viewModel.SearchState, () => this.clearBtnContainer.Visibility, BindingMode.OneWay).WithConversion(state => state == PharmacyItemEditViewModel.SearchOutcome.Results ? ViewStates.Visible : ViewStates.Gone));
            // The clear button is wired straight to the command and is not added to bindings, so
            // UnbindBindings leaves it alone.
            BindingFactory2.SetSearchCommand(this.clearBtn, this.viewModel.ClearResultsCommand);
        }

        /// <summary>
        /// Results falls through to an empty string, and that text is hidden anyway by the
        /// visibility binding. A missing Context yields null rather than text.
        /// </summary>
        private string GetSearchStateText(PharmacyItemEditViewModel.SearchOutcome? state)
        {
            if (!state.HasValue)
            {
                return string.Empty;
            }

            if (state == PharmacyItemEditViewModel.SearchOutcome.NoResultsSelected)
            {
                return this.ItemView.Context?.GetString(Resource.String.addedittreatment_NoResultsSelected);
            }

            if (state == PharmacyItemEditViewModel.SearchOutcome.Suggestions)
            {
                return this.ItemView.Context?.GetString(Resource.String.addedittreatment_WithResults);
            }

            return string.Empty;
        }

        private void AddBinding(BindingBridge binding)
        {
            this.bindings.Add(binding);
        }

        private void UnbindBindings()
        {
            foreach (var binding in this.bindings)
            {
                binding.Detach();
            }

            // The list is cleared so that a second Dispose call detaches nothing twice.
            this.bindings.Clear();
        }
    }
}
