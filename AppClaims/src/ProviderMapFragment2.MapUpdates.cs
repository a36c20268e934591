/*
 * Partial class of the provider-search map fragment that turns spinner and search-box changes into
 * view-model updates and keeps the Google Map, results and bottom sheet in step with them.
 * Category, type and filter handlers write ProviderCategory, ProviderType and ProviderFilter on
 * the shared ViewModel. Several of them set IsRefreshQueued instead of searching directly, so a
 * search is only queued here. Map methods set camera, padding and UI settings and copy the visible
 * region back into the view model. Two nested listeners forward animation-end and window-inset
 * callbacks.
 */
namespace App.Claims
{
    using System;
    using System.Linq;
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

    /// <summary>
    /// Find provider view.
    /// </summary>
    public partial class ProviderMapFragment2 : ViewModelFragment2<ProviderSearchViewModel5>, GoogleMap.IOnMapLoadedCallback, IOnMapReadyCallback, ClusterManager.IOnClusterItemClickListener, ClusterManager.IOnClusterClickListener, View.IOnTouchListener, IBackPressHandler
    {
        /// <summary>
        /// Ignores position -1 (nothing selected) and position 0. A member flagged IsOshcMember is
        /// always set to Doctor and has the sort spinner hidden, whatever was picked.
        /// </summary>
        private void OnCategorySpinnerSelected()
        {
            var position = this.ProviderTypeSpinner.SelectedItemPosition;

            if (position == -1 || position == 0)
            {
                return;
            }

            if (this.ViewModel.IsOshcMember)
            {
                this.ViewModel.ProviderCategory = ProviderCategory.Doctor;
                this.SortSpinner.Visibility = ViewStates.Gone;
                return;
            }

            // ElementAtOrDefault gives the enum default instead of throwing when the position is
            // past the end, e.g. position 4 with three categories.
            var providerCategory = this.ViewModel.ProviderCategories.ElementAtOrDefault(position);
            this.ViewModel.ProviderCategory = providerCategory;

            // Only Hospital sends a PlaceholderMarker through the lazily created messenger; other
            // categories just update the view model.
            if (providerCategory == ProviderCategory.Hospital)
            {
                this.LazyMessenger.Value.Send(new PlaceholderMarker());
            }
        }

        private void OnProviderCategoryChanged()
        {
            this.OnProviderCategoryChanged(this.ViewModel.ProviderCategory);
        }

        /// <summary>
        /// Invisible keeps the spinner's layout space while Gone removes it, so non-members keep
        /// the layout height and members collapse it.
        /// </summary>
        private ViewStates GetProviderTypeVisibility(ProviderCategory providerCategory)
        {
            if (providerCategory == ProviderCategory.NotDecided || providerCategory == ProviderCategory.Hospital || providerCategory == ProviderCategory.Doctor)
            {
                return this.ViewModel.IsOshcMember ? ViewStates.Gone : ViewStates.Invisible;
            }

            return ViewStates.Visible;
        }

        private void ApplyProviderSelection()
        {
            this.OnProviderTypeChanged(this.ViewModel.ProviderCategory, this.ViewModel.ProviderType);
        }

        /// <summary>
        /// Reads the type from SortSpinner. Position 0 or no selection leaves ProviderType
        /// unchanged.
        /// </summary>
        private void OnProviderTypeSelected()
        {
            if (this.SortSpinner.SelectedItemPosition <= 0)
            {
                return;
            }

            if (this.ViewModel.IsOshcMember)
            {
                this.ViewModel.ProviderType = ProviderType.Empty;
                return;
            }

            // Hospital and NotDecided have no types, so the type is reset to Empty whatever the
            // spinner shows.
            if (this.ViewModel.ProviderCategory == ProviderCategory.Hospital || this.ViewModel.ProviderCategory == ProviderCategory.NotDecided)
            {
                this.ViewModel.ProviderType = ProviderType.Empty;
            }
            else
            {
                // The spinner position indexes ProviderTypes directly, e.g. position 2 selects
                // ProviderTypes[2].
                this.ViewModel.ProviderType = this.SortSpinner.SelectedItemPosition < 0
                    ? ProviderType.Empty
                    : this.ViewModel.ProviderTypes[this.SortSpinner.SelectedItemPosition];
            }
        }

