/*
 * View-model state for a map-based provider search: the chosen category, provider type, filter,
 * suburb and search text, the map viewport (corners, camera, zoom) and the device location, plus a
 * string-keyed cache of practices. Changing the category or provider type cancels provider
 * loading, empties the cache, raises ResultsCleared, calls StartCalculation and RunInBackground,
 * and clears the search text. Setting the bottom-right corner also calls StartCalculation and
 * recentres the camera between the two corners. Queries over the cache always apply the current
 * ProviderFilter first. Location updates arrive through a messenger registration made in the
 * constructor, and the five public events are backed by weak event sources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using CommunityToolkit.Mvvm.Input;
using WeakEvent;

namespace App.Claims
{
    /// <summary>
    /// The provider map view model class.
    /// </summary>
    [SuppressMessage("ReSharper", "PossibleMultipleEnumeration", Justification = "SonarQube")]
    public sealed partial class ProviderSearchViewModel5 : NetworkAwareViewModel, IMessageHandler<PostcodeSuburb>
    {
        /// <summary>
        /// The default map position.
        /// </summary>
        public static readonly Position DefaultLocation;
        /// <summary>
        /// Static, so CameraLocation writes from every instance of this view model are serialized
        /// on one shared lock.
        /// </summary>
        private static readonly object cameraLock = new object();
        private static readonly int[] reservedSlots;
        public const string FindProviderKey = "find.provider";
        /// <summary>
        /// Every dependency is wrapped in Lazy, so a service is only created when its Value is
        /// first read; the constructor's assignments store the wrappers without reading them.
        /// </summary>
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IExtendedDialogService> practiceRepository;
        private readonly Lazy<LocationClassifier> locationClassifier;
        private readonly Lazy<ILoggingService> logger;
        private readonly Lazy<ILocationService2> locationProvider;
        private readonly Lazy<IDeviceCapabilities> providerDirectory;
        private readonly Lazy<NavigationService> suburbLookup;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IRemoteConfiguration> practiceCache;
        private readonly Lazy<ISecureKeyStore> secureStore;
        private readonly Lazy<BoundaryService> boundaryService;
        private readonly Lazy<IMainThreadDispatcher> uiDispatcher;
        private readonly Lazy<ISharedMessenger> messenger;
        private string searchText;
        private ProviderType selectedProviderType;
        private PostcodeSuburb selectedSuburb;
        private ProviderCategory selectedCategory;
        private RelayCommand startLocationCommand;
        private RelayCommand stopLocationCommand;
        private Position topLeft;
        private Position bottomRight;
        private RelayCommand updateMapCommand;
        /// <summary>
        /// Each token source signals one kind of pending work; the category and type setters cancel
        /// providerCancellation, and a changed camera position cancels cameraCancellation.
        /// </summary>
        private CancellationTokenSource panCancellation;
        private CancellationTokenSource suburbCancellation;
        private CancellationTokenSource providerCancellation;
        private CancellationTokenSource cameraCancellation;
        private CancellationTokenSource locationCancellation;
        private CancellationTokenSource mapCancellation;
        private Task pendingLoad;
        private RelayCommand<string> logAnalyticsCommand;
        private RelayCommand<string> callProviderCommand;
        private RelayCommand<string> showDetailedCommand;
        private Position currentLocation;
        private Position cameraPosition;
        private bool isLocatedInAustralia;
        private float zoomLevel;
        private Uri mapUri;
        private ProviderFilter selectedFilter;
        private int? selectedPage;
        private ObservableCollection<PostcodeSuburb> results;
        private ObservableCollection<ProviderCategory> providerCategories;
        private ObservableCollection<ProviderType> providerTypes;
        private ObservableCollection<ProviderFilter> providerFilters;
        private ObservableCollection<Practice> listResults;
        private IEnumerable<IList<Position>> suburbBoundary;
        public Func<Position, Task<bool>> PositionFilter;
        private IList<ProviderFilter2> suburbs;
        /// <summary>
        /// Each semaphore starts with one free slot, so it admits a single holder at a time.
        /// </summary>
        private readonly SemaphoreSlim searchLock = new SemaphoreSlim(1);
        private readonly SemaphoreSlim panLock = new SemaphoreSlim(1);
        private readonly SemaphoreSlim filterLock = new SemaphoreSlim(1);
        private readonly SemaphoreSlim selectionLock = new SemaphoreSlim(1);
        /// <summary>
        /// Cache of loaded practices by string key. It is cleared whenever the category or provider
        /// type changes, and it feeds HasPannedResults, FindNearestPractice and FilterPractices.
        /// </summary>
        private readonly IDictionary<string, Practice> practiceMap = new Dictionary<string, Practice>();
        /// <summary>
        /// Weak event sources hold their handlers weakly, so a subscriber can be collected even if
        /// it never unsubscribes.
        /// </summary>
        private readonly WeakEventSource<EventArgs> resultsClearedSource = new WeakEventSource<EventArgs>();
        private readonly WeakEventSource<EventArgs> filtersChangedSource = new WeakEventSource<EventArgs>();
        private readonly WeakEventSource<Practice> practiceSelectedSource = new WeakEventSource<Practice>();
        private readonly WeakEventSource<BottomSheetStateChangedEventArgs> suburbChangedSource = new WeakEventSource<BottomSheetStateChangedEventArgs>();
        private readonly WeakEventSource<LoadEventArgs> mapRequestedSource = new WeakEventSource<LoadEventArgs>();

        /// <summary>
        /// Term recorded by SaveSearchTerm and ResetSearchTerm; ResetSearchTerm compares against it
        /// to decide whether to clear the search. It starts empty and is reset to empty when the
        /// category or type changes.
        /// </summary>
        private string previousSearchTerm = string.Empty;

        public ProviderSearchViewModel5(
            Lazy<MembershipService> membershipService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<LocationClassifier> locationClassifier,
            Lazy<ILocationService2> locationService,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<NavigationService> navigationService,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<ILoggingService> loggingService,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<BoundaryService> boundaryService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<ISharedMessenger> sharedMessenger)
            : base(dialogService, sharedMessenger)
        {
            this.membershipService = membershipService;
            this.practiceRepository = dialogService;
            this.locationClassifier = locationClassifier;
            this.locationProvider = locationService;
            this.providerDirectory = deviceCapabilities;
            this.suburbLookup = navigationService;
            this.logger = loggingService;
            this.analyticsTracker = analyticsTracker;
            this.practiceCache = remoteConfiguration;
            this.secureStore = secureKeyStore;
            this.boundaryService = boundaryService;
            this.uiDispatcher = mainThreadDispatcher;
            this.messenger = sharedMessenger;

            // The location watch is started while the object is still being constructed, before
            // the location message handler below is registered.
            RestartLocationWatch();

            // The messenger is resolved at once here, so that LocationChangedMessage deliveries
            // reach OnLocationChanged for this instance.
            this.messenger.Value.Register<LocationChangedMessage>(this, OnLocationChanged);
        }

        /// <summary>
        /// Each event forwards add and remove to its weak source, so handlers attached from a view
        /// do not keep that view alive.
        /// </summary>
        public event EventHandler<EventArgs> FiltersChanged
        {
            add
            {
                this.filtersChangedSource.Subscribe(value);
            }

            remove
            {
                this.filtersChangedSource.Unsubscribe(value);
            }
        }

        public event EventHandler<BottomSheetStateChangedEventArgs> SuburbChanged
        {
            add
            {
                this.suburbChangedSource.Subscribe(value);
            }

            remove
            {
                this.suburbChangedSource.Unsubscribe(value);
            }
        }

        public event EventHandler<LoadEventArgs> MapRequested
        {
            add
            {
                this.mapRequestedSource.Subscribe(value);
            }

            remove
            {
                this.mapRequestedSource.Unsubscribe(value);
            }
        }

        public event EventHandler<EventArgs> ResultsCleared
        {
            add
            {
                this.resultsClearedSource.Subscribe(value);
            }

            remove
            {
                this.resultsClearedSource.Unsubscribe(value);
            }
        }

        public event EventHandler<Practice> PracticeSelected
        {
            add
            {
                this.practiceSelectedSource.Subscribe(value);
            }

            remove
            {
                this.practiceSelectedSource.Unsubscribe(value);
            }
        }

        /// <summary>
        /// Gets the call provider command.
        /// </summary>
        /// <value>
        /// The call provider command.
        /// </value>
        public RelayCommand<string> CallProviderCommand => this.callProviderCommand ??= new RelayCommand<string>(CallPractice);

        /// <summary>
        /// Gets the show detailed view command.
        /// </summary>
        /// <value>
        /// The show detailed view command.
        /// </value>
        public RelayCommand<string> ShowDetailedViewCommand => this.showDetailedCommand ??= new RelayCommand<string>(NavigateToPractice);

        /// <summary>
        /// Gets the start location service command.
        /// </summary>
        public RelayCommand StartLocationServiceCommand => this.startLocationCommand ??= new RelayCommand(StartLocationUpdates);

        /// <summary>
        /// Gets the stop location service command.
        /// </summary>
        public RelayCommand StopLocationServiceCommand => this.stopLocationCommand ??= new RelayCommand(StopLocationUpdates);

        /// <summary>
        /// Gets the update map command.
        /// </summary>
        public RelayCommand UpdateMapCommand => this.updateMapCommand ??= new RelayCommand(StartCalculation);

        /// <summary>
        /// Gets the log analytics event command.
        /// </summary>
        /// <value>
        /// The log analytics event command.
        /// </value>
        public RelayCommand<string> LogAnalyticsEventCommand => this.logAnalyticsCommand ??= new RelayCommand<string>(LogMessage);

        /// <summary>
        /// Gets the results.
        /// </summary>
        public ObservableCollection<PostcodeSuburb> Results => this.results ??= new ObservableCollection<PostcodeSuburb>();

        /// <summary>
        /// Gets the provider categories.
        /// </summary>
        public ObservableCollection<ProviderCategory> ProviderCategories => this.providerCategories ??= new ObservableCollection<ProviderCategory>();

        /// <summary>
        /// Gets the provider types.
        /// </summary>
        public ObservableCollection<ProviderType> ProviderTypes => this.providerTypes ??= new ObservableCollection<ProviderType>();

        /// <summary>
        /// Gets the list results.
        /// </summary>
        public ObservableCollection<Practice> ListResults => this.listResults ??= new ObservableCollection<Practice>();

        /// <summary>
        /// Gets a value indicating whether has panned results.
        /// </summary>
        public bool HasPannedResults => FilterPractices(this.practiceMap.Values, this.ProviderFilter).Any();

        /// <summary>
        /// Gets or sets the zoom level.
        /// </summary>
        public float ZoomLevel
        {
            get
            {
                // An unset zoom of zero (anything below float.Epsilon in magnitude) is replaced by
                // 3.0 and stored, so the first read of a never-set zoom returns 3 and later reads
                // keep that value.
                if (Math.Abs(this.zoomLevel) < float.Epsilon)
                {
                    this.zoomLevel = 3.0f;
                }

                return this.zoomLevel;
            }

            set => this.zoomLevel = value;
        }

        /// <summary>
        /// Gets the provider filters.
        /// </summary>
        public ObservableCollection<ProviderFilter> ProviderFilters => this.providerFilters ??= new ObservableCollection<ProviderFilter>();

        /// <summary>
        /// Gets or sets the provider filter.
        /// </summary>
        public ProviderFilter ProviderFilter
        {
            get => this.selectedFilter;

            set
            {
                // OnFilterChanged runs only when the value actually changes. Assigning the same
                // filter again does nothing.
                if (this.SetProperty(ref this.selectedFilter, value))
                {
                    OnFilterChanged(this.ProviderFilter);
                }
            }
        }

        /// <summary>
        /// Gets or sets the provider category.
        /// </summary>
        public ProviderCategory ProviderCategory
        {
            get => this.selectedCategory;

            set
            {
                if (this.SetProperty(ref this.selectedCategory, value))
                {
                    // UpdateProviderTypes is queued on the main thread without being awaited, so
                    // it may finish after the remaining steps of this setter.
                    this.uiDispatcher.Value.InvokeOnMainThreadAsync(UpdateProviderTypes);

                    if (this.ProviderCategory == ProviderCategory.HealthShare)
                    {
                        // HealthShare is not kept as a selection: after navigating away, the
                        // setter puts the category back to NotDecided and logs the HealthShare
                        // choice.
                        NavigateToSearch();

                        // This assignment re-enters this setter with NotDecided. That nested call
                        // takes the general path below: it cancels loading, clears the cache,
                        // raises ResultsCleared, recalculates, skips analytics and clears the
                        // search text, all before the HealthShare event is logged here.
                        this.ProviderCategory = ProviderCategory.NotDecided;

                        this.analyticsTracker.Value.LogEvent(
                            AnalyticsEvents.FindProviderSelectView,
                            new List<KeyValuePair<string, string>>()
                            {
                             new (AnalyticsEvents.ProviderCategory, ProviderCategory.HealthShare.ToString()),
                            },
                            false,
                            false,
                            null);

                        return;
                    }

                    // Cancelling comes before the cache is emptied, so a load still running for
                    // the previous category is signalled to stop. ResultsCleared then tells
                    // subscribers that the cached practices are gone.
                    this.providerCancellation?.Cancel();
                    this.practiceMap.Clear();
                    this.resultsClearedSource.Raise(this, EventArgs.Empty);
                    StartCalculation();

                    // NotDecided is the reset state, so returning to it is not reported as a view
                    // selection.
                    if (this.ProviderCategory != ProviderCategory.NotDecided)
                    {
                        this.analyticsTracker.Value.LogEvent(
                            AnalyticsEvents.FindProviderSelectView,
                            new List<KeyValuePair<string, string>>()
                            {
                             new (AnalyticsEvents.ProviderCategory, this.ProviderCategory.ToString()),
                            },
                            false,
                            false,
                            null);
                    }

                    RunInBackground(false);

                    // Both the live and the remembered terms are emptied, so the next
                    // ResetSearchTerm starts from matching empty values. Clearing SearchTerm
                    // starts a filter task only if the term was not already empty.
                    this.SearchTerm = string.Empty;
                    this.previousSearchTerm = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of the provider.
        /// </summary>
        public ProviderType ProviderType
        {
            get => this.selectedProviderType;

            set
            {
                if (this.SetProperty(ref this.selectedProviderType, value))
                {
                    // A new provider type puts the filter back to AllProviders. That assignment
                    // calls OnFilterChanged only if another filter was selected.
                    UpdateMembersFilters();

                    this.ProviderFilter = ProviderFilter.AllProviders;

                    this.providerCancellation?.Cancel();
                    this.practiceMap.Clear();

                    this.resultsClearedSource.Raise(this, EventArgs.Empty);
                    StartCalculation();

                    this.analyticsTracker.Value.LogEvent(
                        AnalyticsEvents.FindProviderSelectProvider,
                        new List<KeyValuePair<string, string>>()
                        {
                             new (AnalyticsEvents.ProviderType, this.ProviderType.ToString()),
                        },
                        false,
                        false,
                        null);

                    RunInBackground(false);

                    this.SearchTerm = string.Empty;
                    this.previousSearchTerm = string.Empty;
                    // The suburb is cleared last. A null suburb skips ResetSearch (see
                    // SelectedSuburb), so this clears the selection without starting a new search.
                    this.SelectedSuburb = null;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the current user is an OSHC member
        /// </summary>
        public bool IsOshcMember =>
            this.membershipService.Value.IsOshcMember;

        /// <summary>
        /// Gets or sets the selected suburb.
        /// </summary>
        public PostcodeSuburb SelectedSuburb
        {
            get => this.selectedSuburb;
            set
            {
                // ResetSearch runs only for a new, non-null suburb. Reassigning the same suburb or
                // clearing it to null returns early.
                if (!this.SetProperty(ref this.selectedSuburb, value))
                {
                    return;
                }

                if (value == null)
                {
                    return;
                }

                ResetSearch();
            }
        }

        /// <summary>
        /// Gets the suburb boundary.
        /// </summary>
        public IEnumerable<IList<Position>> SuburbBoundary
        {
            get => this.suburbBoundary;
            private set => this.SetProperty(ref this.suburbBoundary, value);
        }

        /// <summary>
        /// Gets the current location position.
        /// </summary>
        public Position CurrentLocation
        {
            get => this.currentLocation;
            private set
            {
                if (this.SetProperty(ref this.currentLocation, value))
                {
                    // The Australia flag is recomputed on each real change of location, and
                    // CameraLocation uses that flag when it chooses its fallback.
                    this.IsLocatedInAustralia = this.locationClassifier.Value.IsLocatedInAustralia(this.CurrentLocation);
                }
            }
        }

        /// <summary>
        /// Gets the camera location.
        /// </summary>
        public Position CameraLocation
        {
            get
            {
                // The camera is resolved in this order: an explicitly set camera position, then
                // the current location but only when it lies in Australia, then DefaultLocation.
                if (this.cameraPosition != null)
                {
                    return this.cameraPosition;
                }

                if (this.IsLocatedInAustralia && this.CurrentLocation != null)
                {
                    return this.CurrentLocation;
                }

                return DefaultLocation;
            }

            set
            {
                lock (cameraLock)
                {
                    if (value == null)
                    {
                        return;
                    }

                    // Coordinates are rounded to 9 decimal places before the comparison, e.g. a
                    // latitude of -33.8688197123 is stored as -33.868819712. Positions that differ
                    // only beyond that digit count as unchanged and do nothing.
                    var sanitizedValue = new Position
                    {
                        Latitude = Math.Round(value.Latitude, 9),
                        Longitude = Math.Round(value.Longitude, 9),
                    };

                    if (!this.SetProperty(ref this.cameraPosition, sanitizedValue))
                    {
                        return;
                    }

                    // Cancellation happens only for a real change and while the static lock is
                    // held, so concurrent camera writes cannot interleave their compare and
                    // cancel.
                    this.cameraCancellation?.Cancel();
                }
            }
        }

        /// <summary>Gets a value indicating whether is located in Australia.</summary>
        public bool IsLocatedInAustralia
        {
            get => this.isLocatedInAustralia;
            private set => this.SetProperty(ref this.isLocatedInAustralia, value);
        }

        /// <summary>
        /// Gets or sets the top left position.
        /// </summary>
        public Position TopLeftPosition
        {
            get => this.topLeft;
            set => this.SetProperty(ref this.topLeft, value);
        }

        /// <summary>
        /// Gets or sets the bottom right position.
        /// </summary>
        public Position BottomRightPosition
        {
            get => this.bottomRight;
            set
            {
                // TopLeftPosition has no side effects of its own, so a viewport update must set it
                // before this property. Otherwise the recalculation and the camera midpoint use a
                // stale top-left corner.
                if (this.SetProperty(ref this.bottomRight, value))
                {
                    StartCalculation();
                    // After recalculating, the camera is moved to the midpoint of the two corners.
                    // That write goes through the rounding and locking in CameraLocation.
                    this.CameraLocation = MidpointOf(this.TopLeftPosition, this.BottomRightPosition);
                }
            }
        }

        /// <summary>
        /// Gets or sets the search term.
        /// </summary>
        public string SearchTerm
        {
            get => this.searchText;
            set
            {
                // The value is trimmed before the comparison, so "  Bondi " and "Bondi" count as
                // the same term. A null value stays null.
                if (this.SetProperty(ref this.searchText, value?.Trim()))
                {
                    // The filter runs on the thread pool and is not awaited, so this setter
                    // returns before filtering finishes.
                    _ = Task.Run(this.ProviderListFilterWithTextIfTimerNotRunning);
                }
            }
        }

        private bool IsUnfiltered
        {
            get
            {
                // With no category chosen, the search is always unfiltered.
                if (this.ProviderCategory == ProviderCategory.NotDecided)
                {
                    return true;
                }

                // Hospital counts as filtered even without a provider type. Any other category
                // needs a type other than Empty to be filtered.
                if (this.ProviderCategory != ProviderCategory.Hospital && this.ProviderType == ProviderType.Empty)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Get the closest practice from given location
        /// </summary>
        /// <param name="position">current location</param>
        /// <returns>Closest practice to given postion</returns>
        public Practice FindNearestPractice(Position position)
        {
            // Only practices passing the current ProviderFilter are candidates, and distance is
            // measured with Position.DistanceTo from the given position.
            return FilterPractices(this.practiceMap.Values, this.ProviderFilter).MinBy(practice => position.DistanceTo(practice.Location));
        }

        /// <summary>
        /// Get the providers based on filter condition
        /// </summary>
        /// <param name="filterCondition">filter condition</param>
        /// <returns>list of providers based on given filter condition</returns>
        public IEnumerable<Practice> FilterPractices(Func<Practice, bool> filterCondition)
        {
            // A null condition returns the practices that pass the current filter without further
            // narrowing; otherwise the condition is applied on top of that filter.
            if (filterCondition != null)
            {
                return FilterPractices(this.practiceMap.Values, this.ProviderFilter).Where(filterCondition);
            }

            return FilterPractices(this.practiceMap.Values, this.ProviderFilter);
        }

        /// <summary>
        /// Remembers the current search term.
        /// </summary>
        public void SaveSearchTerm()
        {
            // Pairs with ResetSearchTerm: the term saved here is what the reset compares against.
            this.previousSearchTerm = this.SearchTerm;
        }

        /// <summary>
        /// Clears the search term when it has not changed since it was remembered.
        /// </summary>
        public void ResetSearchTerm()
        {
            // The term and suburb are cleared only if the text has not changed since it was last
            // saved or reset. For example, saving "Paddington" and resetting unchanged clears
            // both, but editing it to "Padd" first keeps "Padd".
            if (this.previousSearchTerm == this.SearchTerm)
            {
                this.SearchTerm = string.Empty;
                this.SelectedSuburb = null;
            }

            // The current term becomes the new reference either way, so a second reset straight
            // after a clear sees empty equal to empty and clears again with no effect.
            this.previousSearchTerm = this.SearchTerm;
        }
    }
}
