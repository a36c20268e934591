/*
 * Keeps the provider-search screen's spinners, suburb box, bottom sheet and Google map in step
 * with the FindProviderViewModel, in both directions. Spinner choices and suburb text are written
 * into the view model, and view-model state is pushed back into map camera, padding, location
 * controls and cleared results. Several handlers do not reload results themselves; they set
 * IsRefreshPending, and a reload happens where that flag is read. The map may not exist yet, so
 * most map code first checks googleMap for null; ConfigureMap, UpdateMapCamera and
 * MoveCameraToSuburb assume it is set. Two nested Java-bridged listeners route animation
 * completion and window insets back into the fragment.
 */
using System;
using Android.Animation;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Runtime;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.View;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Google.Android.Material.BottomSheet;
using GoogleMapsUtils.Android.Clustering;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public partial class ProviderMapFragment :
        BaseFragment<FindProviderViewModel>, GoogleMap.IOnMapLoadedCallback, IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Position 0 or less returns early and leaves the view model's type unchanged. Otherwise
        /// OSHC members and the Hospital and NotDecided categories get Empty. Any other case uses
        /// the spinner position directly as an index into ProviderTypes, so the spinner items must
        /// be in the same order as that list.
        /// </summary>
        private void UpdateProviderType()
        {
            if ((this.providerTypeSpinner.SelectedItemPosition <= 0))
            {
                return;
            }

            this.ViewModel.ProviderType = this.ViewModel.IsOshcMember ? ProviderType.Empty : (this.ViewModel.ProviderCategory == ProviderCategory.Hospital || this.ViewModel.ProviderCategory == ProviderCategory.NotDecided ? ProviderType.Empty : (this.providerTypeSpinner.SelectedItemPosition < 0 ? ProviderType.Empty : this.ViewModel.ProviderTypes[this.providerTypeSpinner.SelectedItemPosition]));
        }

        private void UpdateSuburbText()
        {
            // A null suburb gives empty text; otherwise the text is the postcode, a space, then
            // the suburb name passed through ToPascalCase.
            this.suburbInput.Text = this.ViewModel.SelectedSuburb == null ? string.Empty : this.ViewModel.SelectedSuburb.PostCode + " " + StringExtensions.ToPascalCase(this.ViewModel.SelectedSuburb.SuburbName, false);
            // Puts the cursor after the last character of the new text.
            this.suburbInput.SetSelection((this.suburbInput.Text.Length));
            this.ShowSelectedSuburb();
        }

        private void ShowSuburbBoundary()
        {
            // Both the boundary and the map must exist; if either is missing nothing happens here
            // and no retry is scheduled.
            if ((this.ViewModel.SuburbBoundary != null))
            {
                if ((this.googleMap != null))
                {
                    this.ZoomToPositions(this.ViewModel.SuburbBoundary);
                }
            }
        }

        private void ClearSuburbIfEmpty()
        {
            // Only null or empty text clears the selection; edited but non-empty text keeps the
            // old SelectedSuburb.
            if ((string.IsNullOrEmpty(this.suburbInput.Text)))
            {
                this.ViewModel.SelectedSuburb = null;
            }
        }

        private ViewStates GetCategoryVisibility2(ProviderCategory category)
        {
            // The result comes from the view model's current category, not the argument: Visible
            // for any category except NotDecided.
            return ((this.ViewModel.ProviderCategory != ProviderCategory.NotDecided) ? ViewStates.Visible : ViewStates.Gone);
        }

        private void RefreshLocationOnMainThread()
        {
            // Map properties are changed on the UI thread, so the update is posted there instead
            // of run on the calling thread.
            MainThread.BeginInvokeOnMainThread(this.ApplyMyLocationSettings);
        }

        private void ApplyMyLocationSettings()
        {
            if ((this.googleMap != null))
            {
                this.googleMap.MyLocationEnabled = this.ViewModel.IsLocatedInAustralia;
                if ((this.googleMap.UiSettings != null))
                {
                    // The location button follows MyLocationEnabled, so it is shown only when the
                    // user is located in Australia; ConfigureMap starts it disabled.
                    this.googleMap.UiSettings.MyLocationButtonEnabled = (this.googleMap.MyLocationEnabled);
                }
            }
        }

        private void OnProviderTypeChanged()
        {
            // An Empty type neither hides the keyboard nor marks a refresh.
            if ((this.ViewModel.ProviderType == ProviderType.Empty))
            {
                return;
            }

            this.HideKeyboard();
            this.IsRefreshPending = true;
        }

        private void ApplyCategoryChange()
        {
            if ((this.ViewModel.ProviderCategory == ProviderCategory.NotDecided))
            {
                return;
            }

            // Only Doctor and Hospital request a refresh here; other categories refresh once a
            // provider type is chosen, through OnProviderTypeChanged.
            if (this.ViewModel.ProviderCategory == ProviderCategory.Doctor || this.ViewModel.ProviderCategory == ProviderCategory.Hospital)
            {
                this.HideKeyboard();
                this.IsRefreshPending = true;
            }
        }

        private void SyncProviderFilterSelection()
        {
            this.filterSpinner.SetSelection(this.ViewModel.ProviderFilters.IndexOf(this.ViewModel.ProviderFilter));
            this.ResetMap();
        }

        private void OnProviderFilterSelected()
        {
            // -1 is the spinner's invalid position, which has no matching filter to index.
            if ((this.filterSpinner.SelectedItemPosition == -1))
            {
                return;
            }

            this.ViewModel.ProviderFilter = this.ViewModel.ProviderFilters[this.filterSpinner.SelectedItemPosition];
        }

        private void RedrawSuburbBoundary()
        {
            if ((this.ViewModel.SuburbBoundary != null))
            {
                this.DrawSuburbBoundary();
            }
        }

        private void ConfigureMap()
        {
            // Registers this fragment for the map-loaded callback, then places the camera from the
            // view model's stored location and zoom.
            this.googleMap.SetOnMapLoadedCallback(this);
            var cameraPosition = CameraPosition.FromLatLngZoom(PositionExtensions.ToLatLng(this.ViewModel.CameraLocation), this.ViewModel.ZoomLevel);
            this.googleMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
            this.UpdateMapBounds();
            // Starts with the location button off; ApplyMyLocationSettings can turn it on later.
            this.googleMap.UiSettings.MyLocationButtonEnabled = false;
            this.googleMap.MyLocationEnabled = this.ViewModel.IsLocatedInAustralia;
            this.googleMap.UiSettings.RotateGesturesEnabled = false;
            this.googleMap.UiSettings.ScrollGesturesEnabled = true;
            this.googleMap.UiSettings.ZoomControlsEnabled = false;
            this.googleMap.UiSettings.CompassEnabled = false;
            this.googleMap.BuildingsEnabled = false;
            this.googleMap.SetIndoorEnabled(false);
        }

        /// <summary>
        /// The filter spinner appears only for Dentist in the ExtraProvider category. The spinner
        /// and bottom sheet are updated even when the map is null; only the padding needs the map.
        /// </summary>
        private void UpdateFilterVisibility()
        {
            // set filters view visibility
            this.filterSpinner.Visibility =
                this.ViewModel.ProviderCategory == ProviderCategory.ExtraProvider &&
                this.ViewModel.ProviderType == ProviderType.Dentist
                    ? ViewStates.Visible
                    : ViewStates.Gone;

            if (this.bottomSheet?.LayoutParameters != null)
            {
                // A visible filter gives the sheet mapHeightExpanded; otherwise it gets
                // mapBottomOffset.
                this.bottomSheet.LayoutParameters.Height = this.filterSpinner.Visibility == ViewStates.Visible
                    ? this.mapHeightExpanded
                    : this.mapBottomOffset;
            }

            if (this.googleMap == null)
            {
                return;
            }

            // Top padding adds the difference between the two sheet heights while the filter
            // shows. Example: filterPanelHeight 100, mapBottomOffset 300, mapHeightExpanded 200
            // gives 100 + 100 = 200 with the filter and 100 without it. Bottom padding is
            // mapPaddingBottom only while the toggle button is visible.
            var updateExtraMapPadding = this.mapBottomOffset - this.mapHeightExpanded;
            this.googleMap.SetPadding(
                0,
                this.filterSpinner.Visibility == ViewStates.Visible ? this.filterPanelHeight + updateExtraMapPadding : this.filterPanelHeight,
                0,
                this.mapToggleButton.Visibility == ViewStates.Visible ? this.mapPaddingBottom : 0);
        }

        private void UpdateMapCamera()
        {
            // Same padding rule as UpdateFilterVisibility but without the null check, so the map
            // must already exist.
            var updateExtraMapPadding = this.mapBottomOffset - this.mapHeightExpanded;
            this.googleMap.SetPadding(0, this.filterSpinner.Visibility == ViewStates.Visible ? this.filterPanelHeight + updateExtraMapPadding : this.filterPanelHeight, 0, this.mapToggleButton.Visibility == ViewStates.Visible ? this.mapPaddingBottom : 0);

            // Loads cluster markers from FilterPractices(null), then schedules a location refresh
            // for the stored camera, attaches map listeners and places the location button.
            this.UpdateClusterItems(this.ViewModel.FilterPractices(null));
            this.ScheduleLocationRefresh(this.ViewModel.CameraLocation, this.ViewModel.ZoomLevel, false);
            this.WireMapListeners();
            this.PositionLocationButton();
        }

        private void MoveCameraToSuburb()
        {
            // Zoom is fixed at 15 while the current tilt and bearing are kept. SelectedSuburb and
            // googleMap must both be non-null.
            var cameraPosition = new CameraPosition(
                new LatLng(this.ViewModel.SelectedSuburb.Position.Latitude, this.ViewModel.SelectedSuburb.Position.Longitude),
                15f,
                this.googleMap.CameraPosition.Tilt,
                this.googleMap.CameraPosition.Bearing);
            this.googleMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
            this.IsRefreshPending = true;
        }

        private void UpdateVisibleRegion()
        {
            if (this.googleMap == null)
            {
                return;
            }

            // FarLeft is the top-left and NearRight the bottom-right corner of the visible map
            // area; they are stored as the search bounds.
            var latLngBounds = this.googleMap.Projection.VisibleRegion;
            if ((latLngBounds != null))
            {
                this.ViewModel.TopLeftPosition = LatLngExtensions.ToPosition(latLngBounds.FarLeft);
                this.ViewModel.BottomRightPosition = (LatLngExtensions.ToPosition(latLngBounds.NearRight));
            }
        }

        private void ClearMapAndResults()
        {
            // Cluster items and map overlays are cleared under one lock on clusterManager, and the
            // result list under its own lock, so other code locking the same objects never sees
            // them half cleared.
            lock (this.clusterManager)
            {
                this.clusterManager.ClearItems();
                if ((this.googleMap != null))
                {
                    this.googleMap.Clear();
                }
            }

            lock (this.ViewModel.ListResults)
            {
                this.ViewModel.ListResults.Clear();
            }
        }

        private void CollapseBottomSheet()
        {
            this.HideKeyboard();
            if ((this.bottomSheet?.LayoutParameters is CoordinatorLayout.LayoutParams layoutParams))
            {
                if ((layoutParams.Behavior is BottomSheetBehavior bottomSheetBehavior))
                {
                    bottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                }
            }

            this.ResultsList?.ScrollToPosition(0);
            // The chained assignment sets both the empty-state text and the divider to Gone.
            this.emptyStateText.Visibility = this.headerDivider.Visibility = ViewStates.Gone;
        }

        private void HideBottomSheet()
        {
            // Unlike CollapseBottomSheet, this hides the sheet and leaves the keyboard as it is.
            if ((this.bottomSheet?.LayoutParameters is CoordinatorLayout.LayoutParams layoutParams))
            {
                if ((layoutParams.Behavior is BottomSheetBehavior bottomSheetBehavior))
                {
                    bottomSheetBehavior.State = BottomSheetBehavior.StateHidden;
                }
            }

            this.ResultsList?.ScrollToPosition(0);
            this.emptyStateText.Visibility = this.headerDivider.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Runs its action on both end and cancel, so the follow-up still happens when an animation
        /// is cut short.
        /// </summary>
        private sealed class AnimationEndListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            private readonly Action completionAction;

            /// <summary>
            /// Used by the Android runtime to wrap an existing Java object; completionAction stays
            /// null, so the callbacks do nothing.
            /// </summary>
            public AnimationEndListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public AnimationEndListener(Action action)
            {
                this.completionAction = action;
            }

            public void OnAnimationEnd(Animator animation)
            {
                // An ObjectDisposedException thrown by the action is swallowed so it does not
                // escape the Java callback.
                try
                {
                    this.completionAction?.Invoke();
                }
                catch (ObjectDisposedException)
                {
                }
            }

            public void OnAnimationCancel(Animator animation)
            {
                try
                {
                    this.completionAction?.Invoke();
                }
                catch (ObjectDisposedException)
                {
                }
            }

            public void OnAnimationRepeat(Animator animation)
            {
            }

            public void OnAnimationStart(Animator animation)
            {
            }
        }

        private sealed class InsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// A weak reference, so the listener does not keep the fragment alive.
            /// </summary>
            private readonly WeakReference<ProviderMapFragment> hostReference;

            public InsetsListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public InsetsListener(ProviderMapFragment host)
            {
                this.hostReference = new WeakReference<ProviderMapFragment>(host);
            }

            public WindowInsetsCompat OnApplyWindowInsets(View view, WindowInsetsCompat insets)
            {
                // A null reference (runtime-created wrapper) or a collected fragment returns the
                // insets unchanged.
                if (this.hostReference == null || !this.hostReference.TryGetTarget(out var host))
                {
                    return insets;
                }

                return host.ApplyWindowInsets(insets);
            }
        }
    }
}