        /// <summary>
        /// Shows the suburb as post code, a space, then the Pascal-cased name, or an empty box when
        /// no suburb is selected.
        /// </summary>
        private void UpdateSuburbText()
        {
            this.SearchInput.Text = this.ViewModel.SelectedSuburb == null ? string.Empty :
                this.ViewModel.SelectedSuburb.PostCode + " " + StringExtensions2.ToPascalCase(this.ViewModel.SelectedSuburb.SuburbName, false);

            // Puts the caret after the last character so further typing appends.
            this.SearchInput.SetSelection(this.SearchInput.Text.Length);
            this.OnSelectedSuburbChanged();
        }

        private void DrawSuburbBoundary2()
        {
            if (this.ViewModel.SuburbBoundary != null && this.Map != null)
            {
                this.ZoomToPositions(this.ViewModel.SuburbBoundary);
            }
        }

        /// <summary>
        /// Clears the selected suburb only once the box is empty, so partial edits keep the current
        /// suburb.
        /// </summary>
        private void OnSuburbTextCleared()
        {
            if (!string.IsNullOrEmpty(this.SearchInput.Text))
            {
                return;
            }

            this.ViewModel.SelectedSuburb = null;
        }

        private ViewStates GetCategoryVisibility(ProviderCategory providerCategory)
        {
            if (this.ViewModel.ProviderCategory == ProviderCategory.NotDecided)
            {
                return ViewStates.Gone;
            }
            else
            {
                return ViewStates.Visible;
            }
        }

        /// <summary>
        /// Posts the location setup to the main thread, where Google Maps objects must be used.
        /// </summary>
        private void QueueMapSetup()
        {
            MainThread.BeginInvokeOnMainThread(this.ConfigureMyLocation);
        }

        private void ConfigureMyLocation()
        {
            if (this.Map != null)
            {
                // The my-location layer is on only for a location in Australia, and the button
                // follows the same flag.
                this.Map.MyLocationEnabled = this.ViewModel.IsLocatedInAustralia;

                if (this.Map.UiSettings != null)
                {
                    this.Map.UiSettings.MyLocationButtonEnabled = this.Map.MyLocationEnabled;
                }
            }
        }

        /// <summary>
        /// The enum default counts as "no type chosen", so nothing is queued and the keyboard stays
        /// up.
        /// </summary>
        private void RefreshSearchIfTypeSet()
        {
            if (this.ViewModel.ProviderType == default)
            {
                return;
            }

            this.HideKeyboard();
            this.IsRefreshQueued = true;
        }

        /// <summary>
        /// Only Doctor and Hospital queue a refresh here. Other categories wait for a type, which
        /// RefreshSearchIfTypeSet handles.
        /// </summary>
        private void RefreshOnCategoryChange()
        {
            if (this.ViewModel.ProviderCategory == ProviderCategory.NotDecided)
            {
                return;
            }

            if (this.ViewModel.ProviderCategory == ProviderCategory.Doctor || this.ViewModel.ProviderCategory == ProviderCategory.Hospital)
            {
                this.HideKeyboard();
                this.IsRefreshQueued = true;
            }
        }

        private void SyncFilterSelection()
        {
            // Moves the spinner to the view model's current filter, then lets
            // UpdateSelectionOnMainThread follow up.
            this.ProviderFilterSpinner.SetSelection(this.ViewModel.ProviderFilters.IndexOf(this.ViewModel.ProviderFilter));
            this.UpdateSelectionOnMainThread();
        }

        private void OnProviderFilterSelected()
        {
            // -1 means no item is selected, so the view-model filter is left alone.
            if (this.ProviderFilterSpinner.SelectedItemPosition == -1)
            {
                return;
            }

            this.ViewModel.ProviderFilter = this.ViewModel.ProviderFilters[this.ProviderFilterSpinner.SelectedItemPosition];
        }

        private void ShowSuburbBoundaryIfAny()
        {
            if (this.ViewModel.SuburbBoundary != null)
            {
                this.DrawSuburbBoundary();
            }
        }

