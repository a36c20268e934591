/*
 * Runs a provider search screen: a Google map whose markers are grouped by a cluster manager, a
 * results list in a bottom sheet, a suburb search box and spinners that feed a view model. Both
 * constructors load colours from resources and defer resolving shared services from the Autofac
 * container until first use. The view is built in OnCreateView, and the global layout hook is
 * added in OnActivityCreated. Insets and saved state are handled in OnViewCreated. OnResume and
 * OnPause start and stop location updates, hook and unhook events, and set and clear the view
 * model's position filter. Map and cluster callbacks show a message first, then update the
 * selection and the list.
 */
namespace App.Claims
{
    using Autofac;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Animation;
    using Android.App;
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Core.View;
    using AndroidX.RecyclerView.Widget;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
    using Bravavel.Mobile.MyBravavel.Droid;
    using Bravavel.Mobile.MyBravavel.Droid.Utility;
    using Bravavel.Mobile.MyBravavel.Droid.Utility.MarkerIcons;
    using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
    using Google.Android.Material.AppBar;
    using Google.Android.Material.BottomSheet;
    using GoogleMapsUtils.Android.Clustering;
    using GoogleMapsUtils.Android.Clustering.Algo;

    public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, GoogleMap.IOnMapLoadedCallback, Android.Gms.Maps.IOnMapReadyCallback,
        ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener,
        View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Bundle keys used by OnSaveInstanceState. Each value is written under its own key, so a
        /// key must stay unique and unchanged for a saved bundle to be read back.
        /// </summary>
        private const string CategoryKey = "fap.category";
        private const string TypeKey = "fap.type";
        private const string MapPositionLongitudeKey = "fap.map.pos.long";
        private const string MapPositionLatitudeKey = "fap.map.pos.lat";
        private const string TopLeftLongitudeKey = "fap.map.topLeft.long";
        private const string TopLeftLatitudeKey = "fap.map.topLeft.lat";
        private const string BottomRightLongitudeKey = "fap.map.bottomRight.long";
        private const string BottomRightLatitudeKey = "fap.map.bottomRight.lat";
        private const string ZoomKey = "fap.map.zoom";
        private const string SearchSuburbKey = "fap.searchText.suburb";
        private const string FilterSelectedIndexKey = "fap.filter.selectedIndex";
        private const string FilterKey = "fap.filter";

        /// <summary>
        /// Both this field and DefaultClusterColor2 are read from the same colour resource in the
        /// constructors, so they hold equal values.
        /// </summary>
        private readonly Color DefaultClusterColor;
        private readonly Color PlatinumColor;

        private readonly Color DefaultClusterColor2;

        private readonly Color PartnerColor;
        private readonly Color HighlightClusterColor;

        /// <summary>
        /// Starts empty in both constructors; nothing in this part of the class adds entries.
        /// </summary>
        private readonly Dictionary<PartnershipType, BitmapDescriptor> PartnershipIcons;

        /// <summary>
        /// The icon is created from the drawable resource on the first read of Value, not when the
        /// fragment is built.
        /// </summary>
        private readonly Lazy<BitmapDescriptor> DefaultMarkerIcon;

        /// <summary>
        /// Resolved from ContainerBootstrap.Container on the first read of Value, so building the
        /// fragment does not touch the container.
        /// </summary>
        private readonly Lazy<IParameterExtractor> LazyPresenter;

        private readonly Lazy<ISharedMessenger> LazyMessenger;

        /// <summary>
        /// Checked in OnResume to decide whether UpdateSelectionOnMainThread runs.
        /// OnSaveInstanceState clears it.
        /// </summary>
        private bool IsPendingRestore;

        private Position CachedTopLeftPosition;

        private Position CachedBottomRightPosition;

        private float CachedZoomLevel;

        private bool IsSearchPending;

        private bool IsGlobalLayoutHooked;

        private bool IsLocationGranted;

        private bool IsRefreshQueued;

        private bool IsMapInitialised;

        private BottomSheetState MapCameraMode;

        private Color SelectedBackgroundColor;

        private Color DefaultBackgroundColor;

        private int TypeIndex;

        private int FilterIndex;

