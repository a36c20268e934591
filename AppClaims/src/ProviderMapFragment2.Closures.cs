/*
 * Small closure classes for the provider map fragment. Each one holds an Owner reference plus
 * captured values, and exposes one method that the fragment can pass as a delegate or run on a
 * task. They move the camera, copy the visible map region into the view model, rebuild the
 * category and provider-type spinners, toggle the search-input icon, and gather the practices
 * under visible clusters. Several of them pair a TaskCompletionSource with a method that completes
 * it, so one method can read the map projection while another awaits the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using GoogleMapsUtils.Android.Clustering;
using View = Android.Views.View;

namespace App.Claims
{
    public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, GoogleMap.IOnMapLoadedCallback,
        IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener,
        View.IOnTouchListener, IBackPressHandler
    {
        private sealed partial class DelegateCache
        {
            internal ProviderClusterItem CreateClusterItem(Practice practice)
            {
                return new ProviderClusterItem(practice);
            }

            /// <summary>
            /// Returns false when PracticeId is null or empty, so as a predicate it keeps only
            /// practices that have an id.
            /// </summary>
            internal bool HasPracticeId2(Practice practice)
            {
                return !string.IsNullOrEmpty(practice.PracticeId);
            }

            /// <summary>
            /// Builds the same item as CreateClusterItem; both wrap the practice without checking
            /// it.
            /// </summary>
            internal ProviderClusterItem CreateProviderItem(Practice practice)
            {
                return new ProviderClusterItem(practice);
            }

            internal Practice GetPractice(ProviderClusterItem item)
            {
                return item.Practice;
            }

            /// <summary>
            /// Exact equality on the partnership type; item.Practice must not be null here, or this
            /// throws.
            /// </summary>
            internal bool IsMembersFirstUltimate(ProviderClusterItem item)
            {
                return item.Practice.Type == PartnershipType.MembersFirstUltimate;
            }

            internal bool IsMembersFirstPlatinum(ProviderClusterItem item)
            {
                return item.Practice.Type == PartnershipType.MembersFirstPlatinum;
            }
        }

        /// <summary>
        /// The fields must be set before MoveCameraAsync runs, because it reads all four of them.
        /// </summary>
        private sealed class MoveCameraContext
        {
            public Position Position;
            public float Zoom;
            public bool Animate;
            public ProviderMapFragment2 Owner;

            internal async Task MoveCameraAsync()
            {
                // Centres the camera on Position at the given zoom and keeps the map's default
                // bearing and tilt.
                CameraPosition cameraPosition = CameraPosition.FromLatLngZoom(PositionExtensions.ToLatLng(this.Position), this.Zoom);
                var cameraUpdate = CameraUpdateFactory.NewCameraPosition(cameraPosition);

                // When Map is null, neither camera call runs, but the camera-changed handler,
                // selection restore and flag reset below still run.
                if (this.Animate)
                {
                    this.Owner.Map?.AnimateCamera(cameraUpdate);
                }
                else
                {
                    this.Owner.Map?.MoveCamera(cameraUpdate);
                }

                // Passes the requested position, not where an animation ends up. If this await
                // throws, RestoreSelection is skipped and IsSearchPending stays true.
                await this.Owner.OnCameraChangedAsync(cameraPosition);

                this.Owner.RestoreSelection();
                this.Owner.IsSearchPending = false;
            }
        }

        private sealed class ZoomToBoundsContext
        {
            public ProviderMapFragment2 Owner;
            public TaskCompletionSource<int> Completion;

            internal void RunBoundsUpdate()
            {
                // Reads VisibleRegion on the calling thread and runs only the view-model update on
                // the thread pool. Map must not be null here, unlike in MoveCameraAsync.
                Task.Run(new BoundsUpdateWorker
                {
                    Context = this,
                    VisibleRegion = this.Owner.Map.Projection.VisibleRegion
                }.UpdateViewModelBounds);
            }
        }

        private sealed class BoundsUpdateWorker
        {
            public VisibleRegion VisibleRegion;
            public ZoomToBoundsContext Context;

            internal void UpdateViewModelBounds()
            {
                try
                {
                    // A null region leaves the view model untouched, but the finally block still
                    // completes the task, so awaiters are never left hanging.
                    if (this.VisibleRegion == null)
                    {
                        return;
                    }

                    // FarLeft is stored as the top-left corner and NearRight as the bottom-right,
                    // so the two positions span the whole visible region.
                    this.Context.Owner.ViewModel.TopLeftPosition = LatLngExtensions.ToPosition(this.VisibleRegion.FarLeft);
                    this.Context.Owner.ViewModel.BottomRightPosition = LatLngExtensions.ToPosition(this.VisibleRegion.NearRight);
                }
                finally
                {
                    // SetResult throws if the source is already completed, so each worker needs a
                    // fresh Completion. It runs even when the assignments above throw.
                    this.Context.Completion.SetResult(0);
                }
            }
        }

        private sealed class LocationCheckClosure
        {
            public ProviderMapFragment2 Owner;
            public TaskCompletionSource<bool> Result;
            public Position Position;

            internal void CheckPositionInBounds()
            {
                // A null Map gives null bounds and so a false result.
                var bounds = this.Owner.Map?.Projection.VisibleRegion.LatLngBounds;
                // TrySetResult does nothing if the result was already set, so repeated checks
                // cannot throw here.
                this.Result.TrySetResult(bounds != null && bounds.Contains(PositionExtensions.ToLatLng(this.Position)));
            }
        }

        private sealed class CategoryChangeClosure
        {
            public ProviderCategory Category;
            public ProviderMapFragment2 Owner;

            internal void ApplyProviderCategory()
            {
                // Stays 0 for NotDecided and for OSHC members, so those cases select the first
                // spinner entry.
                var categoryIndex = 0;
                if (this.Category == ProviderCategory.NotDecided)
                {
                    this.Owner.ViewModel.ProviderType = ProviderType.Empty;
                }
                else
                {
                    // For non-OSHC members, Hospital clears the provider type, while
                    // MedicalProvider and ExtraProvider keep the current one.
                    if (!this.Owner.ViewModel.IsOshcMember)
                    {
                        switch (this.Category)
                        {
                            case ProviderCategory.Hospital:
                                this.Owner.ViewModel.ProviderType = ProviderType.Empty;
                                break;
                            case ProviderCategory.MedicalProvider:
                            case ProviderCategory.ExtraProvider:
                                break;
                        }

                        categoryIndex = this.Owner.ViewModel.ProviderCategories.IndexOf(this.Category);
                    }

                    // The map is refreshed only when no cluster is selected, which keeps an open
                    // cluster selection from being replaced.
                    if (this.Owner.SelectedCluster == null)
                    {
                        this.Owner.ViewModel.UpdateMapCommand.Execute(null);
                    }
                }

                this.Owner.UpdateSelectionOnMainThread();
                this.Owner.HideKeyboard();

                // The adapter is detached before the old one is disposed, so the spinner never
                // holds a disposed adapter.
                this.Owner.SortSpinner.Adapter = null;
                this.Owner.ProviderTypeChoices?.Dispose();
                this.Owner.ProviderTypeChoices = BindingFactory.CreateSpinnerAdapter<ProviderType>(
                    this.Owner.ViewModel.ProviderTypes,
                    this.Owner.CreateProviderTypeItemView,
                    this.Owner.CreateProviderTypeView);

                this.Owner.SortSpinner.Adapter = this.Owner.ProviderTypeChoices;
                // The computed category index goes to ProviderTypeSpinner, while the new adapter
                // is set on SortSpinner.
                this.Owner.ProviderTypeSpinner.SetSelection(categoryIndex);
            }
        }

        private sealed class ProviderTypeSelector
        {
            public ProviderMapFragment2 Owner;
            public ProviderCategory Category;
            public ProviderType ProviderType;

            internal void SelectProviderType()
            {
                this.Owner.UpdateSelectionOnMainThread();
                this.Owner.HideKeyboard();

                // Selection and keyboard updates above always run; the spinner is left alone for
                // OSHC members and for the Hospital and NotDecided categories.
                if (this.Owner.ViewModel.IsOshcMember)
                {
                    return;
                }

                if (this.Category == ProviderCategory.Hospital || this.Category == ProviderCategory.NotDecided)
                {
                    return;
                }

                // Empty maps to index 0. Any other type uses its position in ProviderTypes, for
                // example the third listed type gives 2.
                this.Owner.SortSpinner.SetSelection(this.ProviderType != ProviderType.Empty
                    ? this.Owner.ViewModel.ProviderTypes.IndexOf(this.ProviderType)
                    : 0);
            }
        }

        private sealed class LocationPromptHandler
        {
            public BottomSheetStateChangedEventArgs Status;
            public ProviderMapFragment2 Owner;

            internal void ShowLocationPrompt()
            {
                // When the bottom-sheet state equals its default value, the icon animation starts;
                // any other state hides it.
                if (this.Status.State == default)
                {
                    DatePickerBinding.StartIconAnimation(this.Owner.SearchInput, this.Owner.Activity);
                    return;
                }

                DatePickerBinding.HideIconTransition(this.Owner.SearchInput, this.Owner.Activity);
            }
        }

        private sealed class FitBoundsContext
        {
            public LatLngBounds Bounds;
            public int Padding;
            public ProviderMapFragment2 Owner;

            internal void AnimateToBounds()
            {
                // Padding is in pixels around the bounds. The refresh flag is raised right after
                // the animation starts, not when it finishes.
                CameraUpdate update = CameraUpdateFactory.NewLatLngBounds(this.Bounds, this.Padding);
                this.Owner.Map.AnimateCamera(update);
                this.Owner.IsRefreshQueued = true;
            }
        }

        private sealed class LoadPracticesClosure
        {
            public ProviderMapFragment2 Owner;
            public TaskCompletionSource<LatLngBounds> Completion;

            internal void BuildVisibleBounds()
            {
                // The builder spans the near-left and far-right corners, giving the rectangle that
                // covers the whole visible region.
                var nearLeft = this.Owner.Map.Projection.VisibleRegion.NearLeft;
                var farRight = this.Owner.Map.Projection.VisibleRegion.FarRight;

                var builder = new LatLngBounds.Builder();
                builder.Include(nearLeft);
                builder.Include(farRight);
                var bounds = builder.Build();

                this.Completion.TrySetResult(bounds);
            }

            internal async Task GetVisibleBoundsAsync()
            {
                try
                {
                    var filter = new ClusterBoundsFilter();
                    // Waits until BuildVisibleBounds completes the source with the bounds.
                    var bounds = await this.Completion.Task;

                    filter.Bounds = bounds;
                    this.Owner.SearchCancellation.Token.ThrowIfCancellationRequested();

                    var zoom = this.Owner.ViewModel.ZoomLevel;

                    if (this.Owner.clusterManager == null)
                    {
                        return;
                    }

                    // Comparing with 1 and writing back the current value leaves the field
                    // unchanged, so this is an atomic read. The method stops if a cluster update
                    // is in progress.
                    if (Interlocked.CompareExchange(ref this.Owner.IsClusterUpdating, this.Owner.IsClusterUpdating, 1) == 1)
                    {
                        return;
                    }

                    // Clusters are computed at the view model's zoom level, which may differ from
                    // the camera's zoom.
                    IEnumerable<ICluster> clusters = this.Owner.ClusterAlgorithm.GetClusters(zoom);
                    this.Owner.SearchCancellation.Token.ThrowIfCancellationRequested();

                    IEnumerable<ICluster> visibleClusters = clusters.Where(filter.IsInBounds);
                    this.Owner.SearchCancellation.Token.ThrowIfCancellationRequested();

                    var practices = new List<Practice>();
                    foreach (var cluster in visibleClusters)
                    {
                        foreach (var item in cluster.Items)
                        {
                            // List.Contains removes practices that appear in more than one
                            // cluster, at a cost that grows with the square of the item count.
                            if (item is ProviderClusterItem providerItem && !practices.Contains(providerItem.Practice))
                            {
                                this.Owner.SearchCancellation.Token.ThrowIfCancellationRequested();
                                practices.Add(providerItem.Practice);
                            }
                        }
                    }

                    // The in-progress check is repeated because clustering may have started while
                    // the practices were collected, and a stale list would then be loaded.
                    if (Interlocked.CompareExchange(ref this.Owner.IsClusterUpdating, this.Owner.IsClusterUpdating, 1) == 1)
                    {
                        return;
                    }

                    // Cancellation and any other exception end up in the catch below, so
                    // LoadPractices is simply skipped or its exception ignored.
                    this.Owner.ViewModel.LoadPractices(practices);
                    this.Owner.SearchCancellation.Token.ThrowIfCancellationRequested();
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }

        private sealed class ClusterBoundsFilter
        {
            public LatLngBounds Bounds;

            /// <summary>
            /// Only the cluster's centre is tested, so a cluster centred outside the bounds is
            /// dropped even if some of its items are inside.
            /// </summary>
            internal bool IsInBounds(ICluster cluster)
            {
                return this.Bounds.Contains(cluster.Position);
            }
        }

        private sealed partial class CameraTarget
        {
            /// <summary>
            /// Holds the owning fragment and the camera centre used by the other part of this
            /// class.
            /// </summary>
            public ProviderMapFragment2 Owner;
            public LatLng Center;
        }
    }
}
