/*
 * Helpers for an Android provider map and results list. Entry methods start async state machines,
 * and a location refresh waits 200 ms so that only the newest call runs. Small closure classes
 * each hold the owning fragment plus captured values, and update the bottom sheet, the result
 * count, the map camera or the view model's practice list. The closures that feed practices into
 * the view model lock its ListResults collection. The camera helpers animate to frame a practice
 * together with the user's location or the current view. A suburb suggestion adapter reads its
 * rows from the view model's Results, and a Practice extension tests whether a practice has usable
 * coordinates.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Gms.Maps;
    using Android.Gms.Maps.Model;
    using Android.Views;
    using AndroidX.CoordinatorLayout.Widget;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
    using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
    using Google.Android.Material.BottomSheet;
    using GoogleMapsUtils.Android.Clustering;
    using Microsoft.Maui.ApplicationModel;

    // Joins: members and closures ProviderMapFragment2's pieces call, written from the running
    // ProviderMapFragment's own ones (its CameraClosure, CountLabelUpdater, FilterClosure, ...).
    public partial class ProviderMapFragment2
    {
        // Kick-offs of the pieces' own state machines (AwaitMapStateMachine, CameraChangeState, UpdateStateMachine).
        private Task SetupAsync()
        {
            // Each kick-off builds a machine with State -1, lets the builder run it synchronously
            // up to its first pending await, and returns the builder's task.
            var machine = new AwaitMapStateMachine { Builder = AsyncTaskMethodBuilder.Create(), Owner = this, State = -1 };
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        private Task OnCameraChangedAsync(CameraPosition position)
        {
            // Same pattern as SetupAsync, with the new camera position stored in the machine for
            // its steps to read.
            var machine = new CameraChangeState { Builder = AsyncTaskMethodBuilder.Create(), Owner = this, TargetPosition = position, State = -1 };
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        // As the running ProviderMapFragment's RefreshAsync: the newest camera move wins, then a refresh is posted.
        private async Task UpdateLocationAsync()
        {
            // Cancelling the previous token drops any refresh still waiting, so only the last call
            // within 200 ms reaches RequestRefresh; calls at 0, 100 and 250 ms give one refresh
            // near 450 ms.
            this.LocationCancellation?.Cancel();
            this.LocationCancellation = new CancellationTokenSource();
            var token = this.LocationCancellation.Token;
            // A cancelled wait is expected when a newer call replaces it, so the catch swallows it
            // silently.
            try
            {
                await Task.Delay(200, token);
                // Also catches a cancellation that arrives after the delay has finished but before
                // the refresh is posted.
                token.ThrowIfCancellationRequested();
                this.RequestRefresh();
            }
            catch (OperationCanceledException)
            {
            }
        }

        // As the running ProviderMapFragment's LoadProvidersAsync: the visible region goes into the view model.
        private Task LoadPracticesAsync()
        {
            // Started the same way as SetupAsync: State -1, run until the first pending await,
            // then return the task.
            var machine = new UpdateStateMachine { Builder = AsyncTaskMethodBuilder.Create(), Owner = this, State = -1 };
            machine.Builder.Start(ref machine);
            return machine.Builder.Task;
        }

        /// <summary>
        /// Casts the holder to ItemViewHolder2 and calls that overload; a holder of any other type
        /// throws InvalidCastException.
        /// </summary>
        private void BindPracticeView(ChoiceViewHolder holder, Practice item, int index) => this.BindPracticeView((ItemViewHolder2)holder, item, index);

        private void HandleSearchTopView(BottomSheetState state)
        {
            // The default sheet state starts the search input's icon animation; any other state
            // hides that icon transition.
            if (state == default)
            {
                DatePickerBinding.StartIconAnimation(this.SearchInput, this.Activity);
                return;
            }

            DatePickerBinding.HideIconTransition(this.SearchInput, this.Activity);
        }

        private partial struct AwaitMapStateMachine
        {
            /// <summary>
            /// State, builder and owner work as in the kick-offs above; the awaiter keeps the
            /// pending GoogleMap fetch between steps.
            /// </summary>
            public int State;

            public AsyncTaskMethodBuilder Builder;

            public ProviderMapFragment2 Owner;

            private TaskAwaiter<GoogleMap> mapAwaiter;
        }

        private sealed partial class DelegateCache
        {
            /// <summary>
            /// One shared instance whose methods provide the two visibility mappings.
            /// </summary>
            internal static readonly DelegateCache Instance = new DelegateCache();

            /// <summary>
            /// Static delegate slots for the visibility mappings; they stay null until something
            /// assigns them.
            /// </summary>
            internal static Func<bool, ViewStates> VisibleViewStateSelector;

            internal static Func<bool, ViewStates> InverseViewStateSelector;

            /// <summary>
            /// True gives Visible and false gives Gone, which hides the view without keeping its
            /// layout space; the inverse mapping swaps the two.
            /// </summary>
            internal ViewStates ToVisibility(bool value) => value ? ViewStates.Visible : ViewStates.Gone;

            internal ViewStates ToInverseVisibility(bool value) => value ? ViewStates.Gone : ViewStates.Visible;
        }

        /// <summary>
        /// Closure holding the owner and a result count, used to reset the list header after a
        /// search.
        /// </summary>
        private sealed class ResultCountUpdater
        {
            public ProviderMapFragment2 Owner;
            public int ResultCount;

            internal void UpdateResultCount()
            {
                this.Owner.HideKeyboard();
                // Only a view laid out in a CoordinatorLayout with a BottomSheetBehavior is
                // collapsed; otherwise this step is skipped.
                if (this.Owner.BottomSheetView?.LayoutParameters is CoordinatorLayout.LayoutParams layoutParams && layoutParams.Behavior is BottomSheetBehavior behavior)
                {
                    behavior.State = BottomSheetBehavior.StateCollapsed;
                }

                // Jumps back to the first row so that the new results are seen from the top.
                this.Owner.ResultsList.ScrollToPosition(0);
                // The status text and the clear button are shown only when there is at least one
                // result.
                this.Owner.StatusText.Visibility = this.Owner.ClearSearchView.Visibility = this.ResultCount > 0 ? ViewStates.Visible : ViewStates.Gone;
                // Exactly one result uses the singular string; zero or several results are
                // formatted into the plural text, so a count of 3 is placed into it.
                this.Owner.StatusText.Text = this.ResultCount == 1
                    ? this.Owner.GetString(Resource.String.provider_results_count_single)
                    : string.Format(CultureInfo.CurrentCulture, this.Owner.GetString(Resource.String.provider_results_count), this.ResultCount);
            }
        }

        /// <summary>
        /// Works like the result-count closure, but expands the sheet and keys the status and clear
        /// views on the loading flag.
        /// </summary>
        private sealed class LoadingStateClosure
        {
            public ProviderMapFragment2 Owner;
            public bool IsLoading;

            internal void ApplySheetState()
            {
                this.Owner.HideKeyboard();
                if (this.Owner.BottomSheetView?.LayoutParameters is CoordinatorLayout.LayoutParams layoutParams && layoutParams.Behavior is BottomSheetBehavior behavior)
                {
                    behavior.State = BottomSheetBehavior.StateExpanded;
                }

                // Null-conditional here, so a missing results list is skipped rather than
                // dereferenced.
                this.Owner.ResultsList?.ScrollToPosition(0);
                this.Owner.StatusText.Visibility = this.Owner.ClearSearchView.Visibility = this.IsLoading ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private sealed class ClusterItemAddClosure
        {
            public ProviderMapFragment2 Owner;
            public ProviderClusterItem Item;

            internal void AddClusterItemPractice()
            {
                // Locks the view model's ListResults so that loads from map taps do not interleave
                // with other code holding the same lock.
                lock (this.Owner.ViewModel.ListResults)
                {
                    // A null cluster item loads nothing, although the lock is still taken.
                    if (this.Item != null)
                    {
                        // Wraps the single practice in a one-element array for LoadPractices.
                        this.Owner.ViewModel.LoadPractices(new[] { this.Item.Practice });
                    }
                }
            }
        }

        private sealed class ClusterClickClosure
        {
            public ProviderMapFragment2 Owner;
            public ICluster Cluster;

            internal void LoadClusterPractices()
            {
                lock (this.Owner.ViewModel.ListResults)
                {
                    // Keeps only the ProviderClusterItem members of the cluster, takes their
                    // practices and builds the list while the lock is held.
                    this.Owner.ViewModel.LoadPractices(this.Cluster.Items.OfType<ProviderClusterItem>().Select(p => p.Practice).ToList());
                }
            }
        }

        /// <summary>
        /// Closure holding a target position and an integer zoom for moving the map camera.
        /// </summary>
        private sealed class CameraMoveClosure
        {
            public ProviderMapFragment2 Owner;
            public Position Position;
            public int Zoom;

            internal void SyncMyLocationEnabled()
            {
                // The my-location layer and its button both follow the view model's
                // IsLocatedInAustralia flag.
                this.Owner.Map.MyLocationEnabled = this.Owner.ViewModel.IsLocatedInAustralia;
                this.Owner.Map.UiSettings.MyLocationButtonEnabled = this.Owner.Map.MyLocationEnabled;
            }

            internal void MoveToCurrentPosition()
            {
                // Syncs the location layer first, then jumps to the position without animation,
                // keeping the current tilt and bearing.
                this.SyncMyLocationEnabled();
                this.Owner.Map.MoveCamera(CameraUpdateFactory.NewCameraPosition(new CameraPosition(new LatLng(this.Position.Latitude, this.Position.Longitude), this.Zoom, this.Owner.Map.CameraPosition.Tilt, this.Owner.Map.CameraPosition.Bearing)));
            }
        }

        private sealed class FocusPracticeCamera
        {
            public ProviderMapFragment2 Owner;
            public Practice Practice;

            /// <summary>
            /// Frames one practice: if it is already on screen the camera zooms in on it, otherwise
            /// the camera fits it together with another anchor.
            /// </summary>
            internal void FocusPractice()
            {
                var map = this.Owner.Map;
                // Stops any running animation so that the new one starts from where the camera
                // stands now.
                map?.StopAnimation();
                LatLngBounds visible = map?.Projection.VisibleRegion.LatLngBounds;
                var target = this.Practice.Location.ToLatLng();
                if (visible != null && visible.Contains(target))
                {
                    // Zoom is at least 20, and a deeper current zoom is kept: zoom 15 becomes 20
                    // while 21 stays 21; the animation runs for 1500 ms.
                    map.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(target, map.CameraPosition.Zoom > 20 ? map.CameraPosition.Zoom : 20), 1500, null);
                    return;
                }

                var builder = new LatLngBounds.Builder();
                builder.Include(target);
                // The user's location is added only when it is known and already on screen;
                // otherwise the FarLeft and NearRight corners add the whole current view.
                if (this.Owner.ViewModel.CurrentLocation != null && visible != null && visible.Contains(this.Owner.ViewModel.CurrentLocation.ToLatLng()))
                {
                    builder.Include(this.Owner.ViewModel.CurrentLocation.ToLatLng());
                }
                else
                {
                    builder.Include(map.Projection.VisibleRegion.FarLeft);
                    builder.Include(map.Projection.VisibleRegion.NearRight);
                }

                // Fits the built bounds with 100 px of padding over 1500 ms.
                map?.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(builder.Build(), 100), 1500, null);
            }
        }

        private sealed partial class CameraTarget
        {
            /// <summary>
            /// Brings the practice nearest the camera target into view along with a centre point.
            /// It returns early when there is no map, no nearest practice, or the practice is
            /// already visible.
            /// </summary>
            internal void AnimateToFitBounds()
            {
                var map = this.Owner.Map;
                if (map == null)
                {
                    return;
                }

                var target = map.CameraPosition.Target;
                var nearest = this.Owner.ViewModel.FindNearestPractice(new Position { Latitude = target.Latitude, Longitude = target.Longitude });
                if (nearest == null)
                {
                    return;
                }

                var practiceLocation = new LatLng(nearest.Location.Latitude, nearest.Location.Longitude);
                var visible = map.Projection.VisibleRegion.LatLngBounds;
                if (visible.Contains(practiceLocation))
                {
                    return;
                }

                var current = this.Owner.ViewModel.CurrentLocation;
                // The user's location serves as the second anchor only when it is known, differs
                // from the view model's default location and is on screen.
                if (current != null && !current.Equals(ProviderSearchViewModel5.DefaultLocation) && visible.Contains(current.ToLatLng()))
                {
                    this.Center = current.ToLatLng();
                }

                // Otherwise the practice is mirrored through the camera target, which keeps the
                // target midway: a target of (-33, 151) and a practice at (-34, 152) give (-32,
                // 150). ??= keeps any Center already set.
                this.Center ??= new LatLng(target.Latitude - (practiceLocation.Latitude - target.Latitude), target.Longitude - (practiceLocation.Longitude - target.Longitude));
                var builder = new LatLngBounds.Builder();
                builder.Include(practiceLocation);
                builder.Include(this.Center);
                // Padding is 100 converted by DensityExtensions.ToPixels; the animation runs for
                // 1500 ms.
                map.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(builder.Build(), (int)DensityExtensions.ToPixels(100f)), 1500, null);
            }
        }
    }

    // The suburb suggestions of ProviderMapFragment2, as the running FilterableItemAdapter is for ProviderMapFragment.
    internal sealed class SuburbSuggestionAdapter : SuburbListAdapter<PostcodeSuburb>
    {
        /// <summary>
        /// Backing view model; setting it also points CollectionSource at its Results and
        /// subscribes to their changes.
        /// </summary>
        private ProviderSearchViewModel5 viewModel;

        public Func<int, PostcodeSuburb, View, View> ItemViewFactory { get; set; }

        public ProviderSearchViewModel5 ViewModel
        {
            get => this.viewModel;
            set
            {
                this.viewModel = value;
                this.CollectionSource = value?.Results;
                if (this.CollectionSource != null)
                {
                    this.CollectionSource.CollectionChanged += this.OnCollectionChanged;
                }
            }
        }

        /// <summary>
        /// With no view model the adapter reports zero items.
        /// </summary>
        public override int Count => this.viewModel?.Results.Count ?? 0;

        /// <summary>
        /// Indexes Results directly, so the position must be below Count.
        /// </summary>
        public override PostcodeSuburb this[int position] => this.viewModel.Results[position];

        /// <summary>
        /// Each row comes from ItemViewFactory, given the position, the item and the recycled view.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) => this.ItemViewFactory(position, this[position], convertView);
    }

    /// <summary>
    /// A practice can take a pin only if it has a location with non-zero latitude and longitude;
    /// for example (0, 151) fails.
    /// </summary>
    internal static class PracticeLocationJoin
    {
        // The running ProviderMapFragment's test for a practice a pin can be placed for.
        public static bool HasValidLocation(this Practice item) => item.Location != null && item.Location.Latitude != 0 && item.Location.Longitude != 0;
    }
}