        private int ProviderTypeIndex;

        private int DefaultPeekHeight;

        /// <summary>
        /// Set to true in OnResume just before SetupAsync is started on a background task.
        /// </summary>
        private bool IsPendingOnResume;

        private int IsClusterUpdating;

        /// <summary>
        /// Spinner positions captured in OnPause. OnSaveInstanceState falls back to them when the
        /// matching spinner field is null.
        /// </summary>
        private int SavedFilterIndex;

        private int SavedTypeIndex;

        /// <summary>
        /// Written by OnSaveInstanceState and shown again in the search box by OnResume, with
        /// commas removed.
        /// </summary>
        private string SearchText;

        private CancellationTokenSource LocationCancellation;

        private CancellationTokenSource SearchCancellation;

        /// <summary>
        /// This holds the UI for the collapsible toolbar.
        /// </summary>
        private CollapsingToolbarLayout CollapsingToolbar;

        /// <summary>
        /// This holds the parts of the UI that contain the toolbar plus the search UI, including
        /// textbox and buttons.
        /// </summary>
        private AppBarLayout AppBar;

        private AndroidX.AppCompat.Widget.Toolbar NavigationToolbar;

        private TextView ResultsTitle;

        /// <summary>
        /// The text box used to search for suburb/state.
        /// </summary>
        private AutoCompleteTextView SearchInput;

        /// <summary>
        /// The suburb search autocomplete adapter.
        /// </summary>
        private SuburbListAdapter<PostcodeSuburb> SuburbAdapter;

        private AppCompatSpinner SortSpinner;

        private AppCompatSpinner ProviderTypeSpinner;

        private AppCompatSpinner ProviderFilterSpinner;

        private View FilterDivider;

        private View placeholderView;

        private View MapBackgroundView;

        /// <summary>
        /// Google map instance.
        /// </summary>
        private GoogleMap Map;

        /// <summary>
        /// Completion source for when the map is ready.
        /// </summary>
        private TaskCompletionSource<GoogleMap> MapReadySource;

        /// <summary>
        /// Support map fragment containing our google map.
        /// </summary>
        private SupportMapFragment MapFragment;

        /// <summary>
        /// Cluster manager for the default google clusterer package.
        /// </summary>
        private ClusterManager clusterManager;

        private ViewGroup MapContainer;

        private IAlgorithm ClusterAlgorithm;

        /// <summary>
        /// Adapter recycler view for the providers list.
        /// </summary>
        private RecyclerView ResultsList;

        private TextView ResultsCountText;

        private Button SearchAreaButton;

        private TextView StatusText;

        private ViewGroup HeaderPanel;

        private ViewGroup BottomSheetView;

        private View ExpandHandle;

        private View ClearSearchView;

        private View CurrentLocationView;

        private PracticeResultsHelper MarkerIcons;

        private ValueAnimator SheetAnimator;

        private ValueAnimator FadeAnimator;

        private Animator ExpandAnimator;

        private Animator CollapseAnimator;

        private View ContentRoot;

        private bool IsDataLoaded;

        private MembersSpinnerAdapter<string> SearchSuggestions;

        private MembersSpinnerAdapter<ProviderType> ProviderTypeChoices;

        private MembersSpinnerAdapter<ProviderFilter> ProviderFilterChoices;

        private WindowInsetsCompat WindowInsets;

        private InsetsListener MapState;

        private SerialisableCluster SelectedCluster;

        private ProviderClusterItem SelectedClusterItem;

        private List<Polygon> SuburbPolygons = new List<Polygon>();

        private AnimatorSet SheetAnimatorSet;

