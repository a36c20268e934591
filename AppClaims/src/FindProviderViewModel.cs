using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Devices.Sensors;
using WeakEvent;

namespace App.Claims;

public sealed partial class FindProviderViewModel : ConnectivityViewModel, ISearchableResults<SuburbInfo>
{
    /// <summary>
    /// Default position of the map camera.
    /// </summary>
    public static readonly Position DefaultCenter;

    /// <summary>
    /// Guard object used for threading safety.
    /// </summary>
    private static readonly object cameraLock = new ();

    private static readonly int[] PriorityPracticeIds;

    public const string FindProviderKey = "find.provider";

    // Dependencies
    private readonly Lazy<IMembershipSession> lazyMembership;

    private readonly Lazy<IUserFeedbackService> lazyNavigation;

    private readonly Lazy<ILocationService> lazyLocation;

    private readonly Lazy<IExceptionLogger> errorLogger;

    private readonly Lazy<ILocationService2> lazyRepository;

    private readonly Lazy<IDeviceService> lazyMap;

    private readonly Lazy<INavigationService> lazyDialog;

    private readonly Lazy<IAnalyticsService> analyticsService;

    private readonly Lazy<IConfigurationService> lazyPreferences;

    private readonly Lazy<IStorageService> lazyConnectivity;

    private readonly Lazy<IProviderSearch> lazyClock;

    private readonly Lazy<IMainThreadDispatcher> lazyMainThread;

    private readonly Lazy<IMessenger> lazyMessenger;

    private readonly SemaphoreSlim searchGate = new (1);

    private readonly SemaphoreSlim filterGate = new (1);

    private readonly SemaphoreSlim locationGate = new (1);

    private readonly SemaphoreSlim refreshGate = new (1);

    private readonly IDictionary<string, Practice> practicesById =
        new Dictionary<string, Practice>();

    /// <summary>
    /// Event source for updated list results.
    /// </summary>
    private readonly WeakEventSource<EventArgs> resultsChanged = new ();

    private readonly WeakEventSource<EventArgs> resultsClearedEvent = new ();

    /// <summary>
    /// Fires when an <see cref="Practice"/> is selected from one of the result views.
    /// </summary>
    private readonly WeakEventSource<Practice> practiceSelected = new ();

    private readonly WeakEventSource<SearchStateContainer> filterChanged = new ();

    private readonly WeakEventSource<PracticeSelectedArgs> suburbChanged = new ();

    private string searchText;

    private ProviderType providerType;

    private SuburbInfo selectedSuburb;

    private ProviderCategory providerCategory;

    private RelayCommand locationStartCommand;

    private RelayCommand locationStopCommand;

    private Position topLeft;

    private Position bottomRight;

    private RelayCommand updateMapCommand;

    private CancellationTokenSource searchCancellation;

    private CancellationTokenSource filterCts;

    private CancellationTokenSource providerCts;

    private CancellationTokenSource cameraCts;

    private CancellationTokenSource locationCts;

    private CancellationTokenSource refreshCts;

    private Task pendingRefresh;

    private RelayCommand<string> logCommand;

    private RelayCommand<string> callCommand;

    private RelayCommand<string> detailCommand;

    private Position currentLocation;

    private Position cameraPosition;

    private bool isLocatedInAustralia;

    private string lastSearchTerm = string.Empty;

    private float zoomLevel;

    private Uri pageUri;

    private ProviderFilter providerFilter;

    private int? selectedIndex;

    private ObservableCollection<SuburbInfo> results;

    private ObservableCollection<ProviderCategory> providerCategories;

    private ObservableCollection<ProviderType> providerTypes;

    private ObservableCollection<ProviderFilter> providerFilters;

    private ObservableCollection<Practice> listResults;

    private IEnumerable<IList<Position>> suburbBoundary;

    public Func<Position, Task<bool>> WithinBoundaryTest;

