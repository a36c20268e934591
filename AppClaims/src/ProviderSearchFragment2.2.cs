/*
 * Hosts the previous-provider list. OnCreateView inflates the layout and finds the RecyclerView.
 * OnActivityCreated then hands ClaimFlow to the view model, initialises it, runs
 * DoLoadPreviousProvidersCommand, and attaches a ProviderSearchAdapter with a vertical
 * LinearLayoutManager. The search mode lives in a static field shared by all instances: saving
 * state copies the view model's mode into it, and the next OnActivityCreated restores it. A
 * one-way binding on IsBusy scrolls the list to the top on each change. ReleaseAndroidReferences
 * detaches and disposes the list and the adapter.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Bravavel.Core.Logging;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims;

/// <summary>
/// Defines the <see cref="ProviderSearchFragment2" />.
/// </summary>
public class ProviderSearchFragment2 : ViewModelFragment3<ISearchViewModel>
{
	/// <summary>
	/// Being static, this value outlives any one fragment instance; it starts as Providers.
	/// </summary>
	private static SearchMode2 searchMode = SearchMode2.Providers;

	private RecyclerView searchResultsView;
	private RecyclerView.Adapter viewAdapter;

	/// <summary>
	/// Initializes a new instance of the <see cref="ProviderSearchFragment2"/> class.
	/// </summary>
	public ProviderSearchFragment2()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ProviderSearchFragment2"/> class.
	/// </summary>
	/// <param name="handle">the handle.</param>
	/// <param name="transfer">the transfer. </param>
	public ProviderSearchFragment2(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		: base(handle, transfer)
	{
	}

	/// <inheritdoc/>
	public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
	{
		Logger.LogLifecycleDebugEvent(this);
		this.ScreenName = StringTable.Text032;
		var view = inflater.Inflate(Resource.Layout.check_provider_search_fragment, container, false);
		this.searchResultsView = view?.FindViewById<RecyclerView>(Resource.Id.providers_search_results);
		return view;
	}

	/// <inheritdoc />
	public override void OnActivityCreated(Bundle savedInstanceState)
	{
		base.OnActivityCreated(savedInstanceState);
		// ClaimFlow is assigned before Initialise and the load command run.
		this.ViewModel.ClaimFlow = this.ClaimFlow;
		this.ViewModel.Initialise();
		this.ViewModel.DoLoadPreviousProvidersCommand.Execute(null);
		this.PageTitle = this.GetString(Resource.String.claims_previous_providers_title);
		this.searchResultsView.HasFixedSize = false;
		// The adapter subscribes to the view model's events in its constructor and takes its data
		// from SearchResults.
		this.viewAdapter = new ProviderSearchAdapter(this.ViewModel, this);
		this.searchResultsView.SetLayoutManager(new LinearLayoutManager(this.Activity));
		this.searchResultsView.SetAdapter(this.viewAdapter);
		this.viewAdapter.NotifyDataSetChanged();
		// Restores the mode last saved by OnSaveInstanceState, or Providers if none was saved.
		this.ViewModel.SearchMode = searchMode;
	}

	/// <inheritdoc />
	public override void OnSaveInstanceState(Bundle outState)
	{
		base.OnSaveInstanceState(outState);
		searchMode = this.ViewModel.SearchMode;
	}

	/// <inheritdoc />
	public override void OnDestroyView()
	{
		base.OnDestroyView();
		this.searchResultsView = null;
	}

	/// <inheritdoc />
	public override void OnDestroy()
	{
		// The view model is marked inactive before the base teardown runs.
		this.ViewModel.IsActive = false;
		base.OnDestroy();
	}

	/// <inheritdoc/>
	protected override void AttachBindings()
	{
		base.AttachBindings();

		this.AddBinding<bool, bool>(
			BindingFactory2.Bind<bool>(this, () => this.ViewModel.IsBusy, BindingMode.OneWay, false, false)
				.WhenChanged(this.OnIsBusyChanged));
	}

	/// <inheritdoc />
	protected override void OnFieldValidated(string fieldName, string displayName, bool valid, ref bool formatted)
	{
	}

	/// <inheritdoc />
	protected override void ReleaseAndroidReferences()
	{
		base.ReleaseAndroidReferences();
		if (this.searchResultsView is not null)
		{
			// The adapter is detached before it is disposed; disposing it removes its view model
			// subscriptions.
			this.searchResultsView.SetAdapter(null);
		}

		this.searchResultsView?.Dispose();
		this.searchResultsView = null;
		this.viewAdapter?.Dispose();
		this.viewAdapter = null;
	}

	private void OnIsBusyChanged()
	{
		this.searchResultsView.ScrollToPosition(0);
	}
}
