/*
 * Shows the providers a claim step can pick from in a RecyclerView. OnCreateView inflates the step
 * layout and keeps the list view. OnActivityCreated hands the active claim flow to the
 * ProviderSearchViewModel3, starts loading previous providers and then wires a ProviderListAdapter
 * over that view model. A binding on IsBusy scrolls the list back to its top, and
 * ReleaseAndroidReferences detaches and disposes the list and adapter.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
	public class ProviderListFragment : FormStepFragment<ProviderSearchViewModel3>, IToolbarTitled
	{
		#region fields

		private RecyclerView recyclerView;
		private RecyclerView.Adapter adapter;

		#endregion

		#region constructors

		public ProviderListFragment()
        {
        }

		public ProviderListFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

		#endregion

		#region properties

        public string ToolbarTitle => this.GetString(2131951916);

		#endregion

		#region override methods

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
            this.ScreenName = StringTable2.Text032;

			var view = inflater.Inflate (
                Resource.Layout.ClaimNewSelectProviderStepLayout,
                container,
                false);

            // The null-conditional leaves recyclerView null if inflation gives no view, and
            // OnActivityCreated dereferences it, so the layout has to contain provider_listview.
            this.recyclerView = view?.FindViewById<RecyclerView>(Resource.Id.provider_listview);

			return view;
		}

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // ClaimFlow is set before CopyFromClaimFlow so the copy reads the current flow, and
            // the load command then runs with those copied values.
            this.ViewModel.ClaimFlow = this.ActiveFlow;
            this.ViewModel.CopyFromClaimFlow();
            this.ViewModel.DoLoadPreviousProvidersCommand.Execute(null);

            this.FooterText = this.GetString(2131952856);

            this.adapter = new ProviderListAdapter(
                this.ViewModel,
                this.Activity);

            // False tells RecyclerView that item changes may change its own size, so it is
            // measured again as the loaded list grows or shrinks.
            this.recyclerView.HasFixedSize = false;
            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
            this.recyclerView.SetAdapter(this.adapter);
            this.adapter.NotifyDataSetChanged();
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            this.recyclerView = null;
        }

        public override void OnDestroy()
        {
            this.ViewModel.IsActive = false;
            base.OnDestroy();
        }

		#endregion

		#region binding

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Each change the binding reports on IsBusy scrolls to the first row, so a reloaded
            // list starts at its top.
            this.RegisterBinding<bool, bool>(
                BindingFactory.CreateSourceBinding<bool>(
                    this,
                    () => this.ViewModel.IsBusy,
                    ListStyle.First,
                    false,
                    false)
                .WhenChanged(() => this.recyclerView.ScrollToPosition(0)));
        }

		#endregion

		#region event handlers

		/// <summary>
		/// The body is empty, so validation results change nothing on this step.
		/// </summary>
		protected override void OnFieldValidated (
            string propertyName,
            string errorMessage,
            bool isValid,
            ref bool processDefault)
		{
        }

		/// <summary>
		/// Releases the android references.
		/// </summary>
		protected override void ReleaseAndroidReferences ()
		{
			base.ReleaseAndroidReferences();

            // Detaching the adapter first makes the list drop its reference before both are
            // disposed; the null checks cover OnDestroyView having already cleared recyclerView.
            if (this.recyclerView != null)
            {
                this.recyclerView.SetAdapter(null);
            }

			this.recyclerView?.Dispose();
            this.recyclerView = null;
            this.adapter?.Dispose();
            this.adapter = null;
		}

		#endregion
	}
}