        /// <summary>
        /// Registers this fragment for the map-loaded callback and jumps the camera to the view
        /// model's location and zoom without animation. It then turns off the location button,
        /// rotation, zoom controls, compass, buildings and indoor maps. ConfigureMyLocation may
        /// turn the button on again later.
        /// </summary>
        private void ConfigureMap()
        {
            this.Map.SetOnMapLoadedCallback(this);

            var cameraPosition = CameraPosition.FromLatLngZoom(PositionExtensions.ToLatLng(this.ViewModel.CameraLocation), this.ViewModel.ZoomLevel);
            this.Map.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
            this.UpdateMapBounds();

            this.Map.UiSettings.MyLocationButtonEnabled = false;
            this.Map.MyLocationEnabled = this.ViewModel.IsLocatedInAustralia;
            this.Map.UiSettings.RotateGesturesEnabled = false;
            this.Map.UiSettings.ScrollGesturesEnabled = true;
            this.Map.UiSettings.ZoomControlsEnabled = false;
            this.Map.UiSettings.CompassEnabled = false;
            this.Map.BuildingsEnabled = false;
            this.Map.SetIndoorEnabled(false);
        }

        private void UpdateFilterVisibility()
        {
            // The filter spinner is shown only for the ExtraProvider category with the Dentist
            // type.
            this.ProviderFilterSpinner.Visibility = this.ViewModel.ProviderCategory == ProviderCategory.ExtraProvider && this.ViewModel.ProviderType == ProviderType.Dentist
                ? ViewStates.Visible
                : ViewStates.Gone;

            if (this.BottomSheetView?.LayoutParameters != null)
            {
                this.BottomSheetView.LayoutParameters.Height = this.ProviderFilterSpinner.Visibility == ViewStates.Visible ? this.TypeIndex : this.FilterIndex;
            }

            if (this.Map == null)
            {
                return;
            }

            // Top padding grows by FilterIndex minus TypeIndex while the filter is shown, e.g.
            // ProviderTypeIndex 200, FilterIndex 300 and TypeIndex 250 give 250, or 200 when
            // hidden. Bottom padding reserves DefaultPeekHeight only while the search-area button
            // is visible.
            var filterOffset = this.FilterIndex - this.TypeIndex;
            this.Map.SetPadding(
                0,
                this.ProviderFilterSpinner.Visibility == ViewStates.Visible ? this.ProviderTypeIndex + filterOffset : this.ProviderTypeIndex,
                0,
                this.SearchAreaButton.Visibility == ViewStates.Visible ? this.DefaultPeekHeight : 0);
        }

        /// <summary>
        /// Uses Map without a null check, so the map must already exist. It repeats the padding
        /// rule above, then re-adds markers for FilterPractices(null), restores the camera, hooks
        /// map events and positions the location button.
        /// </summary>
        private void UpdateMapPaddingAndCamera()
        {
            var filterOffset = this.FilterIndex - this.TypeIndex;
            this.Map.SetPadding(
                0,
                this.ProviderFilterSpinner.Visibility == ViewStates.Visible ? this.ProviderTypeIndex + filterOffset : this.ProviderTypeIndex,
                0,
                this.SearchAreaButton.Visibility == ViewStates.Visible ? this.DefaultPeekHeight : 0);

            this.AddPracticeMarkers(this.ViewModel.FilterPractices(null));
            this.UpdateLocation(this.ViewModel.CameraLocation, this.ViewModel.ZoomLevel, false);
            this.HookMapEvents();
            this.PositionLocationButton();
        }

        /// <summary>
        /// Requires SelectedSuburb to be set. It jumps to the suburb at fixed zoom 15, keeps the
        /// current tilt and bearing, then queues a refresh.
        /// </summary>
        private void MoveCameraToSuburb()
        {
            var latlng = new LatLng(this.ViewModel.SelectedSuburb.Position.Latitude, this.ViewModel.SelectedSuburb.Position.Longitude);
            var cameraPosition = new CameraPosition(latlng, 15f, this.Map.CameraPosition.Tilt, this.Map.CameraPosition.Bearing);
            var cameraUpdateFactory = CameraUpdateFactory.NewCameraPosition(cameraPosition);
            this.Map.MoveCamera(cameraUpdateFactory);
            this.IsRefreshQueued = true;
        }