    private IList<ProviderFilter2> categoryGroups;

    /// <summary>
    /// Initializes a new instance of the <see cref="FindProviderViewModel"/> class.
    /// </summary>
    /// <param name="membership">
    /// See <see cref="IMembershipSession"/>.
    /// </param>
    /// <param name="navigation">
    /// See <see cref="IUserFeedbackService"/>.
    /// </param>
    /// <param name="location">
    /// See <see cref="ILocationService"/>.
    /// </param>
    /// <param name="repository">
    /// See <see cref="ILocationService2"/>.
    /// </param>
    /// <param name="map">
    /// See <see cref="IDeviceService"/>.
    /// </param>
    /// <param name="dialog">
    /// See <see cref="INavigationService"/>.
    /// </param>
    /// <param name="connectivity">
    /// See <see cref="IStorageService"/>.
    /// </param>
    /// <param name="errorLogger">
    /// See <see cref="IExceptionLogger"/>.
    /// </param>
    /// <param name="analyticsService">
    /// See <see cref="IAnalyticsService"/>.
    /// </param>
    /// <param name="preferences">
    /// See <see cref="IConfigurationService"/>.
    /// </param>
    /// <param name="clock">
    /// See <see cref="IProviderSearch"/>.
    /// </param>
    /// <param name="mainThread">
    /// See <see cref="IMainThreadDispatcher"/>.
    /// </param>
    /// <param name="messenger">
    /// See <see cref="IMessenger"/>.
    /// </param>
    public FindProviderViewModel(
        Lazy<IMembershipSession> membership,
        Lazy<IUserFeedbackService> navigation,
        Lazy<ILocationService> location,
        Lazy<ILocationService2> repository,
        Lazy<IDeviceService> map,
        Lazy<INavigationService> dialog,
        Lazy<IStorageService> connectivity,
        Lazy<IExceptionLogger> errorLogger,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IConfigurationService> preferences,
        Lazy<IProviderSearch> clock,
        Lazy<IMainThreadDispatcher> mainThread,
        Lazy<IMessenger> messenger)
        : base(navigation, messenger)
    {
        this.lazyMembership = membership;
        this.lazyNavigation = navigation;
        this.lazyLocation = location;
        this.lazyRepository = repository;
        this.lazyMap = map;
        this.lazyDialog = dialog;
        this.errorLogger = errorLogger;
        this.analyticsService = analyticsService;
        this.lazyPreferences = preferences;
        this.lazyConnectivity = connectivity;
        this.lazyClock = clock;
        this.lazyMainThread = mainThread;
        this.lazyMessenger = messenger;

        // The location watcher starts as soon as the view model is built, before any view has
        // subscribed.
        this.RestartLocationWatcher();

        // Position messages are registered with this instance as recipient. This is how location
        // updates reach the view model from elsewhere in the app.
        this.lazyMessenger.Value.Register<PositionHolder>(
            this,
            this.OnLocationMessageReceived);
    }

    /// <summary>
    /// Every event is backed by a weak event source, so a page that subscribes is not kept alive by
    /// this view model.
    /// </summary>
    public event EventHandler<EventArgs> SearchCleared
    {
        add => this.resultsClearedEvent.Subscribe(value);
        remove => this.resultsClearedEvent.Unsubscribe(value);
    }

    public event EventHandler<SearchStateContainer> FilterChanged
    {
        add => this.filterChanged.Subscribe(value);
        remove => this.filterChanged.Unsubscribe(value);
    }

    public event EventHandler<PracticeSelectedArgs> SuburbChanged
    {
        add => this.suburbChanged.Subscribe(value);
        remove => this.suburbChanged.Unsubscribe(value);
    }

    /// <summary>
    /// Notifies the results page that the data has changed, and the listview and mapview and stores
    /// need to be updated.
    /// </summary>
    public event EventHandler<EventArgs> ResultsChanged
    {
        add => this.resultsChanged.Subscribe(value);
        remove => this.resultsChanged.Unsubscribe(value);
    }

