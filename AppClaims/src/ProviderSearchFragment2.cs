/*
 * Hosts the provider search step of a claim. The view is inflated in OnCreateView; the view model
 * is then linked to the active claim flow in OnActivityCreated, which also loads previous
 * providers and attaches a ProviderSearchAdapter to the list. The search mode is held in a static
 * field so it outlives this instance: OnSaveInstanceState copies it out of the view model and
 * OnActivityCreated puts it back. Changes of IsBusy scroll the list to the top, and
 * ReleaseAndroidReferences detaches and disposes the list and adapter.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class ProviderSearchFragment2 : FormStepFragment<ProviderSearchViewModel2>
    {
        /// <summary>
        /// Static, so all instances share one value; it starts as Second.
        /// </summary>
        private static ProviderSearchKind searchMode = ProviderSearchKind.Second;
        private RecyclerView searchResultsList;
        private RecyclerView.Adapter searchResultsAdapter;

        #region Constructors

        public ProviderSearchFragment2()
        {
        }

        public ProviderSearchFragment2(nint handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        #endregion
        
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.ScreenName = StringTable2.Text032;
            var view = inflater.Inflate(Resource.Layout.ClaimNewSelectProviderStepLayout, container, false);
            // Only looked up here; the adapter is attached in OnActivityCreated once the view
            // model is set up.
            this.searchResultsList = view?.FindViewById<RecyclerView>(Resource.Id.provider_listview);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The flow must be assigned before ApplyClaimFlowState and the load command run.
            this.ViewModel.ClaimFlow = this.ActiveFlow;
            this.ViewModel.ApplyClaimFlowState();
            this.ViewModel.DoLoadPreviousProvidersCommand.Execute(null);
            this.FooterText = this.GetString(2131952856);

            // The fragment supplies the Context for inflating rows and for the header view.
            this.searchResultsAdapter = new ProviderSearchAdapter(this.ViewModel, this);
            this.searchResultsList.HasFixedSize = false;
            this.searchResultsList.SetLayoutManager(new LinearLayoutManager(this.Activity));
            this.searchResultsList.SetAdapter(this.searchResultsAdapter);
            this.searchResultsAdapter.NotifyDataSetChanged();

            // Restores the mode saved by an earlier instance, or the static default.
            this.ViewModel.SearchMode = searchMode;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            
            // Kept in the static field, not in outState.
            searchMode = this.ViewModel.SearchMode;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            this.searchResultsList = null!;
        }

        public override void OnDestroy()
        {
            // Marks the view model inactive before the base teardown runs.
            this.ViewModel.IsActive = false;
            base.OnDestroy();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Any change of IsBusy scrolls the list back to the first item.
            this.RegisterBinding<bool, bool>(BindingFactory.BindSource<bool>(this, () => this.ViewModel.IsBusy, ListStyle.First, false, false).OnChange(this.ScrollListTop));
        }

        /// <summary>
        /// Left empty so this step shows no alert for field validation; didDisplayAlert is not
        /// changed.
        /// </summary>
        protected override void OnFieldValidated(
            string fieldName,
            string fieldTitle,
            bool isValid,
            ref bool didDisplayAlert)
        {
        }

        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            
            // The adapter is detached before the list is disposed; disposing the adapter then
            // removes its view model event handlers.
            this.searchResultsList?.SetAdapter(null);
            this.searchResultsList?.Dispose();
            this.searchResultsList = null!;

            this.searchResultsAdapter?.Dispose();
            this.searchResultsAdapter = null!;
        }

        private void ScrollListTop()
        {
            this.searchResultsList.ScrollToPosition(0);
        }
    }
}
