/*
 * Handles the map-side events of the provider finder screen: map taps, marker and cluster taps,
 * practice-list changes from the view model, camera moves, and marker and cluster styling. Most
 * handlers post their UI work to the main thread through MainThread.BeginInvokeOnMainThread, so
 * they can be invoked from other threads. Selection is shared through PendingCluster and
 * PendingItem, which the setters here keep mutually exclusive, and through BusyState, set to 1 on
 * a tap and back to 0 when the map turns interactive. New practices enter the cluster manager
 * under a lock, then either panned results are shown or a nearby search starts.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Views;
using Android.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Extensions;
using Bravavel.Mobile.MyBravavel.Droid.Services.Logging;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using GoogleMapsUtils.Android.Clustering;
using GoogleMapsUtils.Android.Clustering.Algo;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Presentation layer of Find A Provider Native Android
    /// </summary>
    public partial class ProviderMapFragment :
        BaseFragment<FindProviderViewModel>,
        GoogleMap.IOnMapLoadedCallback,
        IOnMapReadyCallback,
        ClusterManager.IOnClusterItemClickListener,
        ClusterManager.IOnClusterClickListener,
        View.IOnTouchListener,
        IBackPressHandler
    {
        private void PositionLocationButton()
        {
            // The map view's id is parsed from a string resource, so a non-numeric resource value
            // makes int.Parse throw here; the location button is then looked up as a child of that
            // view's parent.
            View? viewFragment = MapFragment.View.FindViewById(int.Parse(Resources.GetString(Resource.String.google_map_gms_up_id)));
            // Without a parent View there is nowhere to search for the button, so the layout is
            // left untouched.
            if (viewFragment?.Parent is not View viewParent)
            {
                return;
            }
            View? viewLocation = viewParent.FindViewById(int.Parse(Resources.GetString(Resource.String.google_map_gms_up_location_id)));
            if (viewLocation is null)
            {
                return;
            }
            // Defines the position of the default Location Button.
            if (viewLocation.LayoutParameters is not null)
            {
                // Replacing the parameters with RelativeLayout ones lets the bottom and right
                // rules pin the button to the lower-right corner, with 40dp margins on its left
                // and bottom.
                var rlp = new RelativeLayout.LayoutParams(viewLocation.LayoutParameters.Height, viewLocation.LayoutParameters.Width);
                rlp.AddRule(LayoutRules.AlignParentBottom);
                rlp.AddRule(LayoutRules.AlignParentRight);
                rlp.SetMargins((int)40f.DpToPixels(), 0, 0, (int)40f.DpToPixels());
                viewLocation.LayoutParameters = rlp;
                // The button is enabled only when the user is located in Australia, and this line
                // runs only when the button had layout parameters to copy.
                googleMap.UiSettings.MyLocationButtonEnabled = ViewModel.IsLocatedInAustralia;
            }
        }

        void OnMapClick(object? sender, GoogleMap.MapClickEventArgs e)
        {
            // Each tap on the map resets the sheet and selection, then hides any snackbar and the
            // boundary; SearchNearbyProviders runs before ClearPendingSelection and clears the
            // selection itself only when a search actually starts.
            HideKeyboard();
            ResetMap();
            SearchNearbyProviders();
            ClearPendingSelection();
            DismissSnackBarMessage();
            FadeOutBoundary();
        }

        void ScheduleRefresh()
        {
            DispatchRefresh();
        }

        void DispatchRefresh()
        {
            // The visible-region update is queued rather than run inline, so it always runs on the
            // UI thread even when triggered from elsewhere.
            MainThread.BeginInvokeOnMainThread(UpdateVisibleRegion);
        }

        void DismissSnackBarMessage()
        {
            // The service comes from a fresh lifetime scope, and that scope is disposed when the
            // method returns.
            using var scope = ContainerBootstrap.Container.BeginLifetimeScope();
            var snackbarFactory = scope.Resolve<IUserFeedbackService>();
            var closeString = GetString(Resource.String.Ok);
            snackbarFactory.DismissSnackBar(closeString);
        }

        void OnSnackBarDismissed(object sender, System.EventArgs e)
        {
            DismissSnackBarMessage();
        }

        void OnPracticesChanged(object? sender, PracticeSelectedArgs e)
        {
            if (clusterManager is null)
            {
                return;
            }

            // Locking on the cluster manager keeps concurrent practice updates from interleaving
            // their adds with the re-cluster call.
            lock (this.clusterManager)
            {
                // Duplicates are dropped using the practice type's own equality, and practices
                // without a location are skipped because a cluster item needs a position.
                this.clusterManager.AddItems(e.Added.Distinct()
                                            .Where(x => x.Location != null)
                                            .Select(x => new ProviderClusterItem(x)));

                this.clusterManager.Cluster();
            }

            // A pending refresh takes priority: panned results are shown, the flag is cleared so
            // this happens once per refresh, and no new search is started.
            if (IsRefreshPending)
            {
                ShowPannedResults();
                IsRefreshPending = false;
                return;
            }

            // A new search only starts when nothing is selected, so an open cluster or marker
            // selection is not replaced by fresh results.
            if (PendingCluster is null && PendingItem is null)
            {
                SearchNearbyProviders();
            }
        }

        void OnViewModelRefreshed(object sender, System.EventArgs e)
        {
            if (this.clusterManager is null)
            {
                return;
            }

            MainThread.BeginInvokeOnMainThread(ClearMapAndResults);
        }

        void SearchNearbyProviders()
        {
            if (this.googleMap is null || this.ViewModel is null || !HasPendingSearch)
            {
                return;
            }

            // Cancelling the previous token source means an older search still queued for Task.Run
            // will not start; a new source is then created for this search.
            SearchCancellation?.Cancel();
            SearchCancellation = new CancellationTokenSource();

            ClearPendingSelection();
            var completion = new TaskCompletionSource<LatLngBounds>();
            // Two closures get the same TaskCompletionSource: one runs on the main thread to read
            // the map's visible bounds, the other runs in the background to fetch results for
            // them.
            MainThread.BeginInvokeOnMainThread(() => new SearchClosure { owner = this, completion = completion }.ComputeVisibleBounds());
            _ = Task.Run(() => new SearchClosure { owner = this, completion = completion }.GetVisibleBoundsAsync(), SearchCancellation.Token);
        }

        void ShowPannedResults()
        {
            if (this.googleMap is null || this.ViewModel is null || !this.ViewModel.HasPannedResults)
            {
                return;
            }

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // With a detailed view open, the picked practice is looked up in AllResults;
                // otherwise the first result is used, and either lookup yields null when nothing
                // matches.
                var item = this.ViewModel.IsPraciceDetailedViewNotNull() ?
                    this.ViewModel.AllResults.FirstOrDefault(x => x.PracticeId == this.ViewModel.PickedPractice.PracticeId) :
                    this.ViewModel.AllResults.FirstOrDefault();

                // Markers are matched by exact equality of latitude and longitude, so a practice
                // whose coordinates differ even slightly from its cluster item finds no match and
                // clusterItem stays null.
                var clusterItem = this.clusterManager?.Algorithm?.Items?.Cast<ProviderClusterItem>().FirstOrDefault(x => x.Position.Latitude == item?.Location?.Latitude
                                                                            && x.Position.Longitude == item?.Location?.Longitude);
                if (this.ViewModel.IsPraciceDetailedViewNotNull() == true)
                {
                    // SetPendingItem ignores a null item, so a failed match leaves the previous
                    // selection in place.
                    SetPendingItem(clusterItem);
                }
                else if (this.ViewModel.PickedPractice is not null)
                {
                    this.ClearPendingSelection();
                }
            });
        }

        void ShowMessageResource(int count)
        {
            MainThread.BeginInvokeOnMainThread(() => new CountLabelUpdater { Owner = this, Count = count }.ApplyCountLabel());
        }

        void ApplyPendingUpdates()
        {
            MainThread.BeginInvokeOnMainThread(CollapseBottomSheet);
        }

        void ApplyFilterChange(bool isVisible = false)
        {
            MainThread.BeginInvokeOnMainThread(() => new FilterClosure { Owner = this, IsVisible = isVisible }.ApplySheetAndAnalytics());
        }

        void ResetMap()
        {
            MainThread.BeginInvokeOnMainThread(HideBottomSheet);
        }

        /// <summary>
        /// A marker tap records the item as the selection, marks the screen busy, and adds the
        /// practice to the results on the main thread.
        /// </summary>
        void OnClusterItemClick2(IClusterItem item)
        {
            var clusterItem = item as ProviderClusterItem;
            SetPendingItem(clusterItem);
            FadeOutBoundary();
            Interlocked.Exchange(ref BusyState, 1);
            MainThread.BeginInvokeOnMainThread(() => new ClusterItemClosure { Owner = this, ClusterItem = clusterItem }.AddPracticeToResults());
        }

        void OnClusterClick2(ICluster cluster)
        {
            // The cluster is wrapped in a SerialisableCluster before being stored as the pending
            // selection, which also clears any pending item.
            SetPendingCluster(new SerialisableCluster(cluster));
            Interlocked.Exchange(ref BusyState, 1);
            FadeOutBoundary();
            MainThread.BeginInvokeOnMainThread(() => new ClusterClosure { Owner = this, Cluster = cluster }.LoadClusterPractices());
        }

        private void OnResultItemClick(int clusterId, View view, int position, View markerView)
        {
            // ElementAt throws when position is outside ListResults, so the position must come
            // from the current list contents.
            var k = this.ViewModel.ListResults.ElementAt(position);
            ViewModel.ShowDetailedViewCommand.Execute(k.PracticeId);
        }

        void OnResultsCollectionChanged(object sender, NotifyCollectionChangedEventArgs ev)
        {
            // The list and the empty-state view are always opposites: with zero results only the
            // empty-state view shows, and every change scrolls the list back to the top.
            bool isEmpty = ViewModel.ListResults.Count == 0;
            this.ResultsList.Visibility = isEmpty ? ViewStates.Gone : ViewStates.Visible;
            this.EmptyStateView.Visibility = isEmpty ? ViewStates.Visible : ViewStates.Gone;

            this.ResultsList.SmoothScrollToPosition(0);
        }

        void SetMapInteractive(object sender, bool e)
        {
            // True makes the map clickable and clears busy state and selection; false blocks taps,
            // dims the overlay and hides the boundary.
            if (e)
            {
                Interlocked.Exchange(ref BusyState, 0);
                this.MapFragment.View.Clickable = true;
                this.MapOverlayView.SetBackgroundColor(ActiveBackgroundColor);
                ClearPendingSelection();
            }
            else
            {
                this.MapFragment.View.Clickable = false;
                this.MapOverlayView.SetBackgroundColor(InactiveBackgroundColor);
                FadeOutBoundary();
            }
        }

        void MoveCameraToLocation()
        {
            if (this.googleMap is null)
            {
                return;
            }

            // If the camera is already at the default centre and zoomed in beyond level 3, the map
            // zooms out one step and nothing else happens.
            if (this.ViewModel.CameraLocation?.Equals(FindProviderViewModel.DefaultCenter) == true && this.ViewModel.ZoomLevel > 3)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.googleMap?.AnimateCamera(CameraUpdateFactory.ZoomOut());
                });
                return;
            }

            var cameraLocation = this.ViewModel.CurrentLocation;
            var zoom = 15;

            // Without a usable current location, or outside Australia, the camera falls back to
            // the default centre at zoom 3; for example a user in Australia with a known location
            // gets their own position at zoom 15.
            if (cameraLocation is null || cameraLocation.Equals(FindProviderViewModel.DefaultCenter) || this.ViewModel.IsLocatedInAustralia is false)
            {
                cameraLocation = FindProviderViewModel.DefaultCenter;
                zoom = 3;
            }
            this.ViewModel.ResetSearchIfTermChanged();
            FadeOutBoundary();
            MainThread.BeginInvokeOnMainThread(() => new CameraClosure { Owner = this, Position = cameraLocation, Zoom = zoom }.MoveCameraToPosition());
        }

        void SetPendingCluster(SerialisableCluster cluster)
        {
            // A null cluster is ignored, so the existing selection stays as it was.
            if (cluster is null)
            {
                return;
            }
            this.PendingItem = null;
            this.PendingCluster = cluster;
        }

        void SetPendingItem(ProviderClusterItem clusterItem)
        {
            if (clusterItem is null)
            {
                return;
            }
            // Setting an item clears the cluster, so at most one of the two is set after these
            // setters run.
            this.PendingCluster = null;
            this.PendingItem = clusterItem;
        }

        void ClearPendingSelection()
        {
            this.PendingCluster = null;
            this.PendingItem = null;
        }

        void OnPracticeSelected(object sender, Practice practice)
        {
            if (practice is null || practice.Location is null)
            {
                return;
            }

            if (googleMap == null)
            {
                return;
            }

            // Choosing a practice directly cancels any pending refresh so OnPracticesChanged will
            // not override the detailed view with panned results.
            this.IsRefreshPending = false;
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ViewModel.ShowDetailedViewCommand.Execute(practice.PracticeId);
            });
        }

        void ApplyMarkerStyle(ProviderClusterRenderer.MarkerContext context)
        {
            var item = context.Item;
            var options = context.Options;

            // This sets the icon and anchor to the default for every category other than
            // ExtraProvider, and those items are not restyled by the partnership switch below.
            if (item?.Practice is null || ViewModel is null || ViewModel.ProviderCategory != ProviderCategory.ExtraProvider)
            {
                options.SetIcon(DefaultMarkerIcon.Value);
                // Anchor values are fractions of the icon size, so 0.28 and 1 place the map
                // position 28% from the icon's left edge, on its bottom edge.
                options.Anchor(0.28f, 1f);
                return;
            }

            // The partnership icon is chosen for every type; the switch only varies the anchor,
            // moving it up for the Ultimate, Platinum and Partner icons.
            var icon = GetPartnershipMarker(item.Practice.Type);
            switch (item.Practice.Type)
            {
                case PartnershipType.MembersFirstUltimate:
                case PartnershipType.MembersFirstPlatinum:
                    options.SetIcon(icon);
                    options.Anchor(0.44f, 0.72f);
                    return;
                case PartnershipType.Partner:
                    options.SetIcon(icon);
                    options.Anchor(0.46f, 0.62f);
                    return;
                default:
                    options.SetIcon(icon);
                    options.Anchor(0.28f, 1f);
                    return;
            }
        }

        private Android.Graphics.Color GetClusterColor(StaticCluster item)
        {
            // Clusters that are empty or null, or any category other than ExtraProvider, use the
            // default cluster colour.
            if (item is null || item.Items is null || item.Items.Count == 0 || ViewModel is null || ViewModel.ProviderCategory != ProviderCategory.ExtraProvider)
            {
                return DefaultClusterColor;
            }

            var clusterItems = item.Items.Cast<ProviderClusterItem>().ToList();

            // For dentists, a cluster with any Ultimate item gets HighlightColor, one with
            // Platinum but no Ultimate keeps the default colour, and one where the lookup yields
            // the enum's default value gets AccentColor.
            if (ViewModel.ProviderType == ProviderType.Dentist)
            {
                Android.Graphics.Color marker = DefaultClusterColor;
                // Only Ultimate and Platinum are looked for. Ultimate is reported whenever any item
                // in the cluster has it, otherwise Platinum if present.
                var highestLevelOfProvider = clusterItems.Any(x => x.Practice.Type == PartnershipType.MembersFirstUltimate) ? PartnershipType.MembersFirstUltimate : clusterItems.Select(x => x.Practice.Type).FirstOrDefault(x => x == PartnershipType.MembersFirstPlatinum);

                if (highestLevelOfProvider != default)
                {
                    if (highestLevelOfProvider == PartnershipType.MembersFirstUltimate)
                    {
                        marker = HighlightColor;
                    }
                }
                else
                {
                    marker = AccentColor;
                }

                return marker;
            }
            else
            {
                // Provider types other than dentist always use the default cluster colour.
                return DefaultClusterColor;
            }
        }
    }
}
