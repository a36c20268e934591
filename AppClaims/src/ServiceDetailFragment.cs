namespace App.Claims;

using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Autofac;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

/// <inheritdoc/>
/// <summary>
/// Fragment to show web links.
/// </summary>
public class ServiceDetailFragment :
    BaseFragment<ExtrasIntermediateViewModel>
{
    /// <summary>
    /// The chosen service, held per instance so each fragment keeps the service it read.
    /// </summary>
    private BookingRequest? serviceModel;

    /// <summary>
    /// The last service read by any instance, for an instance the system recreates after the
    /// parameter was taken.
    /// </summary>
    private static BookingRequest? lastServiceModel;
    private readonly Lazy<IParameterStore> pageFactory;
    private RecyclerView? weblinkListView;
    private ServiceItemAdapter? weblinkAdapter;
    private AndroidX.AppCompat.Widget.Toolbar? toolbar;
    private TextView? titleTextView;
    private Android.Views.View? heroImageView;
    private TextView? lastUpdatedDateTextView;
    private TextView? summaryTextView;
    private TextView? registrationNumberTextView;
    private TextView? phoneTextView;
    private TextView? faxTextView;
    private TextView? urlButton;
    private TextView? emailButton;
    private TextView? mailAddressButton;
    private TextView? disclaimerTextView;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ServiceDetailFragment()
    {
        // Resolved lazily, so the container is only touched when a parameter is first read, not
        // when Android constructs the fragment.
        this.pageFactory = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
    }

    /// <summary>
    /// Constructor used by the Android runtime.
    /// </summary>
    /// <param name="handle">The pointer to java fragment instance.</param>
    /// <param name="transfer">The type of java instance ownership.</param>
    public ServiceDetailFragment(IntPtr handle, JniHandleOwnership transfer)
        : base(handle, transfer)
    {
        this.pageFactory = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
    }

    /// <inheritdoc/>
    /// <summary>
    /// Called when the fragment's activity has been created and this fragment's view hierarchy instantiated.
    /// </summary>
    /// <param name="savedInstanceState">
    /// If the fragment is being re-created from a previous saved state, this is the state.
    /// </param>
    public override void OnActivityCreated(Bundle? savedInstanceState)
    {
        if (Activity is Android.App.Activity activity)
        {
            if (activity.Window is Android.Views.Window window)
            {
                // Stretches the host window to fill the screen before the base setup runs.
                window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }
        }

        base.OnActivityCreated(savedInstanceState);

        // The parameter must be read before initialising, since initialisation passes the stored
        // service to the view model.
        this.GetParameter();
        this.OnInitialise();
    }

    /// <inheritdoc/>
    /// <summary>
    /// Called to have the fragment instantiate its user interface view.
    /// </summary>
    /// <param name="inflater">The LayoutInflater object that can be used to inflate any views in the fragment.</param>
    /// <param name="container">If non-null, this is the parent view that the fragment's UI should be attached to.</param>
    /// <param name="savedInstanceState">
    /// If non-null, this fragment is being re-constructed from a previous saved state as given here.
    /// </param>
    /// <returns>Returns <see cref="Android.Views.View"/> for the fragment's UI, or null.</returns>
    public override Android.Views.View? OnCreateView(
        Android.Views.LayoutInflater inflater,
        Android.Views.ViewGroup? container,
        Android.OS.Bundle? savedInstanceState)
    {
        Android.Views.View? view = inflater?.Inflate(Resource.Layout.weblink_fragment, container, false);
        this.toolbar = view?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
        this.weblinkListView = view?.FindViewById<RecyclerView>(Resource.Id.weblinkListView);
        this.titleTextView = view?.FindViewById<TextView>(Resource.Id.title);

        return view;
    }

    /// <inheritdoc/>
    public override string GetFragmentTag(Android.App.Activity activity)
    {
        // Reads the parameter from the given activity because the tag can be asked for before this
        // fragment is attached, when Activity is null.
        this.GetParameter(activity);

        // One tag per service id, so two services give two distinct fragments; with no service
        // read yet, the id part is empty.
        return $"{nameof(ServiceDetailFragment)}_{serviceModel?.Service?.Id}";
    }

    /// <inheritdoc/>
    public override void OnResume()
    {
        if (this.Activity is AndroidX.AppCompat.App.AppCompatActivity activity)
        {
            activity.Title = this.ViewModel.ServiceName;
        }

        base.OnResume();

        // Subscribed here and removed in OnPause so each resume adds exactly one handler;
        // subscribing elsewhere would fire the back action twice.
        this.toolbar.NavigationClick += this.OnNavigationClick;
        this.ViewModel.LogView();
    }

    /// <inheritdoc/>
    public override void OnPause()
    {
        this.toolbar.NavigationClick -= this.OnNavigationClick;
        base.OnPause();
    }

    /// <inheritdoc/>
    protected override void ReleaseAndroidReferences()
    {
        if (this.weblinkListView is not null)
        {
            // The layout manager and adapter are detached from the list before it is disposed, so
            // the list holds no link to disposed objects.
            var manager = this.weblinkListView.GetLayoutManager();
            manager?.Dispose();
            this.weblinkListView.SetLayoutManager(null);
            this.weblinkListView.SetAdapter(null);
            this.weblinkListView.Dispose();
            this.weblinkListView = null;
        }

        if (this.weblinkAdapter is not null)
        {
            // The data source is cleared before disposal so the adapter no longer holds the view
            // model's data.
            this.weblinkAdapter.DataSource = null;
            this.weblinkAdapter.Dispose();
            this.weblinkAdapter = null;
        }

        this.toolbar?.Dispose();
        this.toolbar = null;
        this.titleTextView?.Dispose();
        this.titleTextView = null;
        this.lastUpdatedDateTextView?.Dispose();
        this.lastUpdatedDateTextView = null;
        this.heroImageView?.Dispose();
        this.heroImageView = null;
        this.summaryTextView?.Dispose();
        this.summaryTextView = null;
        this.registrationNumberTextView?.Dispose();
        this.registrationNumberTextView = null;
        this.phoneTextView?.Dispose();
        this.phoneTextView = null;
        this.faxTextView?.Dispose();
        this.faxTextView = null;
        this.urlButton?.Dispose();
        this.urlButton = null;
        this.emailButton?.Dispose();
        this.emailButton = null;
        this.mailAddressButton?.Dispose();
        this.mailAddressButton = null;
        this.disclaimerTextView?.Dispose();
        this.disclaimerTextView = null;

        if (this.Activity is AndroidX.AppCompat.App.AppCompatActivity activity)
        {
            // Clears the support action bar, since the activity would otherwise keep the toolbar
            // that was just disposed.
            activity.SetSupportActionBar(null);
        }

        base.ReleaseAndroidReferences();
    }

    private void OnInitialise()
    {
        // The view model gets the stored service even when no new parameter arrived, so a
        // re-initialised fragment reuses the one it last read, and a recreated one the last one read.
        this.ViewModel.Initialize(serviceModel ??= lastServiceModel);
        if (this.Activity is AndroidX.AppCompat.App.AppCompatActivity activity)
        {
            activity.SetSupportActionBar(this.toolbar);
            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_close);
            this.toolbar.SetNavigationContentDescription(Resource.String.close);
            // Shows a close icon rather than back; pressing it goes back through
            // OnNavigationClick.
            this.toolbar.SetCollapsible(false);

            var layout = activity.SupportActionBar;
            layout?.SetDisplayShowTitleEnabled(true);
        }

        this.weblinkAdapter = new ServiceItemAdapter(this.ViewModel);
        this.weblinkListView.SetLayoutManager(
            new LinearLayoutManager(this.Activity));
        this.weblinkListView.SetAdapter(this.weblinkAdapter);
    }

    private void OnNavigationClick(
        object? sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
    {
        (this.Activity as Android.App.Activity)?.OnBackPressed();
    }

    private void GetParameter(Android.App.Activity? activity = null)
    {
        // An explicitly passed activity wins over the attached one; with neither intent, the
        // stored service is left as it was.
        var intent = (activity is not null) ? activity.Intent : (this.Activity as Android.App.Activity)?.Intent;
        if (intent is null)
        {
            return;
        }

        var pageFactory = this.pageFactory.Value;
        // The parameter is removed as it is read, so a second read of the same intent returns
        // nothing and the earlier value is kept.
        var parameter = pageFactory.GetAndRemoveParameter(((activity is not null) ? activity.Intent : (this.Activity as Android.App.Activity)?.Intent) !) as BookingRequest;

        // A null or non-BookingRequest result never overwrites the stored service.
        if (parameter is not null)
        {
            serviceModel = lastServiceModel = parameter;
        }
    }
}
