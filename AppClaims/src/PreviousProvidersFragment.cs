/*
 * Lists previously used providers in a RecyclerView backed by a ProviderSearchViewModel3. When the
 * activity is created, the view model takes the current claim flow, copies from it and runs its
 * load command, and then an adapter over the view model is attached to the list. Whenever the view
 * model's IsBusy value changes, the list scrolls back to its first item. The fragment marks the
 * view model inactive when destroyed and disposes the list and adapter when releasing Android
 * references.
 */
using AndroidX.RecyclerView.Widget;

namespace App.Claims;

/// <summary>
/// Fragment that lists the previously used providers.
/// </summary>
internal class PreviousProvidersFragment : ViewModelFragment3<ProviderSearchViewModel3>, IToolbarTitleProvider
{
    private RecyclerView providersRecyclerView;
    private RecyclerView.Adapter providersAdapter;

    /// <summary>
    /// Initializes a new instance of the <see cref="PreviousProvidersFragment"/> class.
    /// </summary>
    public PreviousProvidersFragment()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PreviousProvidersFragment"/> class.
    /// </summary>
    /// <param name="javaReference">The Java reference.</param>
    /// <param name="transfer">The handle ownership.</param>
    public PreviousProvidersFragment(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
     : base(javaReference, transfer)
    {
    }

    /// <inheritdoc/>
    public string ToolbarTitle => this.GetString(Bravavel.Mobile.MyBravavel.Droid.Resource.String.AddClaimClinicListToolbarTitle);

    /// <inheritdoc/>
    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
    {
        this.PageName = StringTable.Text032;

        var view = inflater.Inflate(Bravavel.Mobile.MyBravavel.Droid.Resource.Layout.fragment_provider_result_list, container, false);

        this.providersRecyclerView = view?.FindViewById<RecyclerView>(Bravavel.Mobile.MyBravavel.Droid.Resource.Id.recyclerv_provider_result_list_rvProviders);

        return view;
    }

    /// <inheritdoc/>
    public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
    {
        base.OnActivityCreated(savedInstanceState);

        // Order matters here: ClaimFlow is assigned before CopyFromClaimFlow is called, and both
        // happen before the load command executes.
        this.ViewModel.ClaimFlow = this.CurrentClaimFlow;
        this.ViewModel.CopyFromClaimFlow();
        this.ViewModel.DoLoadPreviousProvidersCommand.Execute(null);
        this.ScreenTitle = this.GetString(Bravavel.Mobile.MyBravavel.Droid.Resource.String.AddClaimToolbarTitle);
        this.providersAdapter = new ProviderListAdapter(this.ViewModel, this.Activity);
        // HasFixedSize is false so changes in the adapter's content can resize the list; the
        // layout manager is set before the adapter, and NotifyDataSetChanged binds whatever the
        // view model already holds.
        this.providersRecyclerView.HasFixedSize = false;
        this.providersRecyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));
        this.providersRecyclerView.SetAdapter(this.providersAdapter);
        this.providersAdapter.NotifyDataSetChanged();
    }

    /// <inheritdoc/>
    public override void OnDestroyView()
    {
        base.OnDestroyView();

        // Only the field is cleared here; ReleaseAndroidReferences uses null-conditional calls, so
        // it still runs without error after this.
        this.providersRecyclerView = null;
    }

    /// <inheritdoc/>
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
        // The source binding fires on every IsBusy change, in either direction, and scrolls the
        // list back to the top each time.
        this.AddBinding(BindingFactory2.CreateSourceBinding<bool>(this, () => this.ViewModel.IsBusy, BindingMode.OneWay).WhenSourceChanged(this.ScrollToTop));
    }

    /// <inheritdoc/>
    protected override void OnFieldValidated(string fieldName, string errorMessage, bool showError, ref bool isValid)
    {
    }

    /// <inheritdoc/>
    protected override void ReleaseAndroidReferences()
    {
        base.ReleaseAndroidReferences();

        // The adapter is detached from the list before either is disposed, and both fields are
        // nulled afterwards so a repeated release does nothing.
        this.providersRecyclerView?.SetAdapter(null);
        this.providersRecyclerView?.Dispose();
        this.providersRecyclerView = null;

        this.providersAdapter?.Dispose();
        this.providersAdapter = null;
    }

    private void ScrollToTop()
    {
        this.providersRecyclerView.ScrollToPosition(0);
    }
}
