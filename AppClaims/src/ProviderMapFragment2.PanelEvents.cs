/*
 * Handles map camera, search input, refreshed results, category changes and bottom-sheet layout
 * for a provider-finding screen, keeping the map, the view model and the sliding search-area
 * button in step. On the first global layout it measures the map background and filter spinner to
 * derive vertical offsets that size the bottom sheet and later set the map padding, then builds
 * the animators. The header's layout transition plays the expand or collapse animator when the
 * search-area button appears or disappears. Their start events run the sheet and fade value
 * animators, whose values become the map's bottom padding and the expand handle's bottom margin.
 */
using System;
using System.Linq;
using System.Threading;
using Android.Animation;
using Android.Gms.Maps;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using Google.Android.Material.BottomSheet;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    ///     Find a provider map and list based screen.
    /// </summary>
    public partial class ProviderMapFragment2
    {
        #region Map

        /// <summary>
        ///     Called when the camera starts moving.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">Event data for the event.</param>
        private void OnCameraMoveStarted(object sender, GoogleMap.CameraMoveStartedEventArgs e)
        {
            // Only camera moves started by a user gesture or an API animation are handled; other
            // move reasons leave the search term and polygons alone.
            if (e.Reason == GoogleMap.OnCameraMoveStartedListener.ReasonGesture ||
                e.Reason == GoogleMap.OnCameraMoveStartedListener.ReasonApiAnimation)
            {
                // Runs on every qualifying move, before the reset below, so the saved value is the
                // term in place when the move began.
                ViewModel.SaveSearchTerm();

                // If data has not loaded yet, the term is cleared and the boundary polygons are
                // removed.
                if (!IsDataLoaded)
                {
                    ViewModel.ResetSearchTerm();
                    ClearBoundaryPolygons();
                }
            }
        }

        /// <summary>
        ///     Removes the listeners attached to the map.
        /// </summary>
        private void DetachMapListeners()
        {
            // Leaves listeners in place unless the map exists, location is granted and the map was
            // marked initialised.
            if (Map == null || !IsLocationGranted || !IsMapInitialised)
            {
                return;
            }

            // Clearing the flag first means a repeated call returns at the guard above.
            IsMapInitialised = false;
            Map.MapClick -= OnMapClick;
            Map.CameraChange -= OnCameraChanged;
            Map.CameraMoveStarted -= OnCameraMoveStarted;
            // Passing null removes the info-window and marker listeners, which are set through
            // setters rather than C# events.
            Map.SetOnInfoWindowClickListener(null);
            Map.SetOnMarkerClickListener(null);
        }

        /// <summary>
        ///     Applies the cached map bounds or moves the camera to the current location.
        /// </summary>
        private void UpdateMapBounds()
        {
            // Without both cached corners, only the zoom is restored, keeping the larger value;
            // e.g. cached 14 and current 12 gives 14.
            if (CachedBottomRightPosition == null || CachedTopLeftPosition == null)
            {
                ViewModel.ZoomLevel = CachedZoomLevel > ViewModel.ZoomLevel ? CachedZoomLevel : ViewModel.ZoomLevel;
                UpdateLocation(ViewModel.CameraLocation, ViewModel.ZoomLevel, false);
                return;
            }

            // When corners are cached, panned results are shown first if the list has any, then
            // the cached bounds and zoom replace the view model's.
            if (ViewModel.ListResults.Any())
            {
                ShowPannedResults();
            }

            ViewModel.TopLeftPosition = CachedTopLeftPosition;
            ViewModel.BottomRightPosition = CachedBottomRightPosition;
            ViewModel.ZoomLevel = CachedZoomLevel;
            UpdateLocation(ViewModel.CameraLocation, ViewModel.ZoomLevel, false);
            // Clearing the cache makes the restore one-shot; the next call takes the branch above.
            CachedBottomRightPosition = null;
            CachedTopLeftPosition = null;
        }

        /// <summary>
        ///     Restores the previously selected cluster or provider.
        /// </summary>
        private void RestoreSelection()
        {
            // A selected cluster takes precedence over a single item; visible practices refresh
            // only when neither is set.
            if (SelectedCluster != null)
            {
                OnClusterClick2(SelectedCluster);
                return;
            }

            if (SelectedClusterItem != null)
            {
                OnClusterItemClick2(SelectedClusterItem);
                return;
            }

            UpdateVisiblePractices();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Only turns the loading indicator on; OnResultsRefreshed turns it off again.
        /// </summary>
        private void OnFilterClicked(object sender, EventArgs e)
        {
            ToggleLoadingIndicator(true);
        }

        private void OnSuburbSearchAction(object sender, TextView.EditorActionEventArgs e)
        {
            // With zero or several matches the keyboard is just hidden; exactly one match is
            // picked as the suburb automatically.
            if (ViewModel.Results.Count != 1)
            {
                HideKeyboard();
                return;
            }

            ViewModel.SelectedSuburb = ViewModel.Results.FirstOrDefault();
            SearchInput.DismissDropDown();
            HideKeyboard();
        }

        private void OnResultsRefreshed(object sender, EventArgs e)
        {
            // Resets the cluster-updating flag to 0 atomically, so the cleared value is visible to
            // other threads that use the same field.
            Interlocked.Exchange(ref IsClusterUpdating, 0);
            UpdateVisiblePractices();
            ToggleLoadingIndicator(false);

            // Analytics are logged only once a category is chosen and a suburb is selected.
            if (ViewModel.ProviderCategory != ProviderCategory.NotDecided && ViewModel.SelectedSuburb != null)
            {
                ViewModel.LogAnalyticsEventCommand.Execute(AnalyticsEvents.SearchResultsLoaded);
            }
        }

        private void OnSheetToggleClicked(object sender, EventArgs e)
        {
            ResolveAndShowMessage();
            UpdateSelectionOnMainThread();
            ClearBoundaryPolygons();
        }

        #endregion

        #region Spinners

        /// <summary>
        ///     Method for handling when the provider category is changed.
        /// </summary>
        /// <param name="category">The newly selected category.</param>
        private void OnProviderCategoryChanged(ProviderCategory category)
        {
            // The closure captures the category and this fragment at call time, and
            // ApplyProviderCategory runs on the main thread.
            MainThread.BeginInvokeOnMainThread(new CategoryChangeClosure
            {
                Category = category,
                Owner = this
            }.ApplyProviderCategory);
        }

        /// <summary>
        ///     Method for handling when the provider type is changed.
        /// </summary>
        /// <param name="category">The selected category.</param>
        /// <param name="providerType">The newly selected provider type.</param>
        private void OnProviderTypeChanged(ProviderCategory category, ProviderType providerType)
        {
            MainThread.BeginInvokeOnMainThread(new ProviderTypeSelector
            {
                Owner = this,
                Category = category,
                ProviderType = providerType
            }.SelectProviderType);
        }

        #endregion

        #region BottomSheet

        /// <summary>
        ///     Measures the layout once it is ready and sizes the bottom sheet.
        /// </summary>
        /// <param name="sender">the object which is calling.</param>
        /// <param name="e">The event args.</param>
        private void OnRootLayoutChanged(object sender, EventArgs e)
        {
            // Runs as a GlobalLayout handler and unsubscribes itself; IsGlobalLayoutHooked stops
            // the measuring from running again if it is re-subscribed.
            if (ContentRoot?.ViewTreeObserver == null)
            {
                return;
            }

            ContentRoot.ViewTreeObserver.GlobalLayout -= OnRootLayoutChanged;

            if (IsGlobalLayoutHooked)
            {
                return;
            }

            IsGlobalLayoutHooked = true;

            // GetLocationOnScreen fills x and y; only y (index 1) is used.
            var location = new int[2];
            MapBackgroundView.GetLocationOnScreen(location);
            // Exact root width with unspecified height makes MeasuredHeight the view's natural
            // height at full width.
            MapBackgroundView.Measure(View.MeasureSpec.MakeMeasureSpec(ContentRoot.Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            ProviderFilterSpinner.Measure(View.MeasureSpec.MakeMeasureSpec(ContentRoot.Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));

            // E.g. y 100 and height 300 give mapBottom 400; with ContentRoot.Bottom 1600,
            // FilterIndex is 1200.
            var mapBottom = location[1] + MapBackgroundView.MeasuredHeight;
            ProviderTypeIndex = MapBackgroundView.MeasuredHeight;
            FilterIndex = ContentRoot.Bottom - mapBottom;

            if (ProviderFilterSpinner.LayoutParameters is ViewGroup.MarginLayoutParams spinnerParams)
            {
                // E.g. margins 8 + 8 and height 40 give 56, so TypeIndex is 1200 − 56 = 1144.
                var spinnerHeight = spinnerParams.TopMargin + spinnerParams.BottomMargin +
                                    ProviderFilterSpinner.MeasuredHeight;
                TypeIndex = FilterIndex - spinnerHeight;

                if (BottomSheetView.LayoutParameters != null)
                {
                    // The sheet fills the space below the spinner when it is visible (1144 in the
                    // example), otherwise the space below the map (1200).
                    BottomSheetView.LayoutParameters.Height =
                        ProviderFilterSpinner.Visibility == ViewStates.Visible
                            ? TypeIndex
                            : FilterIndex;

                    var behavior = BottomSheetBehavior.From(BottomSheetView);
                    behavior.AddBottomSheetCallback(MarkerIcons);
                    // Peek is a third of the sheet height, by integer division: 1144 / 3 = 381.
                    behavior.PeekHeight = BottomSheetView.LayoutParameters.Height / 3;
                }
            }

            SearchAreaButton.Measure(View.MeasureSpec.MakeMeasureSpec(ContentRoot.Width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
            // The button's natural height is also the end value of the sheet and fade animators
            // built in ConfigureTransitions.
            DefaultPeekHeight = SearchAreaButton.MeasuredHeight;

            // The list margin starts at the button height if it is visible, else 0.
            SetListBottomMargin(SearchAreaButton.Visibility == ViewStates.Visible ? DefaultPeekHeight : 0);
            // Must follow the measuring above, because the animators read MeasuredHeight and
            // DefaultPeekHeight.
            ConfigureTransitions();
            ScheduleLayoutUpdate();
        }

        private void ScheduleLayoutUpdate()
        {
            // Does nothing until the first layout pass has set the flag.
            if (!IsGlobalLayoutHooked)
            {
                return;
            }

            MainThread.BeginInvokeOnMainThread(UpdateFilterVisibility);
        }

        /// <summary>
        ///     Sets up the layout transitions and animators of the search area button.
        /// </summary>
        private void ConfigureTransitions()
        {
            // A top-left pivot keeps any scaling or rotation anchored at the button's corner.
            SearchAreaButton.PivotX = 0f;
            SearchAreaButton.PivotY = 0f;

            if (HeaderPanel?.LayoutTransition != null)
            {
                HeaderPanel.LayoutTransition.EnableTransitionType(LayoutTransitionType.Appearing);
                HeaderPanel.LayoutTransition.EnableTransitionType(LayoutTransitionType.Disappearing);
            }

            // Old animators are unhooked and disposed before new ones are made, so repeated calls
            // don't stack handlers.
            if (ExpandAnimator != null)
            {
                ExpandAnimator.AnimationStart -= OnShowAnimationStarted;
                ExpandAnimator.Dispose();
                ExpandAnimator = null;
            }

            if (CollapseAnimator != null)
            {
                CollapseAnimator.AnimationStart -= OnHideAnimationStarted;
                CollapseAnimator.Dispose();
                CollapseAnimator = null;
            }

            if (SheetAnimator != null)
            {
                SheetAnimator.Update -= OnSheetAnimatorUpdate;
                SheetAnimator.Dispose();
                SheetAnimator = null;
            }

            if (FadeAnimator != null)
            {
                // The fade animator shares OnSheetAnimatorUpdate with the sheet animator, so it is
                // detached from that same handler.
                FadeAnimator.Update -= OnSheetAnimatorUpdate;
                FadeAnimator.Dispose();
                FadeAnimator = null;
            }

            // Expand slides the button up from one button height below into place; collapse slides
            // it back down; both take 200 ms.
            ExpandAnimator = ObjectAnimator.OfFloat(SearchAreaButton, "translationY",
                SearchAreaButton.MeasuredHeight, 0f);
            ExpandAnimator?.SetInterpolator(new DecelerateInterpolator());
            ExpandAnimator?.SetDuration(200);
            CollapseAnimator = ObjectAnimator.OfFloat(SearchAreaButton, "translationY",
                0f, SearchAreaButton.MeasuredHeight);
            CollapseAnimator?.SetInterpolator(new AccelerateInterpolator());
            CollapseAnimator?.SetDuration(200);

            // These replace the header's default animations when a child appears or disappears.
            HeaderPanel?.LayoutTransition?.SetAnimator(LayoutTransitionType.Appearing, ExpandAnimator);
            HeaderPanel?.LayoutTransition?.SetAnimator(LayoutTransitionType.Disappearing, CollapseAnimator);

            HeaderPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.Appearing, 200);
            HeaderPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.Disappearing, 200);
            HeaderPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.ChangeAppearing, 200);
            HeaderPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.ChangeDisappearing, 200);
            HeaderPanel?.LayoutTransition?.SetDuration(LayoutTransitionType.Changing, 200);

            // The start events chain the button's slide to the sheet and fade animators.
            if (ExpandAnimator != null)
            {
                ExpandAnimator.AnimationStart += OnShowAnimationStarted;
            }

            if (CollapseAnimator != null)
            {
                CollapseAnimator.AnimationStart += OnHideAnimationStarted;
            }

            // Stops the transition from also animating the header's parent layouts.
            HeaderPanel?.LayoutTransition?.SetAnimateParentHierarchy(false);

            // Sheet runs 0 to DefaultPeekHeight and fade runs the reverse; both feed
            // OnSheetAnimatorUpdate.
            SheetAnimator = ValueAnimator.OfInt(new[] {0, DefaultPeekHeight});
            SheetAnimator?.SetDuration(200);
            SheetAnimator?.SetInterpolator(new DecelerateInterpolator());

            FadeAnimator = ValueAnimator.OfInt(new[] {DefaultPeekHeight, 0});
            FadeAnimator?.SetDuration(200);
            FadeAnimator?.SetInterpolator(new AccelerateInterpolator());

            if (SheetAnimator != null)
            {
                SheetAnimator.Update += OnSheetAnimatorUpdate;
            }

            if (FadeAnimator != null)
            {
                FadeAnimator.Update += OnSheetAnimatorUpdate;
            }
        }

        /// <summary>
        ///     Starts the show animation and cancels the hide animation.
        /// </summary>
        /// <param name="sender">the object which is calling.</param>
        /// <param name="e">The Animation Event Args</param>
        private void OnShowAnimationStarted(object sender, EventArgs e)
        {
            // Cancels the fade first so the two value animators never both drive the padding; a
            // sheet animator already running isn't restarted.
            if (FadeAnimator.IsRunning)
            {
                FadeAnimator.Cancel();
            }

            if (!SheetAnimator.IsRunning)
            {
                SheetAnimator.Start();
            }
        }

        /// <summary>
        ///     Starts the hide animation and cancels the show animation.
        /// </summary>
        /// <param name="sender">the object which is calling.</param>
        /// <param name="e">The Animation Event Args.</param>
        private void OnHideAnimationStarted(object sender, EventArgs e)
        {
            // Mirror of the show handler: the sheet animator stops and the fade animator starts
            // unless it is already running.
            if (SheetAnimator.IsRunning)
            {
                SheetAnimator.Cancel();
            }

            if (!FadeAnimator.IsRunning)
            {
                FadeAnimator.Start();
            }
        }

        /// <summary>
        ///     Updates the map padding and list margin while animating.
        /// </summary>
        /// <param name="sender">the object which is calling.</param>
        /// <param name="animationValueEventArgs">The Animation Event Args</param>
        private void OnSheetAnimatorUpdate(object sender,
            ValueAnimator.AnimatorUpdateEventArgs animationValueEventArgs)
        {
            // FilterIndex − TypeIndex is the spinner height with margins (56 in the example),
            // added to the top padding while the spinner is visible.
            var totalMapPadding = FilterIndex - TypeIndex;

            // AnimatedValue is a boxed int; a null animation gives 0.
            var animatedValue = (int) (animationValueEventArgs.Animation?.AnimatedValue ?? 0);
            // Top padding clears the map area (and spinner when shown); bottom padding follows the
            // animated value.
            Map?.SetPadding(0,
                ProviderFilterSpinner.Visibility == ViewStates.Visible
                    ? ProviderTypeIndex + totalMapPadding
                    : ProviderTypeIndex, 0, animatedValue);

            SetListBottomMargin(animatedValue);
        }

        /// <summary>
        ///     Sets the bottom margin of the expand handle.
        /// </summary>
        /// <param name="verticalOffset">The new bottom margin.</param>
        private void SetListBottomMargin(int verticalOffset)
        {
            // Only applies when the handle uses RelativeLayout parameters; otherwise the margin is
            // left unchanged.
            if (ExpandHandle.LayoutParameters is RelativeLayout.LayoutParams layoutParams)
            {
                layoutParams.BottomMargin = verticalOffset;
                ExpandHandle.LayoutParameters = layoutParams;
                ExpandHandle.RequestLayout();
            }
        }

        /// <summary> Updates the visibility of the search area button depending on the provider category and type. </summary>
        private void UpdateToggleButtonVisibility()
        {
            // Hidden when no category is chosen, or when a category other than Doctor or Hospital
            // has no provider type; Doctor and Hospital show it without a type.
            ViewStates visibility = ViewStates.Visible;

            if (ViewModel.ProviderCategory == ProviderCategory.NotDecided)
            {
                visibility = ViewStates.Invisible;
            }
            else if (ViewModel.ProviderCategory != ProviderCategory.Doctor
                     && ViewModel.ProviderCategory != ProviderCategory.Hospital
                     && ViewModel.ProviderType == ProviderType.Empty)
            {
                visibility = ViewStates.Invisible;
            }

            // No change means no animator is touched.
            if (SearchAreaButton.Visibility == visibility)
            {
                return;
            }

            // Cancelling the opposite animators lets the layout transition start the matching pair
            // without both running.
            if (visibility == ViewStates.Visible)
            {
                CollapseAnimator?.Cancel();
                FadeAnimator?.Cancel();
            }
            else
            {
                ExpandAnimator?.Cancel();
                SheetAnimator?.Cancel();
            }

            // The button and the expand handle always share the same visibility.
            SearchAreaButton.Visibility = ExpandHandle.Visibility = visibility;
        }

        #endregion
    }
}