    /// <summary>
    /// Fired when the an item has been selected in the search result list.
    /// </summary>
    public event EventHandler<Practice> PracticeSelected
    {
        add => this.practiceSelected.Subscribe(value);
        remove => this.practiceSelected.Unsubscribe(value);
    }

    /// <summary>
    /// Gets the call provider command.
    /// </summary>
    public RelayCommand<string> CallProviderCommand
    {
        get
        {
            // Each command is created once on first access and reused afterwards, so bindings
            // always see the same instance.
            return this.callCommand ??= new RelayCommand<string>(this.CallPractice);
        }
    }

    /// <summary>
    /// Gets the show detailed view command.
    /// </summary>
    public RelayCommand<string> ShowDetailedViewCommand
    {
        get
        {
            return this.detailCommand ??= new RelayCommand<string>(this.NavigateToPractice);
        }
    }

    /// <summary>
    /// Gets the start location service command.
    /// </summary>
    public RelayCommand StartLocationServiceCommand
    {
        get
        {
            return this.locationStartCommand ??= new RelayCommand(this.StartListeningForLocationAsync);
        }
    }

    /// <summary>
    /// Gets the stop event service command.
    /// </summary>
    public RelayCommand StopLocationServiceCommand
    {
        get
        {
            return this.locationStopCommand ??= new RelayCommand(this.StopListeningForLocationAsync);
        }
    }

    /// <summary>
    /// Gets the call to add map pin.
    /// </summary>
    public RelayCommand UpdateMapCommand
    {
        get
        {
            return this.updateMapCommand ??= new RelayCommand(this.StartPositionUpdate);
        }
    }

    /// <summary>
    /// Gets the log analytics event command.
    /// </summary>
    public RelayCommand<string> LogAnalyticsEventCommand
    {
        get
        {
            return this.logCommand ??= new RelayCommand<string>(this.LogMessage);
        }
    }

    /// <summary>
    /// Gets a collection of search results.
    /// </summary>
    public ObservableCollection<SuburbInfo> Results
    {
        // Each collection is created lazily and never replaced. Callers only ever clear and refill
        // it, so bindings stay attached to the same instance.
        get { return this.results ??= []; }
    }

    /// <summary>
    /// Gets a collection of provider categories used by the provider type picker.
    /// </summary>
    public ObservableCollection<ProviderCategory> ProviderCategories
    {
        get { return this.providerCategories ??= []; }
    }

    /// <summary>
    /// Gets a collection of provider type used by the provider type picker.
    /// </summary>
    public ObservableCollection<ProviderType> ProviderTypes
    {
        get { return this.providerTypes ??= []; }
    }

    /// <summary>
    /// Gets a list of results used by the list view.
    /// </summary>
    public ObservableCollection<Practice> ListResults
    {
        get { return this.listResults ??= []; }
    }

    /// <summary>
    /// Gets a value indicating whether the map contains another
    /// location that was serched.
    /// </summary>
    public bool HasPannedResults
    {
        get
        {
            // True when at least one loaded practice passes the current filter. It is re-evaluated
            // on every read.
            return this.FilterPractices(
                this.practicesById.Values,
                this.ProviderFilter).Any();
        }
    }

    /// <summary>
    /// Gets or sets the current zoom level of the map per-platform.
    /// </summary>
    public float ZoomLevel
    {
        get
        {
            // A zero zoom level is treated as "not yet set" and is replaced by 3 the first time it
            // is read. Because of this, a caller can never store an actual zoom of 0.
            if (Math.Abs(this.zoomLevel) < float.Epsilon)
            {
                this.zoomLevel = 3;
            }

            return this.zoomLevel;
        }

        set
        {
            this.zoomLevel = value;
        }
    }