        private void UpdateVisibleBounds()
        {
            if (this.Map == null)
            {
                return;
            }

            // FarLeft and NearRight are opposite corners of the visible region and become the
            // search box's top-left and bottom-right.
            var visibleRegion = this.Map.Projection.VisibleRegion;

            if (visibleRegion != null)
            {
                this.ViewModel.TopLeftPosition = LatLngExtensions.ToPosition(visibleRegion.FarLeft);
                this.ViewModel.BottomRightPosition = LatLngExtensions.ToPosition(visibleRegion.NearRight);
            }
        }

        private void ClearResults()
        {
            // Clustered items and map overlays are cleared under the cluster-manager lock.
            // ListResults is cleared under its own lock afterwards.
            lock (this.clusterManager)
            {
                this.clusterManager.ClearItems();
                this.Map?.Clear();
            }

            lock (this.ViewModel.ListResults)
            {
                this.ViewModel.ListResults.Clear();
            }
        }

        private void CollapseBottomSheet()
        {
            this.HideKeyboard();

            // The sheet state is changed only when the view sits in a CoordinatorLayout with a
            // BottomSheetBehavior. Otherwise only the scroll and visibility steps run.
            var layoutParams = this.BottomSheetView?.LayoutParameters as CoordinatorLayout.LayoutParams;
            {
                if (layoutParams?.Behavior is BottomSheetBehavior bs)
                {
                    bs.State = BottomSheetBehavior.StateCollapsed;
                }
            }

            // Scrolls to the top so the sheet reopens at the first result.
            this.ResultsList?.ScrollToPosition(0);

            this.StatusText.Visibility = this.ClearSearchView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Same steps as CollapseBottomSheet but hides the sheet fully and leaves the keyboard
        /// alone.
        /// </summary>
        private void HideBottomSheet()
        {
            var layoutParams = this.BottomSheetView?.LayoutParameters as CoordinatorLayout.LayoutParams;
            {
                if (layoutParams?.Behavior is BottomSheetBehavior bs)
                {
                    bs.State = BottomSheetBehavior.StateHidden;
                }
            }

            this.ResultsList?.ScrollToPosition(0);

            this.StatusText.Visibility = this.ClearSearchView.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Animator listener that runs a callback when the animation ends or is cancelled.
        /// </summary>
        private class ActionAnimatorListener : Java.Lang.Object, Animator.IAnimatorListener
        {
            /// <summary>
            /// Null when built through the JNI handle constructor, which is why it is invoked with
            /// ?.
            /// </summary>
            private readonly Action animationCallback;

            /// <summary>
            /// Used by the Android runtime to wrap an existing Java peer, and leaves no callback.
            /// </summary>
            public ActionAnimatorListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public ActionAnimatorListener(Action animationCallback)
            {
                this.animationCallback = animationCallback;
            }

            /// <summary>
            /// ObjectDisposedException is swallowed so a callback touching already disposed objects
            /// does not throw out of the animation framework.
            /// </summary>
            public void OnAnimationEnd(Animator animation)
            {
                try
                {
                    this.animationCallback?.Invoke();
                }
                catch (ObjectDisposedException)
                {
                }
            }

            /// <summary>
            /// Runs the same callback as on end, so work waiting on the animation also happens when
            /// it is cancelled.
            /// </summary>
            public void OnAnimationCancel(Animator animation)
            {
                try
                {
                    this.animationCallback?.Invoke();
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

        /// <summary>
        /// Apply listener for window insets.
        /// </summary>
        private class InsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// Holds the fragment weakly so the registered listener does not keep it alive.
            /// </summary>
            private readonly WeakReference<ProviderMapFragment2> ownerReference;

            public InsetsListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public InsetsListener(ProviderMapFragment2 owner)
            {
                this.ownerReference = new WeakReference<ProviderMapFragment2>(owner);
            }

            /// <summary>
            /// Delegates to the fragment while it still exists. Otherwise it returns the insets
            /// untouched.
            /// </summary>
            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                if (this.ownerReference != null && this.ownerReference.TryGetTarget(out var owner))
                {
                    return owner.ApplyWindowInsets(insets);
                }

                return insets;
            }
        }
    }
}
