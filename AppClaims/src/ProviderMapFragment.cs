/*
 * Shows a screen for finding providers, with a clustered Google map, a bottom sheet of results,
 * and suburb, type and filter pickers. OnCreateView inflates the layout and caches its views, and
 * OnViewCreated then installs the insets listener and restores saved state. OnResume starts the
 * view model's location service, starts map setup on a worker thread, wires events and lends the
 * view model a boundary test. OnPause undoes each of these steps in turn. Map callbacks complete a
 * pending map task. Cluster, touch and back-press handlers route user actions to the view model
 * and the map reset logic.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.GarvaRel.Core.Services;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Bravavel.Mobile.GarvaRel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using CommunityToolkit.Mvvm.Messaging;
using GoogleMapsUtils.Android.Clustering;
using GoogleMapsUtils.Android.Clustering.Algo;
using Google.Android.Material.AppBar;
using Google.Android.Material.BottomSheet;
using Color = Android.Graphics.Color;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using View = Android.Views.View;

namespace App.Claims
{
    public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>, GoogleMap.IOnMapLoadedCallback,
        IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener,
        View.IOnTouchListener, IBackPressHandler
    {
        #region Private Constants

        /// <summary>
        /// Bundle keys that OnSaveInstanceState writes. The two corner pairs and the camera-centre
        /// pair are never both written in one save.
        /// </summary>
        private const string CategoryKey = "fap.category";
        private const string TypeKey = "fap.type";
        private const string MapPosLongKey = "fap.map.pos.long";
        private const string MapPosLatKey = "fap.map.pos.lat";
        private const string MapTopLeftLongKey = "fap.map.topLeft.long";
        private const string MapTopLeftLatKey = "fap.map.topLeft.lat";
        private const string MapBottomRightLongKey = "fap.map.bottomRight.long";
        private const string MapBottomRightLatKey = "fap.map.bottomRight.lat";
        private const string MapZoomKey = "fap.map.zoom";
        private const string SearchSuburbKey = "fap.searchText.suburb";
        private const string FilterSelectedIndexKey = "fap.filter.selectedIndex";
        private const string FilterKey = "fap.filter";

        #endregion

        #region Private Properties

        /// <summary>
        /// Colours are resolved from resources once per instance by both constructors and never
        /// change afterwards.
        /// </summary>
        private readonly Color DefaultClusterColor;
        private readonly Color AccentColor;
        private readonly Color MembersFirstColor;
        private readonly Color PartnerColor;
        private readonly Color HighlightColor;
        /// <summary>
        /// Marker icons keyed by partnership type. Both constructors start it empty.
        /// </summary>
        private readonly Dictionary<PartnershipType, BitmapDescriptor> PartnershipMarkerIcons;
        /// <summary>
        /// Creating the default marker bitmap is deferred until the first access of Value.
        /// </summary>
        private readonly Lazy<BitmapDescriptor> DefaultMarkerIcon;
        /// <summary>
        /// Resolved from the Autofac container on first use rather than at construction.
        /// </summary>
        private readonly Lazy<IParameterStore> viewModelLazy;
        private readonly Lazy<IMessenger> messengerLazy;
        /// <summary>
        /// OnSaveInstanceState clears this flag. While it is set, OnResume calls ResetMap.
        /// </summary>
        private bool isFirstLoad;
        private Position lastLocation;
        private Position bottomRightPosition;
        private float minZoomLevel;
        private bool isCameraSet;
        private bool isLayoutListenerAttached;
        private bool HasPendingSearch;
        private bool IsRefreshPending;
        private bool isLoading;
        /// <summary>
        /// Both constructors start this at NetworkState.Second.
        /// </summary>
        private NetworkState lastState;
        private Color ActiveBackgroundColor;
        private Color InactiveBackgroundColor;
        private int mapHeightExpanded;
        private int mapBottomOffset;
        private int filterPanelHeight;
        private int mapPaddingBottom;
        /// <summary>
        /// Set in OnResume before map setup starts on a worker thread.
        /// </summary>
        private bool isResumed;
        private int BusyState;
        /// <summary>
        /// Spinner positions captured in OnPause. OnSaveInstanceState falls back to them when the
        /// matching spinner reference is null.
        /// </summary>
        private int savedProviderTypeIndex;
        private int savedFilterIndex;
        /// <summary>
        /// Suburb text composed in OnSaveInstanceState. OnResume copies it back into the suburb
        /// input.
        /// </summary>
        private string searchText;
        private CancellationTokenSource locationCancellation;
        private CancellationTokenSource SearchCancellation;
        private CollapsingToolbarLayout collapsingToolbar;
        private AppBarLayout appBar;
        private Toolbar toolbar;
        private TextView memberBadge;
        private AutoCompleteTextView suburbInput;
        private BindableList<SuburbInfo> resultsAdapter;
        private AppCompatSpinner providerTypeSpinner;
        private AppCompatSpinner positionSpinner;
        private AppCompatSpinner filterSpinner;
        private View categoryPanel;
        private View emptyView;
        private View MapOverlayView;
        private GoogleMap googleMap;
        /// <summary>
        /// OnMapReady completes this with the map. TrySetResult is used, so a second completion is
        /// ignored.
        /// </summary>
        private TaskCompletionSource<GoogleMap> mapReadySource;
        private SupportMapFragment MapFragment;
        private ClusterManager clusterManager;
        private ViewGroup mapPanel;
        private IAlgorithm clusterAlgorithm;
        private RecyclerView ResultsList;
        private TextView resultCountText;
        private Button mapToggleButton;
        private TextView emptyStateText;
        private ViewGroup filterPanel;
        private ViewGroup bottomSheet;
        private View floatingControls;
        private View headerDivider;
        private View EmptyStateView;
        private BottomSheetStateListener providerListAdapter;
        private ValueAnimator expandAnimator;
        private ValueAnimator collapseAnimator;
        private Animator fadeInAnimator;
        private Animator fadeOutAnimator;
        private View contentRoot;
        private bool isLayoutReady;
        private ManagedList<string> searchTermValue;
        private ManagedList<ProviderType> providerTypeValue;
        private ManagedList<ProviderFilter> providerFilterValue;
        private WindowInsetsCompat windowInsets;
        private InsetsListener mapViewState;
        /// <summary>
        /// Cluster and item selection, held until ApplyPendingUpdates. ClearPendingSelection resets
        /// it before each item click.
        /// </summary>
        private SerialisableCluster PendingCluster;
        private ProviderClusterItem PendingItem;
        private List<Polygon> searchAreaPolygons;
        private AnimatorSet transitionSet;

        #endregion

        #region Constructors

        public ProviderMapFragment()
        {
            // Application.Context is used because a fragment being constructed is not yet attached
            // and has no Context of its own.
            this.DefaultClusterColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.legacy_ocean_teal));
            this.AccentColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.vivid_sky_blue));
            this.MembersFirstColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.greyLight3));
            this.PartnerColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.white));
            this.HighlightColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.vivid_sky_blue_light));
            this.PartnershipMarkerIcons = new Dictionary<PartnershipType, BitmapDescriptor>();
            this.DefaultMarkerIcon = new Lazy<BitmapDescriptor>(() =>
                BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_map_icon));
            this.viewModelLazy =
                new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            this.messengerLazy = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());

            // Marks the starting network state that later changes are compared against.
            this.lastState = NetworkState.Second;
            this.searchAreaPolygons = new List<Polygon>();
        }

        /// <summary>
        /// Android runtime constructor, used when a managed peer is created for an existing Java
        /// object. It repeats the default constructor's setup, so the two must be kept in step.
        /// </summary>
        public ProviderMapFragment(IntPtr jniReference, JniHandleOwnership transferOwnership) : base(jniReference,
            transferOwnership)
        {
            this.DefaultClusterColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.legacy_ocean_teal));
            this.AccentColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.vivid_sky_blue));
            this.MembersFirstColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.greyLight3));
            this.PartnerColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.white));
            this.HighlightColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.vivid_sky_blue_light));
            this.PartnershipMarkerIcons = new Dictionary<PartnershipType, BitmapDescriptor>();
            this.DefaultMarkerIcon = new Lazy<BitmapDescriptor>(() =>
                BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_map_icon));
            this.viewModelLazy =
                new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            this.messengerLazy = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());

            this.lastState = NetworkState.Second;
            this.searchAreaPolygons = new List<Polygon>();
        }

        #endregion

        #region Public methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.find_provider_fragment, container, false);
            this.ScreenName = StringTable2.Text049;

            // Returning null leaves the fragment without a view, and then Android does not call
            // OnViewCreated.
            if (view is null)
            {
                return null;
            }

            this.collapsingToolbar = view.FindViewById<CollapsingToolbarLayout>(Resource.Id.cl_toolbar);
            this.appBar = view.FindViewById<AppBarLayout>(Resource.Id.app_bar);
            this.toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            // A detached placeholder view, built with the now-attached Context rather than taken
            // from the layout.
            this.emptyView = new View(Context);
            // The map is a child fragment declared in the layout, so it is looked up through
            // ChildFragmentManager, not the activity's manager.
            this.MapFragment = (SupportMapFragment)ChildFragmentManager.FindFragmentById(Resource.Id.provider_map_fragment);
            this.mapPanel = view.FindViewById<ViewGroup>(Resource.Id.provider_map_layout);
            this.bottomSheet = view.FindViewById<ViewGroup>(Resource.Id.parent_sheet_layout);
            this.ResultsList = view.FindViewById<RecyclerView>(Resource.Id.provider_recycler_view);
            this.EmptyStateView = view.FindViewById<View>(Resource.Id.empty_state_view);
            this.mapToggleButton = view.FindViewById<Button>(Resource.Id.bottom_contact_btn);
            this.floatingControls = view.FindViewById<View>(Resource.Id.floating_controls);
            this.filterPanel = view.FindViewById<ViewGroup>(Resource.Id.suburb_search_panel_wrapper);
            this.emptyStateText = view.FindViewById<TextView>(Resource.Id.tv_empty_state);
            this.headerDivider = view.FindViewById<View>(Resource.Id.header_divider);
            this.suburbInput = view.FindViewById<AutoCompleteTextView>(Resource.Id.sp_search);
            this.MapOverlayView = view.FindViewById<View>(Resource.Id.map_centering_view);
            this.filterSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.filter_type_spinner);
            this.providerTypeSpinner = view.FindViewById<AppCompatSpinner>(Resource.Id.sheet_partnership_tpye_spinner);
            this.categoryPanel = view.FindViewById<View>(Resource.Id.category_panel);
            this.toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The activity's content root is observed instead of this fragment's view, so layout
            // passes anywhere in the window raise OnGlobalLayout.
            this.contentRoot = Activity.FindViewById<View>(Android.Resource.Id.Content);

            // The subscription is skipped while the flag is set, so no second handler is added to
            // the same observer.
            if (!this.isLayoutListenerAttached)
            {
                if (this.contentRoot?.ViewTreeObserver != null)
                {
                    this.contentRoot.ViewTreeObserver.GlobalLayout += this.OnGlobalLayout;
                }
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Insets handling is installed before saved state is restored.
            this.SetWindowInsetsListener(view);
            this.RestoreViewState(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // When the filter spinner is null, the index captured in OnPause is saved instead.
            outState.PutInt(FilterSelectedIndexKey, this.filterSpinner?.SelectedItemPosition ?? this.savedFilterIndex);
            outState.PutInt(TypeKey, (int)this.ViewModel.ProviderType);
            outState.PutInt(CategoryKey, this.positionSpinner?.SelectedItemPosition ?? this.savedProviderTypeIndex);
            outState.PutInt(FilterKey, (int)this.ViewModel.ProviderFilter);

            // The visible bounds are saved only when both corners are known. For example, a known
            // top-left with a null bottom-right falls back to saving the camera centre.
            if (this.ViewModel.TopLeftPosition != null && this.ViewModel.BottomRightPosition != null)
            {
                outState.PutDouble(MapTopLeftLongKey, this.ViewModel.TopLeftPosition.Longitude);
                outState.PutDouble(MapTopLeftLatKey, this.ViewModel.TopLeftPosition.Latitude);
                outState.PutDouble(MapBottomRightLongKey, this.ViewModel.BottomRightPosition.Longitude);
                outState.PutDouble(MapBottomRightLatKey, this.ViewModel.BottomRightPosition.Latitude);
            }
            else
            {
                outState.PutDouble(MapPosLongKey, this.ViewModel.CameraLocation.Longitude);
                outState.PutDouble(MapPosLatKey, this.ViewModel.CameraLocation.Latitude);
            }

            outState.PutFloat(MapZoomKey, this.ViewModel.ZoomLevel);
            // With a selected suburb the text is the post code, a comma and space, then the
            // Pascal-cased suburb name, for example "3000, " plus the name. Without one, the raw
            // search term is kept.
            this.searchText = this.ViewModel.SelectedSuburb is null
                ? this.ViewModel.SearchTerm
                : $"{this.ViewModel.SelectedSuburb.PostCode}, {StringExtensions.ToPascalCase(this.ViewModel.SelectedSuburb.SuburbName, false)}";

            outState.PutString(SearchSuburbKey, this.searchText);

            // Cleared here so that OnResume after a state save does not reset the map.
            this.isFirstLoad = false;

            // The base call comes last, after all fragment values are in the bundle.
            base.OnSaveInstanceState(outState);
        }
        #endregion

        #region LifeCycle Methods

        public override void OnResume()
        {
            base.OnResume();

            // Paired with StopLocationServiceCommand in OnPause.
            this.ViewModel.StartLocationServiceCommand.Execute(null);
            // Closes any open suggestion list so it does not stay over the map on return.
            this.suburbInput.DismissDropDown();
            this.isResumed = true;
            // Fire-and-forget: the task is not awaited, so the code below runs while the map may
            // still be unavailable.
            Task.Run(this.InitializeMapAsync);
            // Paired with UnwireEvents in OnPause, so handlers are attached only while the
            // fragment is resumed.
            this.WireEvents();

            if (this.isFirstLoad)
            {
                this.ResetMap();
            }

            if (this.searchText != null)
            {
                // Doubled single quotes are removed and whitespace trimmed before the text is
                // shown. For example, "2000, O''Brien " becomes "2000, OBrien".
                this.suburbInput.Text = this.searchText.Replace("''", "").Trim();
            }

            // The view model calls back into this fragment only while it is resumed. OnPause
            // clears the delegate again.
            this.ViewModel.WithinBoundaryTest = this.TryMoveToPositionAsync;
            // Bottom padding is applied only while the map toggle button is visible. Otherwise the
            // margin is zero.
            this.ApplyBottomMargin(this.mapToggleButton.Visibility == ViewStates.Visible ? this.mapPaddingBottom : 0);
        }

        private void OnNavigationClicked(object sender, Toolbar.NavigationClickEventArgs e)
        {
            // Toolbar navigation handler that leaves this screen.
            this.PopBackStack();
        }

        public override void OnPause()
        {
            // Teardown mirrors OnResume: the location service, map events, wired events and the
            // boundary delegate are all released before base.OnPause runs.
            this.ViewModel.StopLocationServiceCommand.Execute(null);

            this.DetachMapEvents();
            this.UnwireEvents();
            this.ViewModel.WithinBoundaryTest = null;
            this.HideKeyboard();

            // The spinner indexes are kept so that OnSaveInstanceState can still save them if a
            // spinner is null by then. If the category spinner is null, the last captured index
            // is kept.
            this.savedProviderTypeIndex = this.positionSpinner?.SelectedItemPosition ?? this.savedProviderTypeIndex;
            // The filter spinner is read without a null check here, unlike the category spinner
            // above.
            this.savedFilterIndex = this.filterSpinner.SelectedItemPosition;

            base.OnPause();
        }

        public bool OnClusterClick(ICluster cluster, Marker clusterItemMarker)
        {
            // Any visible snackbar is dismissed on every cluster tap.
            this.DismissSnackBarMessage();

            if (cluster is null)
            {
                // A null cluster starts a nearby search. Returning false leaves the click
                // unconsumed.
                this.SearchNearbyProviders();
                return false;
            }

            // Distinct practices are counted before the cluster is handled, and that count chooses
            // the message shown afterwards.
            var practiceCount = ClusterExtensions.CountDistinctPractices(cluster);

            this.OnClusterClick2(cluster);
            this.ShowMessageResource(practiceCount);

            // Returning true consumes the click, so the map's default marker behaviour does not
            // run.
            return true;
        }

        public bool OnClusterItemClick(IClusterItem clusterItem, Marker clusterItemMarker)
        {
            this.DismissSnackBarMessage();
            // Pending selection is cleared before the new item is handled, then applied after it,
            // so only this item's changes are applied.
            this.ClearPendingSelection();

            if (clusterItem is null)
            {
                this.SearchNearbyProviders();
                return false;
            }

            this.OnClusterItemClick2(clusterItem);
            this.ApplyPendingUpdates();

            return true;
        }

        #endregion

        #region Override Methods

        public bool OnTouch(View v, MotionEvent e)
        {
            this.DismissSnackBarMessage();
            // Returning false lets the touch continue to normal handling. This listener only
            // dismisses the snackbar.
            return false;
        }

        #endregion

        #region Map Setup, Call Backs & Polygons etc 

        public void OnMapReady(GoogleMap googleMap)
        {
            // The null-conditional call skips completion when no pending map task exists yet.
            this.mapReadySource?.TrySetResult(googleMap);
        }

        public void OnMapLoaded()
        {
            this.ReleaseMap();
        }

        public void BackPressed()
        {
            // BottomSheetBehavior.From requires the sheet's layout params to carry a
            // BottomSheetBehavior.
            var sheetBehavior = BottomSheetBehavior.From(this.bottomSheet);

            // In the expanded or collapsed state, back resets the map and the screen stays. In any
            // other sheet state, such as hidden or settling, the screen is left.
            if (sheetBehavior.State == BottomSheetBehavior.StateExpanded
                || sheetBehavior.State == BottomSheetBehavior.StateCollapsed)
            {
                this.ResetMap();
            }
            else
            {
                this.PopBackStack();
            }
        }

        #endregion
    }
}
