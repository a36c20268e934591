/*
 * Handles teardown and event wiring for a fragment that shows provider search results on a Google
 * map and in a list, and moves the map camera on the main thread. ReleaseAndroidReferences first
 * detaches map and widget/view-model handlers, then disposes and nulls each held Android object in
 * turn, so later code sees null and skips it. WireEvents and UnwireEvents work on the same set of
 * handlers and must be called in matched pairs. WireMapListeners attaches map listeners at most
 * once, guarded by isLoading, and shares a lock on clusterManager with teardown. The camera and
 * position helpers capture their arguments in small closure objects and post the work to the main
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Views;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using GoogleMapsUtils.Android.Clustering;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>, Android.Gms.Maps.GoogleMap.IOnMapLoadedCallback, Android.Runtime.IJavaObject, System.IDisposable, Java.Interop.IJavaPeerable, Android.Gms.Maps.IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, Android.Views.View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Handlers are removed before any widget is disposed because UnwireEvents skips every
        /// field that is already null, so nulling first would leave those handlers attached to live
        /// objects.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {

            base.ReleaseAndroidReferences();
            this.DetachMapEvents();
            this.UnwireEvents();
            // Each block below disposes the object and then sets the field to null, so that later
            // checks and the UnwireEvents null guards treat it as gone.
            if (this.collapsingToolbar != null)
            {
                this.collapsingToolbar.Dispose();
                this.collapsingToolbar = null;
            }
            if (this.appBar != null)
            {
                this.appBar.Dispose();
                this.appBar = null;
            }
            if (this.toolbar != null)
            {
                this.toolbar.Dispose();
                this.toolbar = null;
            }
            if (this.categoryPanel != null)
            {
                this.categoryPanel.Dispose();
                this.categoryPanel = null;
            }
            if (this.providerTypeValue != null)
            {
                // Clears this object's generator, regeneration delegate and items, and detaches
                // the spinner's adapter, before the object is disposed, so the spinner never
                // points at a disposed adapter.
                this.providerTypeValue.Generator = null;
                this.providerTypeValue.Regeneration = null;
                this.providerTypeValue.Items = null;
                this.providerTypeSpinner.Adapter = null;
                this.providerTypeValue.Dispose();
                this.providerTypeValue = null;
            }
            if (this.providerTypeSpinner != null)
            {
                // Also clears the touch listener that WireEvents set to this fragment.
                this.providerTypeSpinner.Adapter = null;
                this.providerTypeSpinner.SetOnTouchListener(null);
                this.providerTypeSpinner.Dispose();
                this.providerTypeSpinner = null;
            }
            if (this.searchTermValue != null)
            {
                // Same unhooking as the provider type block, here for positionSpinner.
                this.searchTermValue.Generator = null;
                this.searchTermValue.Regeneration = null;
                this.searchTermValue.Items = null;
                this.positionSpinner.Adapter = null;
                this.searchTermValue.Dispose();
                this.searchTermValue = null;
            }
            if (this.positionSpinner != null)
            {
                this.positionSpinner.Adapter = null;
                this.positionSpinner.SetOnTouchListener(null);
                this.positionSpinner.Dispose();
                this.positionSpinner = null;
            }
            if (this.emptyView != null)
            {
                this.emptyView.Dispose();
                this.emptyView = null;
            }
            if (this.memberBadge != null)
            {
                this.memberBadge.Dispose();
                this.memberBadge = null;
            }
            if (this.contentRoot != null)
            {
                this.contentRoot.Dispose();
                this.contentRoot = null;
            }
            if (this.expandAnimator != null)
            {
                // Removing the Update handler and cancelling before disposal stops
                // OnAnimationUpdate from running while fields are being nulled.
                this.expandAnimator.Update -= new EventHandler<Android.Animation.ValueAnimator.AnimatorUpdateEventArgs>(this.OnAnimationUpdate);
                this.expandAnimator.Cancel();
                this.expandAnimator.Dispose();
                this.expandAnimator = null;
            }
            if (this.collapseAnimator != null)
            {
                this.collapseAnimator.Update -= new EventHandler<Android.Animation.ValueAnimator.AnimatorUpdateEventArgs>(this.OnAnimationUpdate);
                this.collapseAnimator.Cancel();
                this.collapseAnimator.Dispose();
                this.collapseAnimator = null;
            }
            if (this.fadeInAnimator != null)
            {
                // The fade animators are cancelled first and then lose their AnimationStart
                // handlers, the reverse of the order used for the two animators above.
                this.fadeInAnimator.Cancel();
                this.fadeInAnimator.AnimationStart -= new EventHandler(this.OnExpandAnimationStart);
                this.fadeInAnimator.Dispose();
                this.fadeInAnimator = null;
            }
            if (this.fadeOutAnimator != null)
            {
                this.fadeOutAnimator.Cancel();
                this.fadeOutAnimator.AnimationStart -= new EventHandler(this.OnCollapseAnimationStart);
                this.fadeOutAnimator.Dispose();
                this.fadeOutAnimator = null;
            }
            if (this.emptyStateText != null)
            {
                this.emptyStateText.Dispose();
                this.emptyStateText = null;
            }
            if (this.headerDivider != null)
            {
                this.headerDivider.Dispose();
                this.headerDivider = null;
            }
            if (this.filterPanel != null)
            {
                this.filterPanel.Dispose();
                this.filterPanel = null;
            }
            if (this.mapToggleButton != null)
            {
                this.mapToggleButton.Dispose();
                this.mapToggleButton = null;
            }
            if (this.floatingControls != null)
            {
                this.floatingControls.Dispose();
                this.floatingControls = null;
            }
            if (this.EmptyStateView != null)
            {
                this.EmptyStateView.Dispose();
                this.EmptyStateView = null;
            }
            if (this.bottomSheet != null)
            {
                this.bottomSheet.Dispose();
                this.bottomSheet = null;
            }
            if (this.providerListAdapter != null)
            {
                // UnwireEvents has usually removed this handler already; in C#, removing a
                // delegate that is not subscribed does nothing, so repeating it here is harmless.
                this.providerListAdapter.ShownChanged -= new EventHandler<bool>(this.SetMapInteractive);
               this.providerListAdapter.Dispose();
                this.providerListAdapter = null;
            }
            if (this.resultCountText != null)
            {
                this.resultCountText.Dispose();
                this.resultCountText = null;
            }
            if (this.ResultsList != null)
            {
               this.ResultsList.Dispose();
                this.ResultsList = null;
            }
            if (this.mapPanel != null)
            {
               this.mapPanel.Dispose();
                this.mapPanel = null;
            }
            if (this.clusterManager != null)
            {
                // Locks the same object that WireMapListeners locks while installing it as the
                // marker and info-window listener, so disposal waits for that installation to
                // finish. The field is nulled inside the lock.
                lock (this.clusterManager)
                {
                    this.clusterManager.Dispose();
                    this.clusterManager = null;
                }
            }
            if (this.transitionSet != null)
            {
                this.transitionSet.Cancel();
                this.transitionSet.Dispose();
                this.transitionSet = null;
            }
            if (this.searchAreaPolygons != null)
            {
                // Each polygon is disposed one by one; the list itself is not cleared, only
                // dropped.
                foreach (Android.Gms.Maps.Model.Polygon polygon in this.searchAreaPolygons)
                {
                    polygon.Dispose();
                }
                this.searchAreaPolygons = null;
            }
            if (this.MapFragment != null)
            {
                this.MapFragment.Dispose();
                this.MapFragment = null;
            }
            if (this.googleMap != null)
            {
                // Clearing the map-loaded callback before disposal removes the map's reference to
                // that callback.
                this.googleMap.SetOnMapLoadedCallback(null);
                this.googleMap.Dispose();
                this.googleMap = null;
            }
            if (this.MapOverlayView != null)
            {
                this.MapOverlayView.Dispose();
                this.MapOverlayView = null;
            }
            if (this.resultsAdapter != null)
            {
                this.resultsAdapter.Dispose();
                this.resultsAdapter = null;
            }
            if (this.suburbInput != null)
            {
                this.suburbInput.Dispose();
                this.suburbInput = null;
            }
            if (this.PendingCluster != null)
            {
                this.PendingCluster.Dispose();
                this.PendingCluster = null;
            }
            if (this.PendingItem != null)
            {
                this.PendingItem.Dispose();
                this.PendingItem = null;
            }
            if (this.PartnershipMarkerIcons != null)
            {
                // Each marker icon descriptor is disposed, then the dictionary is emptied but the
                // field is kept as an empty dictionary rather than set to null, unlike the other
                // fields here.
                foreach (KeyValuePair<PartnershipType, Android.Gms.Maps.Model.BitmapDescriptor> entry in this.PartnershipMarkerIcons)
                {
                    entry.Value.Dispose();
                }
                Dictionary<PartnershipType, Android.Gms.Maps.Model.BitmapDescriptor> bitmapDescriptors = this.PartnershipMarkerIcons;
                if (bitmapDescriptors != null)
                    bitmapDescriptors.Clear();
            }
            if (this.filterSpinner != null)
            {
                this.filterSpinner.Dispose();
                this.filterSpinner = null;
            }
            if (this.providerFilterValue != null)
            {
                this.providerFilterValue.Dispose();
                this.providerFilterValue = null;
            }
            if (this.windowInsets != null)
            {
                this.windowInsets.Dispose();
                this.windowInsets = null;
            }
            if (this.mapViewState != null)
            {
                this.mapViewState.Dispose();
                this.mapViewState = null;
            }
            if (this.clusterAlgorithm != null)
            {
               this.clusterAlgorithm.Dispose();
                this.clusterAlgorithm = null;
            }
            // When Activity is null or is not an AppCompatActivity, teardown ends here. Otherwise
            // the support action bar is cleared so the activity no longer holds the toolbar
            // disposed above.
            AndroidX.AppCompat.App.AppCompatActivity appCompatActivity1 = this.Activity as AndroidX.AppCompat.App.AppCompatActivity;
            if (appCompatActivity1 == null)
                return;
            appCompatActivity1.SetSupportActionBar(null);
        }

        /// <summary>
        /// The closure is filled before the guard, so it is built even when the method returns
        /// early. Nothing happens when there is no map or HasPendingSearch is false. Otherwise
        /// isCameraSet is set at once and ApplyAsync is queued on the main thread. The returned
        /// task is discarded, so the method returns before the camera moves, and any failure inside
        /// ApplyAsync is not seen here.
        /// </summary>
        private void ScheduleLocationRefresh(Position position, float zoomLevel, bool animate = false)
        {
            CameraMoveClosure refresh = new CameraMoveClosure();
            refresh.Position = position;
            refresh.ZoomLevel = zoomLevel;
            refresh.Animate = animate;
            refresh.Owner = this;
            if (this.googleMap == null || !this.HasPendingSearch)
                return;
            this.isCameraSet = true;
            MainThread.InvokeOnMainThreadAsync(new Func<Task>(refresh.ApplyAsync));
        }

        /// <summary>
        /// Start runs the loader on the calling thread until its first await that is not yet
        /// complete. The returned Task is the builder's own, so callers see the loader's completion
        /// or its exception.
        /// </summary>
        private Task LoadProvidersAsync()
        {
            MapLoader loader = default;
            loader.Builder = AsyncTaskMethodBuilder.Create();
            loader.Owner = this;
            loader.State = -1;
            loader.Builder.Start(ref loader);
            return loader.Builder.Task;
        }

        /// <summary>
        /// Returns an already completed false when there is no map or the position is null; the
        /// completion source is created only after that guard. Otherwise the result comes from
        /// CheckPositionInBounds setting completion on the main thread, so awaiting callers resume
        /// only after that runs.
        /// </summary>
        private Task<bool> TryMoveToPositionAsync(Position position)
        {
            PositionBoundsCheck boundsCheck = new PositionBoundsCheck();
            boundsCheck.owner = this;
            boundsCheck.position = position;
            if (this.googleMap == null || boundsCheck.position == null)
                return Task.FromResult<bool>(false);
            boundsCheck.completion = new TaskCompletionSource<bool>();
            MainThread.BeginInvokeOnMainThread(new Action(boundsCheck.CheckPositionInBounds));
            return boundsCheck.completion.Task;
        }

        /// <summary>
        /// Apart from the two spinners, which use null-conditional calls, every widget here and
        /// ViewModel with its ListResults must be non-null, because they are dereferenced directly.
        /// Calling this twice subscribes every handler twice, and each UnwireEvents call removes
        /// only one copy.
        /// </summary>
        private void WireEvents()
        {
            this.suburbInput.ItemClick += new EventHandler<Android.Widget.AdapterView.ItemClickEventArgs>(this.OnSuburbSelected);
            this.mapToggleButton.Click += new EventHandler(this.OnSearchRequested);
            this.suburbInput.Click += new EventHandler(this.OnPanelRefresh);
            this.collapsingToolbar.Click += new EventHandler(this.OnSnackBarDismissed);
            this.providerListAdapter.ShownChanged += new EventHandler<bool>(this.SetMapInteractive);
            this.emptyStateText.Click += new EventHandler(this.OnToggleClicked);
            this.toolbar.NavigationClick += new EventHandler<AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs>(this.OnNavigationClicked);
            this.suburbInput.EditorAction += new EventHandler<Android.Widget.TextView.EditorActionEventArgs>(this.OnSuburbEditorAction);
            ViewModel.FilterChanged += new EventHandler<SearchStateContainer>(this.OnViewModelStateChanged);
            ViewModel.SuburbChanged += new EventHandler<PracticeSelectedArgs>(this.OnPracticesChanged);
            ViewModel.ResultsChanged += new EventHandler<EventArgs>(this.OnViewModelRefreshed);
            ViewModel.SearchCleared += new EventHandler<EventArgs>(this.OnResultsChanged);
            ViewModel.PracticeSelected += new EventHandler<Practice>(this.OnPracticeSelected);
            ViewModel.ListResults.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnResultsCollectionChanged);
            // The fragment itself is the touch listener for both spinners.
            this.providerTypeSpinner?.SetOnTouchListener(this);
            this.positionSpinner?.SetOnTouchListener(this);
        }

        /// <summary>
        /// Mirrors WireEvents, but null-checks each widget so it can run after partial setup or
        /// during teardown. The view-model subscriptions are not guarded, so ViewModel and
        /// ListResults must still be non-null. Removal uses new delegate instances, which works
        /// because delegate equality compares target and method.
        /// </summary>
        private void UnwireEvents()
        {
            if (this.suburbInput != null)
            {
                this.suburbInput.ItemClick -= new EventHandler<Android.Widget.AdapterView.ItemClickEventArgs>(this.OnSuburbSelected);
                this.suburbInput.Click -= new EventHandler(this.OnPanelRefresh);
            }
            if (this.mapToggleButton != null)
                this.mapToggleButton.Click -= new EventHandler(this.OnSearchRequested);
            if (this.collapsingToolbar != null)
                this.collapsingToolbar.Click -= new EventHandler(this.OnSnackBarDismissed);
            if (this.providerListAdapter != null)
                this.providerListAdapter.ShownChanged -= new EventHandler<bool>(this.SetMapInteractive);
            if (this.emptyStateText != null)
                this.emptyStateText.Click -= new EventHandler(this.OnToggleClicked);
            ViewModel.FilterChanged -= new EventHandler<SearchStateContainer>(this.OnViewModelStateChanged);
            ViewModel.SuburbChanged -= new EventHandler<PracticeSelectedArgs>(this.OnPracticesChanged);
            ViewModel.ResultsChanged -= new EventHandler<EventArgs>(this.OnViewModelRefreshed);
            ViewModel.SearchCleared -= new EventHandler<EventArgs>(this.OnResultsChanged);
            ViewModel.PracticeSelected -= new EventHandler<Practice>(this.OnPracticeSelected);
            ViewModel.ListResults.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.OnResultsCollectionChanged);
            if (this.suburbInput != null)
                this.suburbInput.EditorAction -= new EventHandler<Android.Widget.TextView.EditorActionEventArgs>(this.OnSuburbEditorAction);
            this.providerTypeSpinner?.SetOnTouchListener(null);
            this.positionSpinner?.SetOnTouchListener(null);
            if (this.toolbar != null)
                this.toolbar.NavigationClick -= new EventHandler<AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs>(this.OnNavigationClicked);
            // Reading ViewTreeObserver on a view whose native peer is already disposed can throw
            // ObjectDisposedException, which is swallowed so teardown goes on. GlobalLayout is
            // removed here even though WireEvents does not add it.
            try
            {
                View contentRoot = this.contentRoot;
                // Checks both the contentRoot field and its observer before unsubscribing.
                if ((contentRoot != null ? contentRoot.ViewTreeObserver : null) != null)
                    this.contentRoot.ViewTreeObserver.GlobalLayout -= new EventHandler(this.OnGlobalLayout);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Does nothing without a map, when HasPendingSearch is false, or when isLoading is already
        /// set. isLoading is set before subscribing, so a second call cannot attach duplicate
        /// handlers, and this method never resets it. If clusterManager is null, the camera and
        /// click handlers are attached but the marker and info-window listeners are not, and later
        /// calls will not retry because isLoading stays true.
        /// </summary>
        private void WireMapListeners()
        {
            if (this.googleMap == null || !this.HasPendingSearch || this.isLoading)
                return;
            this.isLoading = true;
            this.googleMap.MapClick += new EventHandler<Android.Gms.Maps.GoogleMap.MapClickEventArgs>(this.OnMapClick);
            this.googleMap.CameraChange += new EventHandler<Android.Gms.Maps.GoogleMap.CameraChangeEventArgs>(this.OnCameraChanged);
            this.googleMap.CameraMoveStarted += new EventHandler<Android.Gms.Maps.GoogleMap.CameraMoveStartedEventArgs>(this.HandleCameraMoveStarted);
            if (this.clusterManager == null)
                return;
            // Holds the lock that ReleaseAndroidReferences takes before disposing clusterManager,
            // so the manager is not disposed while it is being registered with the map.
            lock (this.clusterManager)
            {
                this.googleMap.SetOnInfoWindowClickListener(this.clusterManager);
                this.googleMap.SetOnMarkerClickListener(this.clusterManager);
            }
        }
    }
}