    /// <summary>
    /// Gets the collection of filters that can be applied.
    /// </summary>
    public ObservableCollection<ProviderFilter> ProviderFilters
    {
        get { return this.providerFilters ??= []; }
    }

    /// <summary>
    /// Gets or sets the current selection value for the filter picker.
    /// </summary>
    public ProviderFilter ProviderFilter
    {
        get
        {
            return this.providerFilter;
        }

        set
        {
            // The filter is applied only when the value actually changes. Setting the same filter
            // again is a no-op.
            if (this.SetProperty(ref this.providerFilter, value, nameof(this.ProviderFilter)))
            {
                this.ApplyProviderFilter(value);
            }
        }
    }

    /// <summary>
    /// Gets or sets the category.
    /// </summary>
    public ProviderCategory ProviderCategory
    {
        get
        {
            return this.providerCategory;
        }

        set
        {
            if (this.SetProperty(ref this.providerCategory, value, nameof(this.ProviderCategory)))
            {
                // Refreshing the provider types is queued on the main thread and not awaited. It
                // may finish after the rest of this setter has run.
                this.lazyMainThread.Value.InvokeOnMainThreadAsync(this.UpdateProviderTypes);

                // Picking HealthShare navigates away and then resets the category to NotDecided.
                // That nested set runs this setter again, so the NotDecided branch below (cancel,
                // clear, restart search) also runs. The early return then stops this outer call
                // from repeating that work or logging the category twice.
                if (this.ProviderCategory == ProviderCategory.HealthShare)
                {
                    this.NavigateToFindProvider();
                    this.ProviderCategory = ProviderCategory.NotDecided;
                    var analytics = this.analyticsService.Value;
                    var eventName = StringTable.Text159;
                    List<KeyValuePair<string, string>> parameters =
                    [
                        new KeyValuePair<string, string>(
                            StringTable.Text172,
                            ProviderCategory.HealthShare.ToString()),
                    ];
                    analytics.LogEvent(eventName, parameters);
                    return;
                }

                // Results from the old category are dropped in a fixed order. The in-flight
                // provider load is cancelled first, so it cannot refill the dictionary after the
                // clear. Then subscribers are told the results changed so the map and list empty
                // out.
                this.providerCts?.Cancel();
                this.practicesById.Clear();
                this.resultsChanged.Raise(this, EventArgs.Empty);
                this.StartPositionUpdate();

                // The analytics event is logged only for a real category choice. A reset to
                // NotDecided is not logged as a user selection.
                if (this.ProviderCategory is not ProviderCategory.NotDecided)
                {
                    var analytics = this.analyticsService.Value;
                    var eventName = StringTable.Text159;
                    List<KeyValuePair<string, string>> parameters =
                    [
                        new KeyValuePair<string, string>(
                            StringTable.Text172,
                            this.ProviderCategory.ToString()),
                    ];
                    analytics.LogEvent(eventName, parameters);
                }

                // The search is started without being awaited, so the setter returns before the
                // search finishes. The search term is then cleared. Clearing the term also
                // triggers a new suburb lookup through the SearchTerm setter.
                this.StartSearchAsync(false);
                this.SearchTerm = string.Empty;
                this.lastSearchTerm = string.Empty;
            }
        }
    }

