/*
 * Tears down the provider map fragment's Android-side state and wires or unwires its event
 * handlers. ReleaseAndroidReferences first calls the base teardown, then removes listeners, then
 * disposes each held view, animator, adapter and map object and sets its field to null. Because
 * UnhookListEvents checks those same fields for null, it has to run before they are cleared. The
 * hook methods attach handlers to the view model, the views and the map; HookMapEvents uses
 * IsMapInitialised so map handlers are attached at most once. Camera moves and bounds checks are
 * queued onto the main thread.
 */
using System;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Views;
using AndroidX.AppCompat.App;
using GoogleMapsUtils.Android.Clustering;
using Microsoft.Maui.ApplicationModel;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, GoogleMap.IOnMapLoadedCallback,
        IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener,
        View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Each block disposes a field and then nulls it, so a repeated call passes through the
        /// null checks without touching a disposed object.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // Listeners come off before any field is cleared, because UnhookListEvents only
            // unhooks views whose fields are still non-null; clearing first would leave those
            // handlers attached.
            DetachMapListeners();
            UnhookListEvents();

            if (CollapsingToolbar is not null)
            {
                CollapsingToolbar.Dispose();
                CollapsingToolbar = null;
            }

            if (AppBar is not null)
            {
                AppBar.Dispose();
                AppBar = null;
            }

            if (NavigationToolbar is not null)
            {
                NavigationToolbar.Dispose();
                NavigationToolbar = null;
            }

            if (FilterDivider is not null)
            {
                FilterDivider.Dispose();
                FilterDivider = null;
            }

            if (ProviderTypeChoices is not null)
            {
                // The selection handler, data and context are cleared before Dispose so the
                // adapter no longer refers back to the fragment's handler or data.
                ProviderTypeChoices.ItemSelected = null;
                ProviderTypeChoices.DataSource = null;
                ProviderTypeChoices.Context = null;
                SortSpinner.Adapter = null;
                ProviderTypeChoices.Dispose();
                ProviderTypeChoices = null;
            }

            if (SortSpinner != null)
            {
                SortSpinner.Adapter = null;
                SortSpinner.SetOnTouchListener(null);
                SortSpinner.Dispose();
                SortSpinner = null;
            }

            if (SearchSuggestions is not null)
            {
                SearchSuggestions.ItemSelected = null;
                SearchSuggestions.DataSource = null;
                SearchSuggestions.Context = null;
                ProviderTypeSpinner.Adapter = null;
                SearchSuggestions.Dispose();
                SearchSuggestions = null;
            }

            if (ProviderTypeSpinner is not null)
            {
                ProviderTypeSpinner.Adapter = null;
                ProviderTypeSpinner.SetOnTouchListener(null);
                ProviderTypeSpinner.Dispose();
                ProviderTypeSpinner = null;
            }

            if (placeholderView is not null)
            {
                placeholderView.Dispose();
                placeholderView = null;
            }

            if (ResultsTitle is not null)
            {
                ResultsTitle.Dispose();
                ResultsTitle = null;
            }

            if (ContentRoot is not null)
            {
                ContentRoot.Dispose();
                ContentRoot = null;
            }

            // The Update handler is removed and the animation cancelled before Dispose, so a
            // running animation cannot call back into a fragment that is tearing down.
            if (SheetAnimator is not null)
            {
                SheetAnimator.Update -= OnSheetAnimatorUpdate;
                SheetAnimator.Cancel();
                SheetAnimator.Dispose();
                SheetAnimator = null;
            }

            if (FadeAnimator is not null)
            {
                FadeAnimator.Update -= OnSheetAnimatorUpdate;
                FadeAnimator.Cancel();
                FadeAnimator.Dispose();
                FadeAnimator = null;
            }

            // Cancelling first stops the animation before its start handler is removed and the
            // animator is disposed.
            if (ExpandAnimator is not null)
            {
                ExpandAnimator.Cancel();
                ExpandAnimator.AnimationStart -= OnShowAnimationStarted;
                ExpandAnimator.Dispose();
                ExpandAnimator = null;
            }

            if (CollapseAnimator is not null)
            {
                CollapseAnimator.Cancel();
                CollapseAnimator.AnimationStart -= OnHideAnimationStarted;
                CollapseAnimator.Dispose();
                CollapseAnimator = null;
            }

            if (StatusText is not null)
            {
                StatusText.Dispose();
                StatusText = null;
            }

            if (ClearSearchView is not null)
            {
                ClearSearchView.Dispose();
                ClearSearchView = null;
            }

            if (HeaderPanel is not null)
            {
                HeaderPanel.Dispose();
                HeaderPanel = null;
            }

            if (SearchAreaButton is not null)
            {
                SearchAreaButton.Dispose();
                SearchAreaButton = null;
            }

            if (ExpandHandle is not null)
            {
                ExpandHandle.Dispose();
                ExpandHandle = null;
            }

            if (CurrentLocationView is not null)
            {
                CurrentLocationView.Dispose();
                CurrentLocationView = null;
            }

            if (BottomSheetView is not null)
            {
                BottomSheetView.Dispose();
                BottomSheetView = null;
            }

            // The ExpandedChanged handler is removed here as well as in UnhookListEvents; removing
            // a handler that is not subscribed does nothing in C#.
            if (MarkerIcons is not null)
            {
                MarkerIcons.ExpandedChanged -= OnLoadingStateChanged;
                MarkerIcons.Dispose();
                MarkerIcons = null;
            }

            if (ResultsCountText is not null)
            {
                ResultsCountText.Dispose();
                ResultsCountText = null;
            }

            if (ResultsList is not null)
            {
                ResultsList.Dispose();
                ResultsList = null;
            }

            if (MapContainer is not null)
            {
                MapContainer.Dispose();
                MapContainer = null;
            }

            // Locks on the same object that HookMapEvents locks while registering the cluster
            // manager as a map listener, so disposal cannot interleave with that registration.
            if (clusterManager is not null)
            {
                lock (clusterManager)
                {
                    clusterManager.Dispose();
                    clusterManager = null;
                }
            }

            if (SheetAnimatorSet is not null)
            {
                SheetAnimatorSet.Cancel();
                SheetAnimatorSet.Dispose();
                SheetAnimatorSet = null;
            }

            // The polygon collection may contain null entries, which are skipped; the collection
            // itself is released by nulling the field.
            if (SuburbPolygons != null)
            {
                foreach (var item in SuburbPolygons)
                {
                    if (item == null)
                        continue;

                    item.Dispose();
                }

                SuburbPolygons = null;
            }

            if (MapFragment != null)
            {
                MapFragment.Dispose();
                MapFragment = null;
            }

            if (Map != null)
            {
                // The load callback is cleared before the map is disposed so the map no longer
                // calls back into this fragment.
                Map.SetOnMapLoadedCallback(null);
                Map.Dispose();
                Map = null;
            }

            if (MapBackgroundView != null)
            {
                MapBackgroundView.Dispose();
                MapBackgroundView = null;
            }

            if (SuburbAdapter != null)
            {
                SuburbAdapter.Dispose();
                SuburbAdapter = null;
            }

            if (SearchInput != null)
            {
                SearchInput.Dispose();
                SearchInput = null;
            }

            if (SelectedCluster != null)
            {
                SelectedCluster.Dispose();
                SelectedCluster = null;
            }

            if (SelectedClusterItem != null)
            {
                SelectedClusterItem.Dispose();
                SelectedClusterItem = null;
            }

            // Each icon value is disposed, then the dictionary is emptied but the field keeps the
            // same instance.
            if (PartnershipIcons != null)
            {
                foreach (var item in PartnershipIcons)
                {
                    item.Value.Dispose();
                }

                PartnershipIcons?.Clear();
            }

            if (ProviderFilterSpinner != null)
            {
                ProviderFilterSpinner.Dispose();
                ProviderFilterSpinner = null;
            }

            if (ProviderFilterChoices != null)
            {
                ProviderFilterChoices.Dispose();
                ProviderFilterChoices = null;
            }

            if (WindowInsets != null)
            {
                WindowInsets.Dispose();
                WindowInsets = null;
            }

            if (MapState != null)
            {
                MapState.Dispose();
                MapState = null;
            }

            if (ClusterAlgorithm != null)
            {
                ClusterAlgorithm.Dispose();
                ClusterAlgorithm = null;
            }

            // Resetting the support action bar only happens when the host is an AppCompatActivity,
            // and it stops the activity from holding the toolbar disposed above.
            var baseActivity = Activity as AppCompatActivity;
            if (baseActivity != null)
            {
                baseActivity.SetSupportActionBar(null);
            }
        }

        /// <summary>
        /// Returns without effect when there is no map or no location permission. Otherwise it sets
        /// IsSearchPending and queues the camera move on the main thread without awaiting it, so
        /// the method returns before the camera moves. For example, UpdateLocation(pos, 14f) moves
        /// to pos at zoom 14 with Animate false.
        /// </summary>
        private void UpdateLocation(Position position, float zoom, bool animate = false)
        {
            // The context captures this fragment as Owner so the queued MoveCameraAsync can reach
            // the map after this method has returned.
            var context = new MoveCameraContext
            {
                Position = position,
                Zoom = zoom,
                Animate = animate,
                Owner = this
            };

            if (Map is null || !IsLocationGranted)
                return;

            IsSearchPending = true;
            MainThread.InvokeOnMainThreadAsync(context.MoveCameraAsync);
        }

        /// <summary>
        /// Completes immediately with false when the map or the position is null. Otherwise it
        /// returns a task that completes only when CheckPositionInBounds, running on the main
        /// thread, sets the result.
        /// </summary>
        private Task<bool> CheckLocationAsync(Position position)
        {
            var closure = new LocationCheckClosure
            {
                Owner = this,
                Position = position
            };

            if (Map is null || closure.Position is null)
                return Task.FromResult(false);

            // The completion source is created only after the guard passes, so the early-return
            // path never allocates one.
            closure.Result = new TaskCompletionSource<bool>();
            MainThread.BeginInvokeOnMainThread(closure.CheckPositionInBounds);
            return closure.Result.Task;
        }

        /// <summary>
        /// Reads SearchInput, SearchAreaButton, CollapsingToolbar, MarkerIcons, StatusText,
        /// NavigationToolbar and ViewModel without null checks, so it must run after those are
        /// assigned. Each call adds one more subscription per handler, and one UnhookListEvents
        /// call removes one.
        /// </summary>
        private void HookViewEvents()
        {
            SearchInput.ItemClick += OnSuburbItemClicked;
            SearchAreaButton.Click += OnResultsRefreshed;
            SearchInput.Click += OnSheetToggleClicked;
            CollapsingToolbar.Click += OnMessageRequested;
            MarkerIcons.ExpandedChanged += OnLoadingStateChanged;
            StatusText.Click += OnFilterClicked;
            NavigationToolbar.NavigationClick += OnNavigationClicked;
            SearchInput.EditorAction += OnSuburbSearchAction;
            ViewModel.SuburbChanged += OnSheetStateChanged;
            ViewModel.MapRequested += OnProvidersAdded;
            ViewModel.ResultsCleared += OnClusterRefreshRequested;
            ViewModel.FiltersChanged += OnSuburbDataChanged;
            ViewModel.PracticeSelected += OnPracticeLocated;
            // Subscribes to the list collection itself, so replacing ListResults with a new
            // instance would leave this handler on the old collection.
            ViewModel.ListResults.CollectionChanged += OnResultsCollectionChanged;
            // The fragment itself is the touch listener for both spinners; the null-conditional
            // calls skip a spinner that is absent.
            SortSpinner?.SetOnTouchListener(this);
            ProviderTypeSpinner?.SetOnTouchListener(this);
        }

        /// <summary>
        /// View fields are null-checked because this runs during teardown, when some views may
        /// never have been assigned. ViewModel and its ListResults are accessed directly and must
        /// be non-null.
        /// </summary>
        private void UnhookListEvents()
        {
            if (SearchInput is not null)
            {
                SearchInput.ItemClick -= OnSuburbItemClicked;
                SearchInput.Click -= OnSheetToggleClicked;
                SearchInput.EditorAction -= OnSuburbSearchAction;
            }

            if (SearchAreaButton is not null)
            {
                SearchAreaButton.Click -= OnResultsRefreshed;
            }

            if (CollapsingToolbar is not null)
            {
                CollapsingToolbar.Click -= OnMessageRequested;
            }

            if (MarkerIcons is not null)
            {
                MarkerIcons.ExpandedChanged -= OnLoadingStateChanged;
            }

            if (StatusText is not null)
            {
                StatusText.Click -= OnFilterClicked;
            }

            ViewModel.SuburbChanged -= OnSheetStateChanged;
            ViewModel.MapRequested -= OnProvidersAdded;
            ViewModel.ResultsCleared -= OnClusterRefreshRequested;
            ViewModel.FiltersChanged -= OnSuburbDataChanged;
            ViewModel.PracticeSelected -= OnPracticeLocated;
            ViewModel.ListResults.CollectionChanged -= OnResultsCollectionChanged;
            SortSpinner?.SetOnTouchListener(null);
            ProviderTypeSpinner?.SetOnTouchListener(null);
            if (NavigationToolbar is not null)
            {
                NavigationToolbar.NavigationClick -= OnNavigationClicked;
            }

            // The GlobalLayout handler is removed here even though HookViewEvents does not add it.
            // The catch lets teardown continue when ContentRoot's underlying Android object has
            // already been disposed and throws ObjectDisposedException.
            try
            {
                if (ContentRoot?.ViewTreeObserver is not null)
                {
                    ContentRoot.ViewTreeObserver.GlobalLayout -= OnRootLayoutChanged;
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Does nothing without a map or location permission, and in that case it leaves
        /// IsMapInitialised false so a later call can still attach the handlers. Once the flag is
        /// set, further calls return at once, which prevents duplicate map subscriptions.
        /// </summary>
        private void HookMapEvents()
        {
            if (Map is null || !IsLocationGranted || IsMapInitialised)
                return;

            IsMapInitialised = true;
            Map.MapClick += OnMapClick;
            Map.CameraChange += OnCameraChanged;
            Map.CameraMoveStarted += OnCameraMoveStarted;

            // With no cluster manager, the map handlers are still attached, but marker and
            // info-window clicks are not routed to it.
            if (clusterManager is not null)
            {
                lock (clusterManager)
                {
                    // Registering the cluster manager as the marker and info-window click listener
                    // routes those map clicks through it.
                    Map.SetOnInfoWindowClickListener(clusterManager);
                    Map.SetOnMarkerClickListener(clusterManager);
                }
            }
        }
    }
}