        /// <summary>
        /// Default constructor. It sets the colours, the lazy icon and the lazy services, and
        /// starts the camera mode as Collapsed. The body is identical to the JNI constructor below.
        /// </summary>
        public ProviderMapFragment2()
        {
            this.DefaultClusterColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brand_black));
            this.PlatinumColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.provider_cluster_text));
            this.DefaultClusterColor2 = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brand_black));
            this.PartnerColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brand_aqua));
            this.HighlightClusterColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.provider_search_icon));
            this.PartnershipIcons = new Dictionary<PartnershipType, BitmapDescriptor>();

            this.DefaultMarkerIcon = new Lazy<BitmapDescriptor>(() => BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_map_icon));
            this.LazyPresenter = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());
            this.LazyMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());

            this.MapCameraMode = BottomSheetState.Collapsed;
        }

        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java object. It must set the same
        /// readonly fields, because the default constructor does not run on this path.
        /// </summary>
        public ProviderMapFragment2(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.DefaultClusterColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brand_black));
            this.PlatinumColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.provider_cluster_text));
            this.DefaultClusterColor2 = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brand_black));
            this.PartnerColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.brand_aqua));
            this.HighlightClusterColor = new Color(ContextCompat.GetColor(Application.Context, Resource.Color.provider_search_icon));
            this.PartnershipIcons = new Dictionary<PartnershipType, BitmapDescriptor>();

            this.DefaultMarkerIcon = new Lazy<BitmapDescriptor>(() => BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_map_icon));
            this.LazyPresenter = new Lazy<IParameterExtractor>(() => ContainerBootstrap.Container.Resolve<IParameterExtractor>());
            this.LazyMessenger = new Lazy<ISharedMessenger>(() => ContainerBootstrap.Container.Resolve<ISharedMessenger>());

            this.MapCameraMode = BottomSheetState.Collapsed;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The attachToRoot argument is false, so the fragment returns the view and the
            // container attaches it.
            var rootView = inflater.Inflate(Resource.Layout.new_find_provider, container, false);
            // ScreenName is set before the null check, so it is assigned even when inflation
            // yields nothing.
            this.ScreenName = StringTable.Text050;

            if (rootView == null)
            {
                return null;
            }

            this.CollapsingToolbar = rootView.FindViewById<CollapsingToolbarLayout>(Resource.Id.provider_collapsing_toolbar);
            this.AppBar = rootView.FindViewById<AppBarLayout>(Resource.Id.provider_franging_appbar);
            this.NavigationToolbar = rootView.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.provider_toolbar);
            // Created in code from the fragment's Context rather than found in the inflated
            // layout.
            this.placeholderView = new View(this.Context);
            // The map fragment is nested in this fragment's layout, so it is looked up through
            // ChildFragmentManager rather than through the activity.
            this.MapFragment = (SupportMapFragment)this.ChildFragmentManager.FindFragmentById(Resource.Id.map_fragment);
            this.MapContainer = rootView.FindViewById<ViewGroup>(Resource.Id.spinner_container);
            this.BottomSheetView = rootView.FindViewById<ViewGroup>(Resource.Id.provider_detail_bottom_sheet);
            this.ResultsList = rootView.FindViewById<RecyclerView>(Resource.Id.providers_recycler_view);
            this.CurrentLocationView = rootView.FindViewById<View>(Resource.Id.selected_provider_marker);
            this.SearchAreaButton = rootView.FindViewById<Button>(Resource.Id.provider_expand_collapse_button);
            this.ExpandHandle = rootView.FindViewById<View>(Resource.Id.bottomsheet_location_marker_stroke);
            this.HeaderPanel = rootView.FindViewById<ViewGroup>(Resource.Id.bottomsheet_location_marker);
            this.StatusText = rootView.FindViewById<TextView>(Resource.Id.provider_bottomsheet_selected_filters);
            this.ClearSearchView = rootView.FindViewById<View>(Resource.Id.MyLocationMarker);
            this.SearchInput = rootView.FindViewById<AutoCompleteTextView>(Resource.Id.Search_textbox);
            this.MapBackgroundView = rootView.FindViewById<View>(Resource.Id.value_partner_type_filter_bottom_border_active);
            this.ProviderFilterSpinner = rootView.FindViewById<AppCompatSpinner>(Resource.Id.partner_category_spinner);
            this.SortSpinner = rootView.FindViewById<AppCompatSpinner>(Resource.Id.filter_spinner);
            this.FilterDivider = rootView.FindViewById<View>(Resource.Id.filter_bottom_border_active);
            this.NavigationToolbar = rootView.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.provider_toolbar);
            return rootView;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The activity's content root is taken rather than this fragment's view, so
            // OnRootLayoutChanged sees layout passes of the whole screen.
            this.ContentRoot = this.Activity.FindViewById<View>(Android.Resource.Id.Content);
            // When IsGlobalLayoutHooked is already true, the handler is not added again. The null
            // check skips the hook when there is no content view or observer.
            if (!this.IsGlobalLayoutHooked)
            {
                if (this.ContentRoot?.ViewTreeObserver != null)
                {
                    this.ContentRoot.ViewTreeObserver.GlobalLayout += this.OnRootLayoutChanged;
                }
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Insets are set up before the saved state is restored from the bundle.
            this.SetupInsetsListener(view);
            this.RestoreViewState(savedInstanceState);
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // When the spinner field is null, the position captured in OnPause is written instead.
            // For example, if OnPause saw position 2 and the spinner has since been released, 2 is
            // saved.
            outState.PutInt(FilterSelectedIndexKey, this.ProviderTypeSpinner?.SelectedItemPosition ?? this.SavedFilterIndex);
            outState.PutInt(CategoryKey, (int)this.ViewModel.ProviderType);
            outState.PutInt(FilterKey, this.ProviderFilterSpinner?.SelectedItemPosition ?? this.SavedTypeIndex);
            outState.PutInt(TypeKey, (int)this.ViewModel.ProviderFilter);
            // The corners are saved only when both are known. Otherwise only the camera centre is
            // saved, so a restore must check which pair of keys is present.
            if (this.ViewModel.TopLeftPosition != null && this.ViewModel.BottomRightPosition != null)
            {
                outState.PutDouble(TopLeftLongitudeKey, this.ViewModel.TopLeftPosition.Longitude);
                outState.PutDouble(TopLeftLatitudeKey, this.ViewModel.TopLeftPosition.Latitude);
                outState.PutDouble(BottomRightLongitudeKey, this.ViewModel.BottomRightPosition.Longitude);
                outState.PutDouble(BottomRightLatitudeKey, this.ViewModel.BottomRightPosition.Latitude);
            }
            else
            {
                outState.PutDouble(MapPositionLongitudeKey, this.ViewModel.CameraLocation.Longitude);
                outState.PutDouble(MapPositionLatitudeKey, this.ViewModel.CameraLocation.Latitude);
            }
            outState.PutFloat(ZoomKey, this.ViewModel.ZoomLevel);
            // A selected suburb takes priority: its postcode, a space and the suburb name passed
            // through ToPascalCase. Without a suburb, the raw SearchTerm is kept.
            this.SearchText = this.ViewModel.SelectedSuburb != null ? this.ViewModel.SelectedSuburb.PostCode + " " + StringExtensions2.ToPascalCase(this.ViewModel.SelectedSuburb.SuburbName, false) : this.ViewModel.SearchTerm;
            outState.PutString(SearchSuburbKey, this.SearchText);
            // Clearing this stops the next OnResume from calling UpdateSelectionOnMainThread after
            // state has been saved.
            this.IsPendingRestore = false;
            base.OnSaveInstanceState(outState);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Location updates start here and are stopped first thing in OnPause, so they run only
            // while the fragment is resumed.
            this.ViewModel.StartLocationServiceCommand.Execute(null);
            this.SearchInput.DismissDropDown();
            this.IsPendingOnResume = true;
            // SetupAsync runs on the thread pool and is not awaited. OnResume goes on to hook
            // events while setup may still be running.
            Task.Run(() => this.SetupAsync());
            this.HookViewEvents();

            if (this.IsPendingRestore)
            {
                this.UpdateSelectionOnMainThread();
            }

            if (this.SearchText is not null)
            {
                // Commas are removed before trimming. For example, "2000 Sydney, " becomes "2000
                // Sydney".
                this.SearchInput.Text = this.SearchText.Replace(",", string.Empty).Trim();
            }

            // The position filter is set only while resumed. OnPause sets it back to null, so the
            // view model does not call into a paused fragment.
            this.ViewModel.PositionFilter = this.CheckLocationAsync;
            // The list keeps room at the bottom equal to DefaultPeekHeight only while
            // SearchAreaButton is visible. Otherwise the margin is 0.
            this.SetListBottomMargin((this.SearchAreaButton.Visibility == ViewStates.Visible) ? this.DefaultPeekHeight : 0);
        }

        /// <summary>
        /// The toolbar's navigation button leads to the same NavigateBack that BackPressed uses
        /// when the sheet is neither expanded nor collapsed.
        /// </summary>
        private void OnNavigationClicked(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            this.NavigateBack();
        }

        public override void OnPause()
        {
            this.ViewModel.StopLocationServiceCommand.Execute(null);

            // Listeners and events are detached in the reverse role of OnResume's HookViewEvents,
            // before base.OnPause runs.
            this.DetachMapListeners();
            this.UnhookListEvents();
            this.ViewModel.PositionFilter = null;
            this.HideKeyboard();
            // Positions are captured so that OnSaveInstanceState still has values after the
            // spinner fields are gone.
            this.SavedFilterIndex = this.ProviderTypeSpinner.SelectedItemPosition;
            this.SavedTypeIndex = this.ProviderFilterSpinner.SelectedItemPosition;

            base.OnPause();
        }

        /// <summary>
        /// Handles when a cluster has been selected.
        /// </summary>
        /// <param name="cluster">The cluster that has been selected.</param>
        /// <param name="clusterMarker">Marker for the cluster.</param>
        /// <returns>A value indicating whether or not the event has been handled.</returns>
        public bool OnClusterClick(GoogleMapsUtils.Android.Clustering.ICluster cluster, Marker clusterMarker)
        {
            // The message is shown before the null check, so even an empty click triggers it.
            this.ResolveAndShowMessage();

            if (cluster == null)
            {
                // With no cluster, the visible practices are refreshed. Returning false leaves the
                // click to the map's default handling.
                this.UpdateVisiblePractices();
                return false;
            }

            // The count of distinct practices in the cluster is used as the list position to
            // scroll to after the cluster is selected.
            var position = ClusterExtensions.CountDistinctPractices(cluster);
            this.OnClusterClick2(cluster);
            this.ScrollToPosition(position);

            // Returning true consumes the click, so the map does not run its default marker
            // behaviour.
            return true;
        }

        /// <summary>
        /// Handles when a cluster item has been selected.
        /// </summary>
        /// <param name="item">The item that was selected.</param>
        /// <param name="itemMarker">The marker for the selected item.</param>
        /// <returns>A value indicating whether or not the event has been handled.</returns>
        public bool OnClusterItemClick(GoogleMapsUtils.Android.Clustering.IClusterItem item, Marker itemMarker)
        {
            this.ResolveAndShowMessage();
            // Any previous selection is cleared before the null check, so a null item still leaves
            // nothing selected.
            this.ClearSelectedItems();

            if (item == null)
            {
                this.UpdateVisiblePractices();
                return false;
            }

            this.OnClusterItemClick2(item);
            // Map state is refreshed after the new item is selected, so it reflects that
            // selection.
            this.RefreshMapState();

            return true;
        }

        public bool OnTouch(View view, MotionEvent motionEvent)
        {
            this.ResolveAndShowMessage();

            // Returning false means the touch is not consumed and the view's normal touch handling
            // still runs.
            return false;
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            // The field is copied to a local so the null check and TrySetResult act on the same
            // source. TrySetResult does nothing if the source has already completed.
            var readySource = this.MapReadySource;
            if (readySource == null)
            {
                return;
            }

            readySource.TrySetResult(googleMap);
        }

        public void OnMapLoaded()
        {
            // Called when the map has finished rendering; the work is handed to ReleaseMap.
            this.ReleaseMap();
        }

        public void BackPressed()
        {
            // The behaviour is looked up from the sheet view each time rather than cached.
            BottomSheetBehavior behavior = BottomSheetBehavior.From(this.BottomSheetView);

            // Only the expanded and collapsed states update the selection. Any other sheet state,
            // such as dragging or settling, navigates back instead.
            if (behavior.State == BottomSheetBehavior.StateExpanded ||
                behavior.State == BottomSheetBehavior.StateCollapsed)
            {
                this.UpdateSelectionOnMainThread();
            }
            else
            {
                this.NavigateBack();
            }
        }
    }
}