    /// <summary>
    /// Gets or sets the provider type.
    /// </summary>
    public ProviderType ProviderType
    {
        get
        {
            return this.providerType;
        }

        set
        {
            if (this.SetProperty(ref this.providerType, value, nameof(this.ProviderType)))
            {
                // This must run before ProviderFilter is set to AllProviders. The filter setter
                // applies the new filter straight away against the refreshed filter list.
                this.UpdateMembersFirstFilters();
                this.ProviderFilter = ProviderFilter.AllProviders;
                this.providerCts?.Cancel();
                this.practicesById.Clear();
                this.resultsChanged.Raise(this, EventArgs.Empty);
                this.StartPositionUpdate();
                var analytics = this.analyticsService.Value;
                var eventName = StringTable.Text160;
                List<KeyValuePair<string, string>> parameters =
                [
                    new KeyValuePair<string, string>(
                        StringTable.Text173,
                        this.ProviderType.ToString()),
                ];
                analytics.LogEvent(eventName, parameters);
                this.StartSearchAsync(false);
                this.SearchTerm = string.Empty;
                this.lastSearchTerm = string.Empty;
                // Only null is allowed here. The SelectedSuburb setter returns early on null, so
                // changing the type clears the suburb without calling ResetSearch.
                this.SelectedSuburb = null;
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether current member is OSHC user or not.
    /// </summary>
    public bool IsOshcMember
    {
        get
        {
            return this.lazyMembership.Value.IsOshcMember;
        }
    }

    /// <summary>
    /// Gets or sets the search query result that was suggested as a full entry.
    /// </summary>
    public SuburbInfo SelectedSuburb
    {
        get
        {
            return this.selectedSuburb;
        }

        set
        {
            // SetProperty returns false when the value is unchanged. Re-selecting the same suburb
            // therefore never resets the search again.
            if (!this.SetProperty(
                ref this.selectedSuburb,
                value,
                nameof(this.SelectedSuburb)))
            {
                return;
            }

            if (value is null)
            {
                return;
            }

            this.ResetSearch();
        }
    }

    /// <summary>
    /// Gets the boundaries of the suburb of the results that has been selected.
    /// </summary>
    public IEnumerable<IList<Position>> SuburbBoundary
    {
        get => this.suburbBoundary;
        private set => this.SetProperty(ref this.suburbBoundary, value, nameof(this.SuburbBoundary));
    }

    /// <summary>
    /// Gets or sets the current user position.
    /// </summary>
    public Position CurrentLocation
    {
        get => this.currentLocation;

        private set
        {
            // The in-Australia flag is recalculated only when the position changes. That flag
            // decides whether CameraLocation may fall back to the user's position.
            if (this.SetProperty(ref this.currentLocation, value, nameof(this.CurrentLocation)))
            {
                this.IsLocatedInAustralia =
                    this.lazyLocation.Value.IsLocatedInAustralia(this.CurrentLocation);
            }
        }
    }

    /// <summary>
    /// Gets or sets the position to which the map should pan.
    /// </summary>
    public Position CameraLocation
    {
        get
        {
            // If the map has not reported a camera position yet, the view falls back to the user's
            // position. It does this only when the user is inside Australia and the position is
            // known. Otherwise it uses DefaultCenter.
            if (this.cameraPosition is null)
            {
                if (this.IsLocatedInAustralia && this.CurrentLocation is not null)
                {
                    return this.CurrentLocation;
                }

                return DefaultCenter;
            }

            return this.cameraPosition;
        }

        private set
        {
            // The lock is static, so it is shared by every instance of this view model, not just
            // this one.
            lock (cameraLock)
            {
                // A null position is ignored, so once a camera position has been set it can never
                // be cleared back to the fallback.
                if (value is null)
                {
                    return;
                }

                // Both coordinates are rounded to 9 decimal places before comparing. Tiny
                // floating-point jitter from the map (for example 1.0000000001 versus 1.0) then
                // counts as no change. That avoids a property notification and a cancellation.
                Position rounded = new ()
                {
                    Latitude = Math.Round(value.Latitude, 9),
                    Longitude = Math.Round(value.Longitude, 9),
                };
                if (this.SetProperty(
                    ref this.cameraPosition,
                    rounded,
                    nameof(this.CameraLocation)))
                {
                    // The pending camera operation is cancelled only when the rounded position
                    // actually changed.
                    this.cameraCts?.Cancel();
                }
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether the current user location is in Australia.
    /// </summary>.
    public bool IsLocatedInAustralia
    {
        get => this.isLocatedInAustralia;

        private set => this.SetProperty(ref this.isLocatedInAustralia, value, nameof(this.IsLocatedInAustralia));
    }

    /// <summary>
    /// Gets or sets the position of the top left corner of the screen.
    /// </summary>
    public Position TopLeftPosition
    {
        get => this.topLeft;
        set => this.SetProperty(ref this.topLeft, value, nameof(this.TopLeftPosition));
    }

    /// <summary>
    /// Gets or sets the position of the bottom right corner of the screen.
    /// </summary>
    public Position BottomRightPosition
    {
        get => this.bottomRight;

        set
        {
            // Setting the bottom-right corner is what triggers a position update and a camera
            // recentre. The top-left setter does neither. The view should therefore set
            // TopLeftPosition first, so the midpoint uses both new corners.
            if (this.SetProperty(ref this.bottomRight, value, nameof(this.BottomRightPosition)))
            {
                this.StartPositionUpdate();
                // The camera is moved to the midpoint between the two visible corners. For
                // example, corners (-33, 151) and (-34, 152) give (-33.5, 151.5).
                this.CameraLocation = GetMidpoint(
                    this.TopLeftPosition,
                    this.BottomRightPosition);
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether or not all providers have been disabled.
    /// </summary>
    private bool IsUnfiltered
    {
        get
        {
            // Hospital needs no provider type. Any other category counts as unfiltered until both
            // a category and a type are chosen.
            return this.ProviderCategory is ProviderCategory.NotDecided ||
                (this.ProviderCategory is not ProviderCategory.Hospital
                    && this.ProviderType is ProviderType.Empty);
        }
    }

    /// <summary>
    /// Gets or sets the search term that has been entered in the location search box.
    /// </summary>
    public string SearchTerm
    {
        get
        {
            return this.searchText;
        }

        set
        {
            // The stored term is trimmed, but the suburb lookup below receives the raw value. A
            // change that only adds whitespace is not stored as a change, so it triggers no
            // lookup.
            if (this.SetProperty(
                    ref this.searchText,
                    value?.Trim(),
                    nameof(this.SearchTerm)))
            {
                // The lookup runs on a background task without being awaited. Replies can arrive
                // out of order, and the last one to finish wins.
                Task.Run(new ProviderSearchContext { viewModel = this, searchText = value }.RunAsync);
            }
        }
    }

    /// <summary>
    /// Gets the nearest practice the the location supplied that is visible.
    /// </summary>
    /// <param name="origin">
    /// Location 1.
    /// </param>
    /// <returns>the practice.
    /// </returns>
    public Practice FindNearestPractice(Position origin)
    {
        // Returns null when no loaded practice passes the current filter. Distance is great-circle
        // distance in kilometres from the origin.
        return this.FilterPractices(
            this.practicesById.Values,
            this.ProviderFilter)
            .MinBy(practice =>
                Location.CalculateDistance(
                    origin.Latitude,
                    origin.Longitude,
                    practice.Location.Latitude,
                    practice.Location.Longitude,
                    DistanceUnits.Kilometers));
    }

    /// <summary>
    /// Gets all of the visible markers for a given filter.
    /// </summary>
    /// <param name="filter">The filter.</param>
    /// <returns>the list of visible markers.</returns>
    public IEnumerable<Practice> FilterPractices(Func<Practice, bool> filter)
    {
        // A null predicate returns every practice that passes the current ProviderFilter.
        // Otherwise the predicate is applied on top of that filter.
        return filter is not null
            ? this.FilterPractices(
                this.practicesById.Values,
                this.ProviderFilter).Where(filter)
            : this.FilterPractices(
                this.practicesById.Values,
                this.ProviderFilter);
    }

    /// <summary>
    /// Saves the current search term.
    /// </summary>
    public void SaveSearchTerm()
    {
        // This keeps the current term so that later searches can compare against it. Changing the
        // category or type resets it to empty.
        this.lastSearchTerm = this.SearchTerm;
    }
}
