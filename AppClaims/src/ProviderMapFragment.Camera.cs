/*
 * Reacts to map camera movements and runs the follow-up work. A camera change either replays a
 * pending cluster or item selection, or else records the zoom, debounces a refresh and loads
 * providers before searching nearby. The debounce keeps one CancellationTokenSource in a field, so
 * each new move cancels the previous 200 ms wait and only the latest move schedules a refresh. Map
 * setup waits on the map-ready task source, then posts configuration to the main thread. The
 * nested classes hold captured state for callbacks that update the bottom sheet, result list,
 * markers, camera and search-area polygons.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.GarvaRel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using Google.Android.Material.BottomSheet;
using GoogleMapsUtils.Android.Clustering;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// Find Provider Map Fragment.
    /// </summary>
    public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>, GoogleMap.IOnMapLoadedCallback,
        IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Declared async void because it is an event handler; an exception escaping it has no
        /// caller to observe it.
        /// </summary>
        [SuppressMessage("Warning", "VSTHRD100:Avoid async void methods", Justification = "Map event specific")]
        private async void OnCameraChanged(object? sender, GoogleMap.CameraChangeEventArgs e)
        {
            // While isCameraSet is true, camera changes are ignored entirely, so pending
            // selections and the flags below stay untouched.
            if (isCameraSet)
            {
                return;
            }

            // A camera move that does not follow a resume resets the map and calls
            // ClearPendingSelection before the pending checks below run.
            if (!isResumed)
            {
                ResetMap();
                ClearPendingSelection();
            }

            // A pending cluster takes priority over a pending item. The camera position triggers a
            // fresh load and nearby search only when neither is set.
            if (PendingCluster is not null)
            {
                OnClusterClick2(PendingCluster);
            }
            else if (PendingItem is not null)
            {
                OnClusterItemClick2(PendingItem);
            }
            else
            {
                // Awaited so the zoom is stored and providers are loaded before
                // SearchNearbyProviders runs.
                await MoveCameraAsync(e.Position);
                SearchNearbyProviders();
            }

            // Both flags are cleared after every handled change, so the next move takes the reset
            // path above unless something sets isResumed again.
            isResumed = false;
            isLayoutReady = false;

            // The search boundary fades only when there is no search term.
            if (string.IsNullOrEmpty(ViewModel.SearchTerm))
            {
                FadeOutBoundary();
            }
        }

        private async Task MoveCameraAsync(CameraPosition cameraPosition)
        {
            // Repeats the handler's guard, so direct callers also skip the zoom update and loading
            // while the camera is set.
            if (isCameraSet)
            {
                return;
            }

            ViewModel.ZoomLevel = cameraPosition.Zoom;

            await RefreshAsync();
            await LoadProvidersAsync();
        }

        private async Task RefreshAsync()
        {
            // Cancelling the previous source ends an earlier pending delay, and its
            // OperationCanceledException is swallowed below. For two moves 100 ms apart, the first
            // wait is cancelled and only the second calls ScheduleRefresh, 200 ms after it
            // started.
            locationCancellation?.Cancel();

            locationCancellation = new CancellationTokenSource();
            var token = locationCancellation.Token;

            try
            {
                await Task.Delay(200, token);
                // Catches a cancellation requested after the delay finished but before this
                // continuation ran.
                token.ThrowIfCancellationRequested();

                ScheduleRefresh();
            }
            catch (OperationCanceledException)
            {
                // No need to handle OperationCanceledException
            }
        }

        private async Task InitializeMapAsync()
        {
            // The pending-search flag is cleared before waiting on the map, not after.
            HasPendingSearch = false;

            googleMap = await mapReadySource.Task;

            if (googleMap is not null)
            {
                // ConfigureMap is posted to the main thread rather than run inline. A null map
                // skips configuration.
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(ConfigureMap);
            }
        }

        private sealed partial class CountLabelUpdater
        {
            /// <summary>
            /// Collapses the sheet, scrolls results to the top, and shows the label and divider
            /// only when Count &gt; 0. Count 1 uses the singular string. Count 5 formats the plural
            /// string with 5. Count 0 hides both views but still sets the text.
            /// </summary>
            internal void ApplyCountLabel()
            {
                Owner.HideKeyboard();

                // The sheet is collapsed only when its layout params carry a BottomSheetBehavior;
                // otherwise the state is left as is.
                if (Owner.bottomSheet?.LayoutParameters is CoordinatorLayout.LayoutParams layoutParams
                    && layoutParams.Behavior is BottomSheetBehavior behavior)
                {
                    behavior.State = BottomSheetBehavior.StateCollapsed;
                }

                Owner.ResultsList.ScrollToPosition(0);
                Owner.emptyStateText.Visibility = Owner.headerDivider.Visibility = Count > 0 ? ViewStates.Visible : ViewStates.Gone;

                var format = Owner.GetString(Resource.String.provider_results_count);
                Owner.emptyStateText.Text = Count == 1
                    ? Owner.GetString(Resource.String.provider_results_count_single)
                    : string.Format(CultureInfo.CurrentCulture, format, Count);
            }
        }

        private sealed class FilterClosure
        {
            public ProviderMapFragment Owner = null!;
            public bool IsVisible;

            /// <summary>
            /// Mirrors ApplyCountLabel but expands the sheet and takes visibility from IsVisible.
            /// It also tolerates a null ResultsList.
            /// </summary>
            internal void ApplySheetAndAnalytics()
            {
                Owner.HideKeyboard();

                if (Owner.bottomSheet?.LayoutParameters is CoordinatorLayout.LayoutParams layoutParams
                    && layoutParams.Behavior is BottomSheetBehavior behavior)
                {
                    behavior.State = BottomSheetBehavior.StateExpanded;
                }

                Owner.ResultsList?.ScrollToPosition(0);
                Owner.emptyStateText.Visibility = Owner.headerDivider.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;

                // The analytics event is logged only when a non-default provider category is
                // selected.
                if (Owner.ViewModel.ProviderCategory != default)
                {
                    Owner.ViewModel.LogAnalyticsEventCommand.Execute(StringTable.Text165);
                }
            }
        }

        private sealed class ClusterItemClosure
        {
            public ProviderMapFragment Owner = null!;
            public ProviderClusterItem? ClusterItem;

            internal void AddPracticeToResults()
            {
                // Locking ListResults keeps this rebuild from interleaving with other code that
                // locks the same list. A null item returns without rebuilding.
                lock (Owner.ViewModel.ListResults)
                {
                    if (ClusterItem is null)
                    {
                        return;
                    }

                    Owner.ViewModel.RebuildPracticeMarkers(new[] { ClusterItem.Practice });
                }
            }
        }

        private sealed class ClusterClosure
        {
            public ProviderMapFragment Owner = null!;
            public ICluster Cluster = null!;

            internal void LoadClusterPractices()
            {
                lock (Owner.ViewModel.ListResults)
                {
                    // The query is deferred, so Cluster.Items is enumerated when the main-thread
                    // callback runs, after this lock is released.
                    var practices = Cluster.Items.OfType<ProviderClusterItem>().Select(p => p.Practice);

                    MainThread.BeginInvokeOnMainThread(() => Owner.ViewModel.RebuildPracticeMarkers(practices));
                }
            }
        }

        private sealed class CameraClosure
        {
            public ProviderMapFragment Owner = null!;
            public Position Position = default!;
            public int Zoom;

            internal void EnableMyLocation()
            {
                // The my-location layer is on only when IsLocatedInAustralia is true, and the
                // button follows the layer.
                Owner.googleMap.MyLocationEnabled = Owner.ViewModel.IsLocatedInAustralia;
                Owner.googleMap.UiSettings.MyLocationButtonEnabled = Owner.googleMap.MyLocationEnabled;
            }

            internal void MoveCameraToPosition()
            {
                Owner.googleMap.MyLocationEnabled = Owner.ViewModel.IsLocatedInAustralia;
                Owner.googleMap.UiSettings.MyLocationButtonEnabled = Owner.googleMap.MyLocationEnabled;
                // Keeps the current tilt and bearing, replaces the target and zoom, and moves
                // instantly without animation.
                var cameraUpdate = CameraUpdateFactory.NewCameraPosition(new CameraPosition(new LatLng(Position.Latitude, Position.Longitude), Zoom, Owner.googleMap.CameraPosition.Tilt, Owner.googleMap.CameraPosition.Bearing));
                Owner.googleMap.MoveCamera(cameraUpdate);
            }
        }

        private sealed class PracticeCameraFocuser
        {
            public ProviderMapFragment Owner = null!;
            public Practice Practice = null!;

            internal void FocusPractice()
            {
                // Any running animation is stopped so the new camera animation does not compete
                // with it.
                Owner.googleMap?.StopAnimation();

                LatLngBounds? currentVisibleRegion = Owner.googleMap?.Projection.VisibleRegion.LatLngBounds;

                if (currentVisibleRegion is not null && currentVisibleRegion.Contains(Practice.Location.ToLatLng()))
                {
                    // Zoom is at least 20: a current zoom of 22 stays 22, while 14 becomes 20. The
                    // animation lasts 1500 ms.
                    var cardPollingCameraUpdate = CameraUpdateFactory.NewLatLngZoom(Practice.Location.ToLatLng(), Owner.googleMap!.CameraPosition.Zoom > 20 ? Owner.googleMap.CameraPosition.Zoom : 20);
                    Owner.googleMap?.AnimateCamera(cardPollingCameraUpdate, 1500, null);
                }
                else
                {
                    CameraUpdate cardPollingCameraUpdate;
                    var builder = new LatLngBounds.Builder();

                    // If the user's location is on screen, the view is fitted to the practice and
                    // the user with 100 px padding. Otherwise the current corners FarLeft and
                    // NearRight are included, widening the view just enough to take in the
                    // practice.
                    if (Owner.ViewModel.CurrentLocation != null && currentVisibleRegion is not null && currentVisibleRegion.Contains(Owner.ViewModel.CurrentLocation.ToLatLng()))
                    {
                        builder.Include(Practice.Location.ToLatLng());
                        builder.Include(Owner.ViewModel.CurrentLocation.ToLatLng());
                        cardPollingCameraUpdate = CameraUpdateFactory.NewLatLngBounds(builder.Build(), 100);
                    }
                    else
                    {
                        builder.Include(Practice.Location.ToLatLng());
                        builder.Include(Owner.googleMap!.Projection.VisibleRegion.FarLeft);
                        builder.Include(Owner.googleMap.Projection.VisibleRegion.NearRight);

                        cardPollingCameraUpdate = CameraUpdateFactory.NewLatLngBounds(builder.Build(), 100);
                    }

                    Owner.googleMap?.AnimateCamera(cardPollingCameraUpdate, 1500, null);
                }
            }
        }

        /// <summary>
        /// Shared by polygon callbacks for the stroke colour and owning fragment.
        /// </summary>
        private sealed class PolygonAnimationContext
        {
            public Color StrokeColor;
            public ProviderMapFragment Owner = null!;
        }

        private sealed class PolygonAnimationState
        {
            public Polygon Polygon = null!;
            public PolygonAnimationContext Context = null!;

            internal void StylePolygon()
            {
                // The Color is cast to an ARGB int for the stroke, and the polygon is recorded in
                // the owner's searchAreaPolygons.
                Polygon.StrokeColor = (int)Context.StrokeColor;
                Context.Owner.searchAreaPolygons.Add(Polygon);
            }
        }
    }
}
