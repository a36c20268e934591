/*
 * Event handlers and helpers that keep the provider map, its clustered markers and the results
 * list in step with the search view model. Camera moves are copied into the view model, loaded
 * practices are fed into the cluster manager, and taps on the map, a cluster or a single pin
 * change the current selection and trigger reloads. A cluster selection and a single-item
 * selection are never set together: selecting one clears the other. Work that touches views or the
 * map is handed to MainThread.BeginInvokeOnMainThread, often through a small object holding Owner
 * and the values it needs. The handlers share state: IsRefreshQueued, the IsClusterUpdating flag
 * and SearchCancellation.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

#pragma warning disable SA1516
#pragma warning disable SA1518
#pragma warning disable SA1137
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using GoogleMapsUtils.Android.Clustering;
using GoogleMapsUtils.Android.Clustering.Algo;
using Microsoft.Maui.ApplicationModel;
using GoogleClusterManager = GoogleMapsUtils.Android.Clustering.ClusterManager;
using RelativeLayout = Android.Widget.RelativeLayout;
using View = Android.Views.View;

namespace App.Claims
{
    /// <summary>
    /// Fragment for Maps view.
    /// </summary>
    public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, GoogleMap.IOnMapLoadedCallback,
        IOnMapReadyCallback,
        GoogleClusterManager.IOnClusterItemClickListener,
        GoogleClusterManager.IOnClusterClickListener,
        View.IOnTouchListener,
        IBackPressHandler
    {
        /// <summary>
        /// Moves the my-location button to the bottom right of the map.
        /// </summary>
        private void PositionLocationButton()
        {
            // Each lookup below returns early when it finds nothing, so a missing view or missing
            // layout parameters leave the layout as it was.
            var map = this.MapFragment.View.FindViewById(1);
            var mapFragment = map?.Parent as View;

            if (mapFragment is null)
            {
                return;
            }

            if (mapFragment.FindViewById(2) is not { } appleLabel)
            {
                return;
            }

            if (appleLabel.LayoutParameters is null)
            {
                return;
            }

            // The replacement parameters pin the view to the parent's right and bottom edges with
            // 30-pixel margins on those two sides.
            var resolve = new RelativeLayout.LayoutParams(appleLabel.LayoutParameters.Height, appleLabel.LayoutParameters.Width);
            resolve.AddRule(LayoutRules.AlignParentRight);
            resolve.AddRule(LayoutRules.AlignParentBottom);
            resolve.SetMargins(0, 0, 30, 30);
            appleLabel.LayoutParameters = resolve;

            // The my-location button is shown only when IsLocatedInAustralia is true, whether or
            // not the repositioning above took place.
            this.Map.UiSettings.MyLocationButtonEnabled = this.ViewModel.IsLocatedInAustralia;
        }

        /// <summary>
        /// Copies the camera target and zoom into the view model; MoveCameraToLocation later reads
        /// CameraLocation and ZoomLevel back to decide whether to move the camera.
        /// </summary>
        private void OnCameraChanged(object sender, GoogleMap.CameraChangeEventArgs args)
        {
            var center = this.Map.CameraPosition;
            this.ViewModel.CameraLocation = new Position
            {
                Latitude = center.Target.Latitude,
                Longitude = center.Target.Longitude
            };
            this.ViewModel.ZoomLevel = center.Zoom;
        }

        private void OnMapClick(object sender, GoogleMap.MapClickEventArgs args)
        {
            this.HideKeyboard();
            this.UpdateSelectionOnMainThread();
            this.UpdateVisiblePractices();
            // UpdateVisiblePractices clears the selection only when its guards pass, so this call
            // clears it even when no reload started.
            this.ClearSelectedItems();
            this.ResolveAndShowMessage();
            this.ClearBoundaryPolygons();
        }

        private void RequestRefresh()
        {
            this.ScheduleRefreshOnMainThread();
        }

        private void ScheduleRefreshOnMainThread()
        {
            // Routing through the main thread lets callers on any thread request a refresh of the
            // visible bounds, which read the map.
            MainThread.BeginInvokeOnMainThread(this.UpdateVisibleBounds);
        }

        private void ResolveAndShowMessage()
        {
            // The lifetime scope is disposed at the end of the using block, which releases
            // anything resolved from it.
            using (var scope = ContainerBootstrap.Container.BeginLifetimeScope())
            {
                scope.Resolve<IExtendedDialogService>();
                this.GetString(2131952762);
            }
        }

        private void OnMessageRequested(object sender, EventArgs args)
        {
            this.ResolveAndShowMessage();
        }

        private void OnProvidersAdded(object sender, LoadEventArgs args)
        {
            // Providers that arrive before the cluster manager exists are not added.
            if (this.clusterManager is null)
            {
                return;
            }

            // Adding and re-clustering happen under a lock on the cluster manager, so other code
            // that locks the same object cannot interleave with them. Distinct drops repeated
            // practices and practices without a Location get no marker; for example, added [A, A,
            // B with no location] yields one item, for A.
            lock (this.clusterManager)
            {
                this.clusterManager.AddItems(
                    args.Added.Distinct().Where(practice => practice.Location is not null).Select(x => new ProviderClusterItem(x)));

                this.clusterManager.Cluster();
            }

            // A queued refresh shows the panned results and clears the flag instead of reloading.
            // Otherwise practices are reloaded only when nothing is selected, because
            // UpdateVisiblePractices clears the selection.
            if (this.IsRefreshQueued)
            {
                this.ShowPannedResults();
                this.IsRefreshQueued = false;
                return;
            }

            if (this.SelectedCluster is null && this.SelectedClusterItem is null)
            {
                this.UpdateVisiblePractices();
            }
        }

        private void OnClusterRefreshRequested(object sender, EventArgs args)
        {
            if (this.clusterManager is null)
            {
                return;
            }

            MainThread.BeginInvokeOnMainThread(this.ClearResults);
        }

        /// <summary>
        /// Does nothing without a map, a view model or location permission. Otherwise it cancels
        /// the previous search's token source and replaces it, so an older search can be told to
        /// stop.
        /// </summary>
        private void UpdateVisiblePractices()
        {
            var loader = new LoadPracticesClosure { Owner = this };

            if (this.Map is null || this.ViewModel is null || !this.IsLocationGranted)
            {
                return;
            }

            this.SearchCancellation?.Cancel();
            this.SearchCancellation = new CancellationTokenSource();

            this.ClearSelectedItems();
            // Completion is set before either callback is scheduled, because both the main-thread
            // BuildVisibleBounds and the background GetVisibleBoundsAsync run on this same loader
            // instance.
            loader.Completion = new TaskCompletionSource<LatLngBounds>();
            MainThread.BeginInvokeOnMainThread(loader.BuildVisibleBounds);
            // The token passed to Task.Run only stops the delegate if it is cancelled before the
            // delegate starts.
            Task.Run(loader.GetVisibleBoundsAsync, this.SearchCancellation.Token);
        }

        private void ShowPannedResults()
        {
            var target = new CameraTarget { Owner = this };

            if (this.Map is null || this.ViewModel is null)
            {
                return;
            }

            // The camera is animated only when the view model reports panned results.
            if (!this.ViewModel.HasPannedResults)
            {
                return;
            }

            MainThread.BeginInvokeOnMainThread(target.AnimateToFitBounds);
        }

        private void ScrollToPosition(int index)
        {
            // The index is passed on unchanged as ResultCount.
            MainThread.BeginInvokeOnMainThread(new ResultCountUpdater { Owner = this, ResultCount = index }.UpdateResultCount);
        }

        private void RefreshMapState()
        {
            MainThread.BeginInvokeOnMainThread(this.CollapseBottomSheet);
        }

        /// <summary>
        /// Called with no argument, IsLoading is false.
        /// </summary>
        private void ToggleLoadingIndicator(bool enabled = false)
        {
            MainThread.BeginInvokeOnMainThread(new LoadingStateClosure { Owner = this, IsLoading = enabled }.ApplySheetState);
        }

        private void UpdateSelectionOnMainThread()
        {
            MainThread.BeginInvokeOnMainThread(this.HideBottomSheet);
        }

        private void OnClusterItemClick2(IClusterItem clusterItem)
        {
            var selection = new ClusterItemAddClosure { Owner = this };
            // A click on an item that is not a ProviderClusterItem leaves Item null, so
            // SelectClusterItem changes nothing, but polygons are still cleared and the flag is
            // still set.
            selection.Item = clusterItem as ProviderClusterItem;
            this.SelectClusterItem(selection.Item);
            this.ClearBoundaryPolygons();
            // IsClusterUpdating is set to 1 atomically here; OnLoadingStateChanged sets it back to
            // 0 when it receives true.
            Interlocked.Exchange(ref this.IsClusterUpdating, 1);
            MainThread.BeginInvokeOnMainThread(selection.AddClusterItemPractice);
        }

        private void OnClusterClick2(ICluster cluster)
        {
            var selection = new ClusterClickClosure { Owner = this, Cluster = cluster };
            // The cluster is wrapped in a new SerialisableCluster, so SelectCluster always gets a
            // non-null value from this path.
            this.SelectCluster(new SerialisableCluster(selection.Cluster));
            Interlocked.Exchange(ref this.IsClusterUpdating, 1);
            this.ClearBoundaryPolygons();
            MainThread.BeginInvokeOnMainThread(selection.LoadClusterPractices);
        }

        private void OnResultItemClick(int parentPosition, View parent, int position, View view)
        {
            // Only position is used, as an index into ListResults; a position outside the list
            // makes ElementAt throw ArgumentOutOfRangeException.
            Practice practice = this.ViewModel.ListResults.ElementAt(position);
            var command
                = this.ViewModel.ShowDetailedViewCommand;

            command.Execute(practice.PracticeId);
        }

        private void OnResultsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The results list and the current-location view are never visible together: an empty
            // list shows the location view instead.
            if (this.ViewModel.ListResults.Count == 0)
            {
                this.ResultsList.Visibility = ViewStates.Gone;
                this.CurrentLocationView.Visibility = ViewStates.Visible;
            }
            else
            {
                this.ResultsList.Visibility = ViewStates.Visible;
                this.CurrentLocationView.Visibility = ViewStates.Gone;
            }

            // The list scrolls back to the top on every collection change, including resets.
            this.ResultsList.SmoothScrollToPosition(0);
        }

        private void OnLoadingStateChanged(object sender, bool enabled)
        {
            // With true, the update flag is cleared, the map becomes clickable with the selected
            // background and the selection is dropped. With false, the map is not clickable, gets
            // the default background and loses its polygons.
            if (enabled)
            {
                Interlocked.Exchange(ref this.IsClusterUpdating, 0);

                this.MapFragment.View.Clickable = true;
                this.MapBackgroundView.SetBackgroundColor(this.SelectedBackgroundColor);

                this.ClearSelectedItems();
                return;
            }

            this.MapFragment.View.Clickable = false;
            this.MapBackgroundView.SetBackgroundColor(this.DefaultBackgroundColor);

            this.ClearBoundaryPolygons();
        }

        private void MoveCameraToLocation()
        {
            var camera = new CameraMoveClosure { Owner = this };

            if (this.Map is null)
            {
                return;
            }

            var cameraLocation = this.ViewModel.CameraLocation;

            // When the camera already sits on the default location zoomed in past level 3, only
            // the my-location setting is synced and the camera stays put.
            if (cameraLocation is not null && cameraLocation.Equals(ProviderSearchViewModel5.DefaultLocation) && this.ViewModel.ZoomLevel > 3)
            {
                MainThread.BeginInvokeOnMainThread(camera.SyncMyLocationEnabled);
                return;
            }

            camera.Position = this.ViewModel.CurrentLocation;
            camera.Zoom = 15;

            // The camera falls back to the default location at zoom 3 when the current location is
            // missing, equals the default, or the user is not in Australia. For example, a user in
            // Australia with a known location is shown at zoom 15, and a user outside it sees the
            // default location at zoom 3.
            if (camera.Position is null || camera.Position.Equals(ProviderSearchViewModel5.DefaultLocation) || !this.ViewModel.IsLocatedInAustralia)
            {
                camera.Position = ProviderSearchViewModel5.DefaultLocation;
                camera.Zoom = 3;
            }

            this.ViewModel.ResetSearchTerm();

            this.ClearBoundaryPolygons();
            MainThread.BeginInvokeOnMainThread(camera.MoveToCurrentPosition);
        }

        /// <summary>
        /// A null cluster leaves both selections unchanged.
        /// </summary>
        private void SelectCluster(SerialisableCluster cluster)
        {
            if (cluster is null)
            {
                return;
            }

            this.SelectedClusterItem = null;
            this.SelectedCluster = cluster;
        }

        /// <summary>
        /// A null item leaves both selections unchanged.
        /// </summary>
        private void SelectClusterItem(ProviderClusterItem clusterItem)
        {
            if (clusterItem is null)
            {
                return;
            }

            this.SelectedCluster = null;
            this.SelectedClusterItem = clusterItem;
        }

        private void ClearSelectedItems()
        {
            this.SelectedCluster = null;
            this.SelectedClusterItem = null;
        }

        private void OnPracticeLocated(object sender, Practice practice)
        {
            var focus = new FocusPracticeCamera { Owner = this, Practice = practice };

            // Nothing happens without a practice, a practice location or a map.
            if (focus.Practice?.Location is null || this.Map is null)
            {
                return;
            }

            // Clearing the flag stops a later OnProvidersAdded from calling ShowPannedResults and
            // moving the camera away from this practice.
            this.IsRefreshQueued = false;
            MainThread.BeginInvokeOnMainThread(focus.FocusPractice);
        }

        private void ConfigureMarker(ClusterMarkerContext.ItemRenderArgs pinDropFormatting)
        {
            var practice = pinDropFormatting.Item;
            var options = pinDropFormatting.MarkerOptions;

            // The default icon and bottom anchor are set for every pin outside ExtraProvider. An
            // ExtraProvider pin with a practice is styled by the switch below instead. Anchor values
            // are fractions of the icon size, so (0.28, 1) places the map point on the bottom edge,
            // 28% of the width from the left.
            if (practice is null || practice.Practice is null || this.ViewModel is null ||
                this.ViewModel.ProviderCategory != ProviderCategory.ExtraProvider)
            {
                options.SetIcon(this.DefaultMarkerIcon.Value);
                options.Anchor(0.28f, 1f);
            }
            else
            {
                // The icon comes from the partnership type, and the switch only picks its anchor.
                // Platinum and Ultimate use (0.44, 0.72), Partner uses (0.46, 0.62), and
                // MembersFirst and all other types use the same bottom anchor as the default pin.
                var icon = this.GetPartnershipMarker(practice.Practice.Type);

                switch (practice.Practice.Type)
                {
                    case PartnershipType.MembersFirstPlatinum:
                        options.SetIcon(icon);
                        options.Anchor(0.44f, 0.72f);
                        break;
                    case PartnershipType.MembersFirstUltimate:
                        options.SetIcon(icon);
                        options.Anchor(0.44f, 0.72f);
                        break;
                    case PartnershipType.Partner:
                        options.SetIcon(icon);
                        options.Anchor(0.46f, 0.62f);
                        break;
                    case PartnershipType.MembersFirst:
                        options.SetIcon(icon);
                        options.Anchor(0.28f, 1f);
                        break;
                    default:
                        options.SetIcon(icon);
                        options.Anchor(0.28f, 1f);
                        break;
                }
            }
        }

        private Color GetClusterColor(StaticCluster cluster)
        {
            // Every cluster gets the default colour unless it has items and the category is
            // ExtraProvider.
            var selected = cluster is not null &&
                           cluster.Items is not null &&
                           cluster.Items.Count > 0 &&
                           this.ViewModel is not null && this.ViewModel.ProviderCategory == ProviderCategory.ExtraProvider;

            if (!selected)
            {
                return this.DefaultClusterColor;
            }

            // Cast throws InvalidCastException if an item is not a ProviderClusterItem; items
            // without a Practice count as neither Ultimate nor Platinum.
            var items = cluster.Items.Cast<ProviderClusterItem>().ToList();
            var hasUltimate = items.Any(item => item.Practice?.Type == PartnershipType.MembersFirstUltimate);
            var hasPlatinum = items.Any(item => item.Practice?.Type == PartnershipType.MembersFirstPlatinum);

            // Ultimate outranks Platinum. For example, [Platinum, Ultimate] gives the highlight
            // colour, [Platinum, Partner] gives the platinum colour, and [Partner] gives the
            // default colour.
            if (hasUltimate)
            {
                return this.HighlightClusterColor;
            }

            return hasPlatinum
                ? this.PlatinumColor
                : this.DefaultClusterColor;
        }
    }
}
