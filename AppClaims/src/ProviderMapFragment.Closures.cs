/*
 * Nested helper objects for the provider map fragment, each holding the values one callback needs
 * and a method that works on the Google map and the view model. Camera and bounds helpers move or
 * animate the camera and then update fragment state. Visible-region helpers read the map
 * projection and complete a TaskCompletionSource, so the awaiting code gets the bounds or a yes/no
 * answer. The search helper awaits those bounds, gathers distinct practices from the clusters
 * inside them and hands them to the view model, stopping early on cancellation or when BusyState
 * is 1. The category helpers reset the map, hide the keyboard and rebuild or reselect the
 * spinners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using GoogleMapsUtils.Android.Clustering;
using CameraPosition = Android.Gms.Maps.Model.CameraPosition;
using LatLng = Android.Gms.Maps.Model.LatLng;

namespace App.Claims
{
    public partial class ProviderMapFragment : BaseFragment<FindProviderViewModel>,
        GoogleMap.IOnMapLoadedCallback,
        IOnMapReadyCallback,
        ClusterManager.IOnClusterItemClickListener,
        ClusterManager.IOnClusterClickListener,
        View.IOnTouchListener,
        IBackPressHandler
    {
        private sealed partial class CameraMoveClosure
        {
            /// <summary>
            /// Builds a camera position from Position and ZoomLevel and applies it. It then awaits
            /// the owner's MoveCameraAsync, and only after that shows the pending cluster and
            /// clears isCameraSet.
            /// </summary>
            internal async Task ApplyAsync()
            {
                var cameraPosition = CameraPosition.FromLatLngZoom(PositionExtensions.ToLatLng(Position), ZoomLevel);
                var cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

                // The null-conditional calls skip moving the map when googleMap is null, but
                // MoveCameraAsync is still awaited with the same position.
                if (Animate)
                {
                    Owner.googleMap?.AnimateCamera(cameraUpdate);
                }
                else
                {
                    Owner.googleMap?.MoveCamera(cameraUpdate);
                }

                await Owner.MoveCameraAsync(cameraPosition);

                Owner.ShowPendingCluster();
                Owner.isCameraSet = false;
            }
        }

        /// <summary>
        /// Pairs the owner with a TaskCompletionSource&lt;int&gt; that ViewModelBoundsUpdate
        /// completes once the view model bounds are written.
        /// </summary>
        private sealed class VisibleRegionClosure
        {
            public ProviderMapFragment owner;
            public TaskCompletionSource<int> completion;

            /// <summary>
            /// VisibleRegion is read here on the calling thread, because the object initializer
            /// runs before Task.Run. Only the view model writes run on the thread pool. A null
            /// googleMap throws here, and the completion is then never set.
            /// </summary>
            internal void RunVisibleRegionUpdate()
            {
                Task.Run(new ViewModelBoundsUpdate
                {
                    parent = this,
                    region = owner.googleMap.Projection.VisibleRegion
                }.UpdateViewModelBounds);
            }
        }

        private sealed class ViewModelBoundsUpdate
        {
            public VisibleRegion region;
            public VisibleRegionClosure parent;

            internal void UpdateViewModelBounds()
            {
                // The finally block completes the task even when region is null or a property
                // setter throws, so awaiters do not wait forever. SetResult, unlike TrySetResult,
                // throws if the task is already completed.
                try
                {
                    if (region == null)
                    {
                        return;
                    }

                    // FarLeft and NearRight are the opposite corners of the visible area, used
                    // here as the top-left and bottom-right.
                    parent.owner.ViewModel.TopLeftPosition = LatLngExtensions.ToPosition(region.FarLeft);
                    parent.owner.ViewModel.BottomRightPosition = LatLngExtensions.ToPosition(region.NearRight);
                }
                finally
                {
                    parent.completion.SetResult(0);
                }
            }
        }

        private sealed class PositionBoundsCheck
        {
            public ProviderMapFragment owner;
            public TaskCompletionSource<bool> completion;
            public Position position;

            internal void CheckPositionInBounds()
            {
                var bounds = owner.googleMap?.Projection.VisibleRegion.LatLngBounds;
                // Gives false when there is no map. TrySetResult makes any later completion a
                // no-op.
                completion.TrySetResult(bounds != null && bounds.Contains(PositionExtensions.ToLatLng(position)));
            }
        }

        private sealed class CategoryClosure
        {
            public ProviderCategory category;
            public ProviderMapFragment owner;

            internal void ReloadProviderTypes()
            {
                var selectedPosition = 0;

                // The default category means none is chosen. ProviderType is cleared,
                // selectedPosition stays 0 and no map update is requested.
                if (category == default(ProviderCategory))
                {
                    owner.ViewModel.ProviderType = ProviderType.Empty;
                }
                else
                {
                    // For members who are not OSHC members, Hospital clears ProviderType and the
                    // category's index in ProviderCategories becomes the selection. OSHC members
                    // keep position 0.
                    if (!owner.ViewModel.IsOshcMember)
                    {
                        if (category == ProviderCategory.Hospital)
                        {
                            owner.ViewModel.ProviderType = ProviderType.Empty;
                        }

                        selectedPosition = owner.ViewModel.ProviderCategories.IndexOf(category);
                    }

                    // UpdateMapCommand runs only when no cluster is waiting to be shown.
                    if (owner.PendingCluster == null)
                    {
                        owner.ViewModel.UpdateMapCommand.Execute(null);
                    }
                }

                owner.ResetMap();
                owner.HideKeyboard();

                // The adapter is detached before the old binding is disposed, so the spinner never
                // holds a disposed adapter.
                owner.providerTypeSpinner.Adapter = null;
                owner.providerTypeValue?.Dispose();
                owner.providerTypeValue = BindingExtensions.BindItemsObservable<ProviderType>(
                    owner.ViewModel.ProviderTypes,
                    owner.GetProviderTypeRowView,
                    owner.GetProviderTypeView);

                owner.providerTypeSpinner.Adapter = owner.providerTypeValue;
                // The index computed above goes to positionSpinner, not providerTypeSpinner.
                owner.positionSpinner.SetSelection(selectedPosition);
            }
        }

        private sealed class CategoryTypeClosure
        {
            public ProviderMapFragment owner;
            public ProviderCategory category;
            public ProviderType selectedType;

            internal void SelectProviderType()
            {
                owner.ResetMap();
                owner.HideKeyboard();

                // The map reset and keyboard hide above always run. The type selection below is
                // skipped for OSHC members, Hospital and no category.
                if (owner.ViewModel.IsOshcMember)
                {
                    return;
                }

                if (category == ProviderCategory.Hospital || category == default(ProviderCategory))
                {
                    return;
                }

                // Selects the index of selectedType in ProviderTypes, or 0 when no type is chosen.
                owner.providerTypeSpinner.SetSelection(
                    selectedType != default(ProviderType) ? owner.ViewModel.ProviderTypes.IndexOf(selectedType) : 0);
            }
        }

        private sealed class LocationLayerUpdate
        {
            public SearchStateContainer permissionState;
            public ProviderMapFragment owner;

            internal void ApplyMyLocationState()
            {
                // The default permission state starts the suburb input icon animation. Any other
                // state hides the icon transition.
                if (permissionState.State == default)
                {
                    DatePickerBinding.StartIconAnimation(owner.suburbInput, owner.Activity);
                    return;
                }

                DatePickerBinding.HideIconTransition(owner.suburbInput, owner.Activity);
            }
        }

        private sealed class AnimateToBounds
        {
            public LatLngBounds bounds;
            public int padding;
            public ProviderMapFragment owner;

            internal void RunBoundsAnimation()
            {
                var cameraUpdate = CameraUpdateFactory.NewLatLngBounds(bounds, padding);
                owner.googleMap.AnimateCamera(cameraUpdate);
                // The pending refresh is marked right after the animation starts, not when it
                // finishes.
                owner.IsRefreshPending = true;
            }
        }

        private sealed class SearchClosure
        {
            public ProviderMapFragment owner;
            public TaskCompletionSource<LatLngBounds> completion;

            /// <summary>
            /// Bounds are built from the NearLeft and FarRight corners, and completion is set with
            /// TrySetResult, so repeat calls do nothing.
            /// </summary>
            internal void ComputeVisibleBounds()
            {
                var nearLeft = owner.googleMap.Projection.VisibleRegion.NearLeft;
                var farRight = owner.googleMap.Projection.VisibleRegion.FarRight;

                var builder = new LatLngBounds.Builder();
                builder.Include(nearLeft);
                builder.Include(farRight);
                var bounds = builder.Build();

                completion.TrySetResult(bounds);
            }

            /// <summary>
            /// Any exception, including the OperationCanceledException from the token checks, is
            /// swallowed by the empty catch, so a cancelled search simply ends.
            /// </summary>
            internal async Task GetVisibleBoundsAsync()
            {
                try
                {
                    var clusterFilter = new ClusterBoundsFilter();
                    var bounds = await completion.Task;

                    clusterFilter.bounds = bounds;
                    owner.SearchCancellation.Token.ThrowIfCancellationRequested();
                    var zoomLevel = owner.ViewModel.ZoomLevel;

                    if (owner.clusterManager == null)
                    {
                        return;
                    }

                    // The comparand is 1 and the value written is BusyState itself, so the field
                    // is never changed. The call works as an atomic read that ends the search when
                    // BusyState is 1. The same check runs again before the markers are rebuilt.
                    if (Interlocked.CompareExchange(ref owner.BusyState, owner.BusyState, 1) == 1)
                    {
                        return;
                    }

                    // Clusters come from the algorithm at the view model's zoom level, not at the
                    // map's current camera zoom.
                    var clusters = owner.clusterAlgorithm.GetClusters(zoomLevel);
                    owner.SearchCancellation.Token.ThrowIfCancellationRequested();

                    // Where is lazy, so IsInBounds runs during the foreach below, after the next
                    // cancellation check.
                    var visibleClusters = clusters.Where(clusterFilter.IsInBounds);
                    owner.SearchCancellation.Token.ThrowIfCancellationRequested();

                    var practices = new List<Practice>();
                    foreach (var cluster in visibleClusters)
                    {
                        foreach (var item in cluster.Items)
                        {
                            // Only ProviderClusterItem items count, and the Contains check keeps a
                            // practice shared by several items from being added twice.
                            if (item is ProviderClusterItem providerClusterItem && !practices.Contains(providerClusterItem.Practice))
                            {
                                owner.SearchCancellation.Token.ThrowIfCancellationRequested();
                                practices.Add(providerClusterItem.Practice);
                            }
                        }
                    }

                    if (Interlocked.CompareExchange(ref owner.BusyState, owner.BusyState, 1) == 1)
                    {
                        return;
                    }

                    owner.ViewModel.RebuildPracticeMarkers(practices);
                    owner.SearchCancellation.Token.ThrowIfCancellationRequested();
                    clusterFilter = null;
                }
                catch (Exception)
                {
                }
            }
        }

        private sealed class ClusterBoundsFilter
        {
            public LatLngBounds bounds;

            /// <summary>
            /// A cluster is kept when its centre position lies inside the stored bounds. Its
            /// individual items are not tested.
            /// </summary>
            internal bool IsInBounds(ICluster cluster)
            {
                return bounds.Contains(cluster.Position);
            }
        }

        private sealed class PannedResultsClosure
        {
            public ProviderMapFragment owner;
            public LatLng fallbackTarget;

            /// <summary>
            /// When a search is pending and the practice nearest the camera centre is off-screen,
            /// animates to bounds holding that practice and one other point. That point is the
            /// user's location if it is visible and not DefaultCenter, otherwise the camera centre
            /// mirrored across the practice.
            /// </summary>
            internal void FitPracticeInView()
            {
                // The padding is 100 units converted by ToPixels and then truncated to an int.
                var padding = (int)DensityExtensions.ToPixels(100f);

                if (owner.googleMap == null)
                {
                    return;
                }

                var cameraCenter = new Position(
                    owner.googleMap.CameraPosition.Target.Latitude,
                    owner.googleMap.CameraPosition.Target.Longitude);
                var nearestPractice = owner.ViewModel.FindNearestPractice(cameraCenter);

                if (nearestPractice == null)
                {
                    return;
                }

                var practiceLocation = new LatLng(nearestPractice.Location.Latitude, nearestPractice.Location.Longitude);

                // googleMap is checked again after FindNearestPractice, together with
                // HasPendingSearch.
                if (owner.googleMap == null || !owner.HasPendingSearch)
                {
                    return;
                }

                var visibleBounds = owner.googleMap.Projection.VisibleRegion.LatLngBounds;
                if (visibleBounds.Contains(practiceLocation))
                {
                    return;
                }

                if (owner.ViewModel.CurrentLocation != null
                    && !owner.ViewModel.CurrentLocation.Equals(FindProviderViewModel.DefaultCenter))
                {
                    var currentLocation = new LatLng(owner.ViewModel.CurrentLocation.Latitude, owner.ViewModel.CurrentLocation.Longitude);
                    if (visibleBounds.Contains(currentLocation))
                    {
                        fallbackTarget = currentLocation;
                    }
                }

                // fallbackTarget can be preset or taken from the location above, and the mirror
                // point is computed only when it is still null.
                if (fallbackTarget == null)
                {
                    var target = owner.googleMap.CameraPosition.Target;
                    var latitudeDelta = practiceLocation.Latitude - target.Latitude;
                    var longitudeDelta = practiceLocation.Longitude - target.Longitude;
                    // For example, with target (-33.0, 151.0) and practice (-33.2, 151.3), the
                    // deltas are -0.2 and 0.3, giving (-32.8, 150.7). The new bounds are then
                    // centred on the old target.
                    fallbackTarget = new LatLng(target.Latitude - latitudeDelta, target.Longitude - longitudeDelta);
                }

                var builder = new LatLngBounds.Builder();
                builder.Include(practiceLocation);
                builder.Include(fallbackTarget);
                var cameraUpdate = CameraUpdateFactory.NewLatLngBounds(builder.Build(), padding);

                // Animates over 1500 milliseconds with no completion callback.
                owner.googleMap.AnimateCamera(cameraUpdate, 1500, null);
            }
        }

        private sealed partial class CountLabelUpdater
        {
            public ProviderMapFragment Owner;
            public int Count;
        }
    }
}
