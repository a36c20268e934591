/*
 * Holds the search header row of the results list. It finds the search box, state text, caption,
 * state container and clear button in the item view, then binds each of them to
 * PharmacyItemSearchViewModel. Binding happens in the constructor, so the view model must be
 * supplied there. Each binding is kept in a list and detached on Dispose before the views are
 * released. The search outcome drives three bindings: one chooses the caption text, and two decide
 * whether the caption or the state container is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;


namespace App.Claims
{
    public class SearchViewHolder : RecyclerView.ViewHolder
    {
        private readonly PharmacyItemSearchViewModel _memberSearchViewModel;
        /// <summary>
        /// Every binding created in ApplyBindings is added here through SetBinding, so that
        /// DetachBindings can undo them.
        /// </summary>
        private readonly List<Binding2> _bindings = new();

        private EditText _searchEditText;
        private Button _clearResultsButton;
        private View _viewState;
        private TextView _searchStateTextView;
        private TextView _searchStateCaption;

        public SearchViewHolder(View itemView, PharmacyItemSearchViewModel memberSearchViewModel)
            : base(itemView)
        {
            this._memberSearchViewModel = memberSearchViewModel;
            this.BindView();
        }

        /// <summary>
        /// Leaves the view model null and creates no bindings.
        /// </summary>
        public SearchViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings are detached before the views they target are disposed.
            this.DetachBindings();
            this._searchEditText?.Dispose();
            this._searchEditText = null;
            this._clearResultsButton?.Dispose();
            this._clearResultsButton = null;
            this._viewState?.Dispose();
            this._viewState = null;
            this._searchStateTextView?.Dispose();
            this._searchStateTextView = null;
            this._searchStateCaption?.Dispose();
            this._searchStateCaption = null;

            base.Dispose(disposing);
        }

        private void BindView()
        {
            this._searchEditText = this.ItemView.FindViewById<EditText>(Resource.Id.member_search_search_edittext);
            this._searchStateTextView = this.ItemView.FindViewById<TextView>(Resource.Id.member_search_search_state_textview);
            this._clearResultsButton = this.ItemView.FindViewById<Button>(Resource.Id.member_search_clear_result_bu);
            this._viewState = this.ItemView.FindViewById<View>(Resource.Id.member_search_dialog_search_state_container);
            this._searchStateCaption = this.ItemView.FindViewById<TextView>(Resource.Id.member_search_search_state_caption);

            // Runs only after all views are found, because the binding expressions read these
            // fields.
            this.ApplyBindings();
        }

        private void ApplyBindings()
        {
            // Links SearchText with the edit text's Text. ObserveTargetEvent makes the binding
            // react to a TextChangedEventArgs event on the target, and that event's name is taken
            // from StringTable3.
            this.SetBinding(
                BindingExtensions.BindPropertyPair<string, string>(
                    this,
                    () => this._memberSearchViewModel.SearchText,
                    () => this._searchEditText.Text,
                    ListStyle.Fourth,
                    null,
                    null)
                .ObserveTargetEvent<TextChangedEventArgs>(StringTable3.Get(2836)));

            this.SetBinding(
                BindingExtensions.BindPropertyPair<string, string>(
                    this,
                    () => this._memberSearchViewModel.SearchStateText,
                    () => this._searchStateTextView.Text,
                    ListStyle.First,
                    null,
                    null));

            // NoResults and SuggestionsOnly each map to their own string resource. Any other
            // outcome, including null, clears the caption, and if the item view has no context the
            // text becomes null.
            this.SetBinding(
                BindingExtensions.BindPropertyPair<PharmacyItemSearchViewModel.SearchOutcome?, string>(
                    this,
                    () => this._memberSearchViewModel.SearchState,
                    () => this._searchStateCaption.Text,
                    ListStyle.First,
                    null,
                    null)
                .ConvertSourceToTarget(state => state switch
                {
                    PharmacyItemSearchViewModel.SearchOutcome.NoResults => this.ItemView.Context?.GetString(Resource.String.member_search_list_no_results),
                    PharmacyItemSearchViewModel.SearchOutcome.SuggestionsOnly => this.ItemView.Context?.GetString(Resource.String.member_search_list_results),
                    _ => string.Empty
                }));

            // The caption is hidden only for ProcedureResults and shown for every other outcome,
            // including null. The next binding uses the opposite rule, so the caption and the
            // state container are never visible together.
            this.SetBinding(
                BindingExtensions.BindPropertyPair<PharmacyItemSearchViewModel.SearchOutcome?, ViewStates>(
                    this,
                    () => this._memberSearchViewModel.SearchState,
                    () => this._searchStateCaption.Visibility,
                    ListStyle.First,
                    null,
                    null)
                .ConvertSourceToTarget(state => state switch
                {
                    PharmacyItemSearchViewModel.SearchOutcome.ProcedureResults => ViewStates.Gone,
                    _ => ViewStates.Visible
                }));

            this.SetBinding(
                BindingExtensions.BindPropertyPair<PharmacyItemSearchViewModel.SearchOutcome?, ViewStates>(
                    this,
                    () => this._memberSearchViewModel.SearchState,
                    () => this._viewState.Visibility,
                    ListStyle.First,
                    null,
                    null)
                .ConvertSourceToTarget(state => state switch
                {
                    PharmacyItemSearchViewModel.SearchOutcome.ProcedureResults => ViewStates.Visible,
                    _ => ViewStates.Gone
                }));

            // Pressing the clear button runs ClearResultsCommand.
            BindingFactory.BindCommand(this._clearResultsButton, this._memberSearchViewModel.ClearResultsCommand);
        }
        
        private void DetachBindings()
        {
            foreach (var binding in this._bindings)
            {
                binding.Detach();
            }

            // Clearing the list makes any second call do nothing.
            this._bindings.Clear();
        }

        private void SetBinding(Binding2 binding)
        {
            // Only records the binding so that it can be detached later.
            this._bindings.Add(binding);
        }
    }
}
